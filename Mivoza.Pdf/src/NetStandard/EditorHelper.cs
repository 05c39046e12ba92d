/*
 * Declares a contract of int-valued properties and int-based operations. A few members instead
 * take or return NetworkResolver or ConnectionManager, and only OrderPage and CloseLine return
 * nothing.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Interface members are implicitly public and abstract, so an implementer must supply every
    /// one, including both OrderDevice overloads.
    /// </summary>
    interface EditorHelper
    {
        int SearchRegistry { get; }
        int ListImage { get; }
        int TestBookmark { get; }
        int CloseResource { get; }
        int FormatLine { get; }
        int UncheckPciture { get; }
        int BatchBuildDisk(int variableToken);
        int ShowPane(int variableToken);
        int CopyMenu(int variableToken);
        int DeployDrive(int variableToken);
        int FreeDeployment(int variableToken);
        int OpenMenuItem(int variableToken);
        int RebuildMenu(int variableToken, int rootSession, int userDataLength);
        int ResolveDisk(int variableToken, int rootSession, int userDataLength);
        int OpenAspect(int variableToken, int rootSession);
        int DisconnectControl(int variableToken, int rootSession);
        void OrderPage(int variableToken, int rootSession);
        void CloseLine();
        NetworkResolver DisconnectDisk(NetworkResolver variableToken);
        int SelectSelection(int variableToken, int rootSession);
        int CheckPath(int variableToken, int rootSession);
        int SelectEditor(int variableToken);
        int InsertAddin(int variableToken);
        /// <summary>
        /// OrderDevice is overloaded: this form maps one NetworkResolver to another, while the
        /// parameterless form below returns an int.
        /// </summary>
        NetworkResolver OrderDevice(NetworkResolver variableToken);
        int OrderDevice();
        ConnectionManager ConnectPane(int variableToken, int rootSession);
    }
}
