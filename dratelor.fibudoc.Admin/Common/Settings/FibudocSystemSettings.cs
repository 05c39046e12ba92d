namespace dratelor.fibudoc.Common.Settings
{
  /// <summary>
  /// One dratelor tenant: its id, a name and the transfer folder below which the import folders lie.
  /// </summary>
  public class FibudocSystemSettings
  {
    public int DratelorSystemId { get; set; }

    public string SystemName { get; set; }

    public string TransferPath { get; set; }

    public override string ToString()
    {
      return string.IsNullOrEmpty(SystemName) ? "fibu-doc System Settings" : SystemName;
    }
  }
}
