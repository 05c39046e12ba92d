// Stand-in for office.dll (Microsoft.Office.Core): the tri-state enum that PowerPoint's SaveAs takes.
namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateToggle = -3, msoTriStateMixed = -2 }
}
