namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Names the token kinds Tokenizer reads (keywords, strings, names, delimiters, end of data).
	/// </summary>
	internal enum TokenType
	{
		variableToken,
		rootSession,
		userDataLength,
		propStoreMap,
		generatorAvailable,
		captionHandle,
		urlHandle,
		propStoreInstance,
		activeHandler,
		parentQuery,
		categoryHandle,
		nextContainer,
		dataAvailable,
		idCount,
		reasonHeader,
		generator,
		generatorLength,
		filterList,
		firstUri,
		sessionCollection,
		nextVersion,
		captionInstance,
		activeAddress,
		parentGenerator
	}
}
