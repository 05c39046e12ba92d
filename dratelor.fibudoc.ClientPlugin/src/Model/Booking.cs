/*
 * Models one ledger booking with a debit and a credit side. Each side carries an optional account
 * number, an Account object, gross, net and VAT amounts, and a VAT type. The computed properties
 * build display values from these fields. The date int is parsed into a DateTime, and the booking
 * type depends on which side's account has category id 23. The assigned account and the German
 * labels then follow from that type.
 */
using System;

namespace dratelor.fibudoc.ClientPlugin.Model
{
    public class Booking
    {
        public enum BookingTypes
        {
            Debit, Credit, Transfer, Unknown
        }

        public int BookingNumber { get; set; }
        public int? BookingSplitNumber { get; set; }
        public int BookingDate { get; set; }
        public int? DebitAccountNumber { get; set; }
        public Account DebitAccount { get; set; }
        public double DebitAmountGross { get; set; }
        public double DebitAmountNet { get; set; }
        public double DebitVATAmount { get; set; }
        public string DebitVATType { get; set; }

        public int? CreditAccountNumber { get; set; }
        public Account CreditAccount { get; set; }
        public double CreditAmountGross { get; set; }
        public double CreditAmountNet { get; set; }
        public double CreditVATAmount { get; set; }
        public string CreditVATType { get; set; }

        public string PostingText { get; set; }
        public string Barcode { get; set; }
        /// <summary>
        /// Uses the current culture's short date pattern, and is empty when BookingDate does not
        /// have exactly eight digits.
        /// </summary>
        public string BookingDateString
        {
            get
            {
                return this.GetBookingDate().HasValue ? this.GetBookingDate().Value.ToShortDateString() : "";
            }
        }
        /// <summary>
        /// Reads BookingDate as digits: characters 1-4 give the year, 5-6 the month and 7-8 the
        /// day. A value whose decimal form is not exactly eight characters gives null. Eight digits
        /// that form no valid date make the DateTime constructor throw.
        /// </summary>
        public DateTime? GetBookingDate()
        {
            string bookingDateString = this.BookingDate.ToString();
            if (!string.IsNullOrEmpty(bookingDateString) && bookingDateString.Length == 8)
            {
                int year = Convert.ToInt32(bookingDateString.Substring(0, 4));
                int month = Convert.ToInt32(bookingDateString.Substring(4, 2));
                int day = Convert.ToInt32(bookingDateString.Substring(6, 2));
                return new DateTime(year, month, day);
            }
            else
                return default(DateTime?);
        }
        /// <summary>
        /// A null account on either side gives Unknown. Category 23 only on the credit side gives
        /// Debit, and only on the debit side gives Credit. Category 23 on both sides, or on
        /// neither, gives Transfer.
        /// </summary>
        public BookingTypes BookingType
        {
            get
            {
                if (this.CreditAccount == null || this.DebitAccount == null)
                    return BookingTypes.Unknown;
                else if (this.CreditAccount.AccountCategoryId == 23 && this.DebitAccount.AccountCategoryId != 23)
                    return BookingTypes.Debit;
                else if (this.CreditAccount.AccountCategoryId != 23 && this.DebitAccount.AccountCategoryId == 23)
                    return BookingTypes.Credit;
                else
                    return BookingTypes.Transfer;
            }
        }
        /// <summary>
        /// Debit bookings yield the credit account and Credit bookings the debit account. Transfer
        /// and Unknown fall back to the credit account, which is null for some Unknown bookings.
        /// </summary>
        public Account AccountAssigned
        {
            get
            {
                if (this.BookingType == BookingTypes.Debit)
                    return this.CreditAccount;
                else if (this.BookingType == BookingTypes.Credit)
                    return this.DebitAccount;
                else if (this.BookingType == BookingTypes.Transfer)
                    return this.CreditAccount;
                else
                    return this.CreditAccount;
            }
        }
        public string AccountAssignedName
        {
            get
            {
                return this.AccountAssigned == null || string.IsNullOrEmpty(this.AccountAssigned.AccountName) ? "Unbekannt" : this.AccountAssigned.AccountName;
            }
        }
        public string TextForBookingType
        {
            get
            {
                if (this.BookingType == BookingTypes.Credit)
                    return "Gutschrift";
                else if (this.BookingType == BookingTypes.Debit)
                    return "Eingangsrechnung";
                else if (this.BookingType == BookingTypes.Transfer)
                    return "Umbuchung/Sonstige";
                else
                    return "Unbekannt";
            }
        }

    }
}
