namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Kind of font program behind a renderer font: Type 1 (rootSession), TrueType
	/// (variableToken), CFF (userDataLength), Type 3 (generatorAvailable).
	/// </summary>
	internal enum FontProgramKind
	{
		variableToken,
		rootSession,
		userDataLength,
		propStoreMap,
		generatorAvailable
	}
}
