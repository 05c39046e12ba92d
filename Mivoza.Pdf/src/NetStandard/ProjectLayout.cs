namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// This is a two-state option set numbered 0 and 1. The default value of an unset field is
    /// variableToken.
    /// </summary>
    internal enum ProjectLayout
    {
        variableToken = 0,
        rootSession = 1,
    }
}
