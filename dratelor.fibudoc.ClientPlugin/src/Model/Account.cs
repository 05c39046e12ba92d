/*
 * Holds one ledger account's number, display number, active flag, name and category id. ToString
 * returns the name, or an empty string when the name is null.
 */
namespace dratelor.fibudoc.ClientPlugin.Model
{
    public class Account
    {
        public int AccountNumber { get; set; }
        public int AccountDisplayNumber { get; set; }
        public bool AccountActive { get; set; }
        public string AccountName { get; set; }
        public int AccountCategoryId { get; set; }
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.AccountName))
                return this.AccountName;
            else return string.Empty;
        }
    }
}
