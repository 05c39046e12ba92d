/*
 * Declares a contract of parameterless reads, each returning a byte, short, int, long or double,
 * alongside single-value methods that take an int, long, double or byte, with no implementation
 * shown.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal interface ServerEditor
    {
        /// <summary>
        /// Two read-only int properties; implementers supply only getters.
        /// </summary>
        int SplitPage { get; }
        int DetachWindow { get; }

        byte JoinPackage();
        byte ProcessDrive();
        short CloneDrive();
        int RegisterPane();
        int ToggleNode();
        long ToggleDisk();
        long SearchDeployment();
        double UnregisterActivity();
        double CloseSolution();
        int TestNetwork(int variableToken);
        void UnregisterDockingPane(int variableToken);
        void FormatTemplate(int variableToken);
        void CheckAssembly(int variableToken);
        void UnregisterFunction(long variableToken);
        void AllocateGroup(double variableToken);
        void CopyPath(double variableToken);
        void ReduceTextFile();
        void SearchForm();
        int OpenProject();
        void FreeDevice(int variableToken);
        byte SaveDialog();
        /// <summary>
        /// The only member taking an array, passed together with two int values.
        /// </summary>
        void SortFunction(Byte[] variableToken, int rootSession, int userDataLength);
        void UpdateWindow(Byte variableToken);
    }
}
