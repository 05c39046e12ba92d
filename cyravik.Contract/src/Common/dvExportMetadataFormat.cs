/*
 * Metadata export formats; None is 0, the default when no format is set.
 */
namespace cyravik.Contract.Common
{
	public enum dvExportMetadataFormat
	{
		None,
		Html,
		Csv,
		DvImport
	}
}
