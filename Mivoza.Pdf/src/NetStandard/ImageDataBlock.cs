using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A block of image component data handed between the stages of the image decoder (see
	/// ActivatorType and PathDictionary); the stages pass it on and return it.
	/// </summary>
	internal class ImageDataBlock
	{
	}
}
