/*
 * Reads accounts and bookings for one selected entry out of an Access database file through OLE DB
 * and Dapper. The constructor picks the entry from the settings by index, and GetConnection builds
 * a Jet connection to that entry's file. GetBookingsForMonth first reloads the account list
 * through GetAccounts, then queries the booking table for the entry's year and attaches each
 * booking's debit and credit Account from that list. The last loaded account list stays readable
 * through Accounts.
 */
using Dapper;
using dratelor.fibudoc.ClientPlugin.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using static dratelor.fibudoc.ClientPlugin.clsSettings;
namespace dratelor.fibudoc.ClientPlugin
{
    internal class FibuDocReader
    {

        private clsSettings _settings;
        private FibuDocMandant _selectedMandant;
        private List<Account> _accounts;
        internal FibuDocReader(clsSettings settings)
        {
            _settings = settings;
            // Only an index from 0 to Count - 1 selects an entry; the default -1 or an index past
            // the end leaves _selectedMandant null.
            if(_settings.SelectedItemMandant >= 0 && _settings.FibuDocMandanten.Count>_settings.SelectedItemMandant)
            {
                _selectedMandant = _settings.FibuDocMandanten[_settings.SelectedItemMandant];
            }
        }

        internal void ConfigureMdb()
        {
        }
        private const string FIBUDOC_PASSWORD = "<FIBUDOC_DATABASE_PASSWORD>";
        /// <summary>
        /// Builds the connection string from the selected entry's file path and returns the
        /// connection unopened, or null if creating it throws; callers open and close it
        /// themselves.
        /// </summary>
        private DbConnection GetConnection()
        {
            DbConnection conn = null;
            string connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Database Password={1};User Id=admin;Password=;", _selectedMandant.FibuDocMdb, FIBUDOC_PASSWORD);
            try { conn = new Microsoft.Jet.OLEDB.JetOleDbConnection(connectionString); }
            catch(Exception)
            {
                return null;
            }
            return conn;
        }

        /// <summary>
        /// Month 1 to 12 selects that month of the entry's booking year; month 0 selects the whole
        /// year.
        /// </summary>
        internal List<Booking> GetBookingsForMonth(int month)
        {
            // Each booking year has its own table, named tblBookings followed by the year.
            string tableName = "tblBookings" + _selectedMandant.FibuDocBookingYear.ToString();
            IEnumerable<Booking> bookings = null;
            _accounts = GetAccounts();

            DbConnection conn = GetConnection();
            conn.Open();

            // Dates are compared as yyyymmdd integers; "0#" pads the month to two digits, so month
            // 3 gives bounds ending in 0301 and 0331. Using day 31 as the upper bound also covers
            // shorter months, since no date in the month is larger.
            int startDate = Convert.ToInt32(_selectedMandant.FibuDocBookingYear.ToString() + month.ToString("0#") + "01");
            int endDate = Convert.ToInt32(_selectedMandant.FibuDocBookingYear.ToString() + month.ToString("0#") + "31");
            // For month 0 the bounds become 0101 and 1231 of the same year, replacing the "00"
            // bounds computed above.
            if (month == 0)
            {
                startDate = Convert.ToInt32(_selectedMandant.FibuDocBookingYear.ToString() + "0101");
                endDate = Convert.ToInt32(_selectedMandant.FibuDocBookingYear.ToString() + "1231");
            }
            // Rows without a credit account are left out, and ordering by booking number, then
            // split number, keeps the parts of a split booking next to each other.
            string sql = $@"
                SELECT  
                    b.fldBKBookingNo AS BookingNumber,
                    b.fldBKSplittNo AS BookingSplitNumber,
                    b.fldBKDate AS BookingDate,
                    b.fldBKDebitAccount AS DebitAccountNumber,
                    b.fldBKDebitAmountGross AS DebitAmountGross,
                    b.fldBKDebitAmountNet AS DebitAmountNet,
                    b.fldBKDebitVATAmount AS DebitVATAmount,
                    b.fldBKDebitVATType AS DebitVATType,
                    b.fldBKCreditAccount AS CreditAccountNumber,
                    b.fldBKCreditAmountGross AS CreditAmountGross,
                    b.fldBKCreditAmountNet AS CreditAmountNet,
                    b.fldBKCreditVATAmount AS CreditVATAmount,
                    b.fldBKCreditVATType AS CreditVATType,
                    b.fldBKPostingText AS PostingText,
                    b.fldBKVoucherFile AS Barcode          
                FROM {tableName} b
                WHERE fldBKDate>=@startDate AND fldBKDate<=@endDate AND fldBKCreditAccount IS NOT NULL
                ORDER BY fldBKBookingNo,fldBKSplittNo                                           
                ";
            bookings = conn.Query<Booking>(sql, new { startDate = startDate, endDate = endDate });
            foreach (Booking booking in bookings)
            {
                // FirstOrDefault leaves an account null when its number is missing from the list,
                // which holds only accounts that have a category ID.
                booking.CreditAccount = _accounts.FirstOrDefault(a => a.AccountNumber == booking.CreditAccountNumber);
                booking.DebitAccount = _accounts.FirstOrDefault(a => a.AccountNumber == booking.DebitAccountNumber);
            }
            conn.Close();
            List<Booking> l = bookings.ToList();
            return l;
        }

        /// <summary>
        /// Loads only accounts with a category ID, ordered by fldACNo; bookings are matched on this
        /// AccountNumber, not on AccountDisplayNumber.
        /// </summary>
        internal List<Account> GetAccounts()
        {
            IEnumerable<Account> a = null;
            DbConnection conn = GetConnection();
            conn.Open();
            a = conn.Query<Account>(@"
                SELECT 
                    fldACNo AS  AccountNumber,
                    fldACAccountNo AS  AccountDisplayNumber,
                    fldACActive AS  AccountActive,
                    fldACAccountName AS  AccountName,
                    fldACAccountCategoryID AS  AccountCategoryId                       
                FROM tblAccounts
                WHERE fldACAccountCategoryID IS NOT NULL
                ORDER BY fldACNo
            ");
           // Stores the list so that Accounts shows the last loaded set.
           conn.Close();
           _accounts= a.ToList();
            // Each ToList call builds a new list, so the stored list and the returned one are
            // separate and changing one leaves the other as it was.
            return a.ToList();
        }

        /// <summary>
        /// Null until GetAccounts has run, either directly or through GetBookingsForMonth.
        /// </summary>
        internal List<Account> Accounts { get { return _accounts; } }
    }
}
