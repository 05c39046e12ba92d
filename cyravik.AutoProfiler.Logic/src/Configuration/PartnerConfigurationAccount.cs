/*
 * Holds a partner's numeric id, name and passphrase as plain settable properties.
 */
namespace cyravik.AutoProfiler.Logic.Configuration
{
  public class PartnerConfigurationAccount
  {
    public int PartnerId { get; set; }
    public string PartnerName { get; set; }
    public string PartnerPassphrase { get; set; }
  }
}
