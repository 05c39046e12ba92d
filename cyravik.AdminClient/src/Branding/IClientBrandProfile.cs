namespace cyravik.AdminClient.Branding
{
    /// <summary>
    /// The admin client's own part of a brand profile (ClientBrandManager.AppProfile); the
    /// product-wide values come from cyravik.Branding's IBrandProfile.
    /// </summary>
    public interface IClientBrandProfile
    {
    }
}
