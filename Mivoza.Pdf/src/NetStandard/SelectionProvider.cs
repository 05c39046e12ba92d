/*
 * Three values 0 to 2; unset fields default to variableToken.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum SelectionProvider
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
    }
}
