/*
 * Run modes, numbered implicitly from Query = 0 to ShowUploadedFileInBrowser = 16; Query is the
 * value when no mode is set.
 */
namespace cyravik.Contract.DvRunQuery
{
	public enum RunMode
	{
		Query,
		MyWorkspace,
		Import,
		FileImport,
		ScanImport,
		StartClient,
		Login,
		Logout,
		Search,
		Workflow,
		PrintToInbox,
		ObjectQuery,
		ObjectQueryByDvdNumber,
		ObjectQueryByObjectRowid,
		ObjectQueryWithVersioning,
		QueryNew,
		ShowUploadedFileInBrowser
	}
}
