namespace cyravik.Services.Helper.SecuredContent
{
    /// <summary>
    /// Secured content settings record of the embedded store.
    /// </summary>
    public class EncryptedSecuredContentSettings
    {
        public int SettingId { get; set; }
    }
}
