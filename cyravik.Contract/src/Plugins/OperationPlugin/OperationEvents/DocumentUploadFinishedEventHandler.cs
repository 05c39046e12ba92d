/*
 * Delegate signature for the DocumentUploadFinished event: a sender plus the event data.
 */
namespace cyravik.Contract.Plugins.OperationPlugin.OperationEvents
{
	public delegate void DocumentUploadFinishedEventHandler(object sender, DocumentUploadFinishedEventArgs e);
}
