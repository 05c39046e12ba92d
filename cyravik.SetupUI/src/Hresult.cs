namespace cyravik.SetupUI
{
    // Helper class to determine the success of HRESULT return values.
    class Hresult
    {
        // Macro to determine success of an HRESULT value (SUCCESS_HRESULT)
        public static bool Succeeded(int status)
        {
            // Any value with the top (severity) bit clear is success, so S_FALSE (1) counts as
            // success as well.
            return (status >= 0);
        }
    }
}
