/*
 * Builds an XML import file from bookings and uploads it through the host's service-extension
 * route. TransferBookings calls BuildBookingImportFile. That method fills an embedded element
 * template once for each booking that has a barcode, then embeds the joined elements in an
 * embedded outer template. Two match evaluators replace @@NAME@@ placeholders, reading from the
 * fields _tempBooking, _tempBookingElements and _selectedMandant, so each field must be set before
 * its Regex.Replace runs. Helpers handle MD5 hex hashing, resource reading and XML escaping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using dratelor.fibudoc.ClientPlugin.Model;
using cyravik.Contract.Dto;

namespace dratelor.fibudoc.ClientPlugin
{
    internal class TransferProcess
    {
        private clsSettings _settings;
        /// <summary>
        /// Stays null when the settings' selected index is outside FibuDocMandanten; the evaluators
        /// read it for BOOKINGYEAR, BOOKINGMONTH's sibling fields and MANDANT.
        /// </summary>
        private clsSettings.FibuDocMandant _selectedMandant;
        private string _logPath = null;

        public string LogPath
        {
            get
            {
                return this._logPath;
            }
        }

        internal TransferProcess(clsSettings settings)
        {
            _settings = settings;
            if (_settings.SelectedItemMandant >= 0 && _settings.SelectedItemMandant < _settings.FibuDocMandanten.Count)
                _selectedMandant = _settings.FibuDocMandanten[_settings.SelectedItemMandant];
        }

        /// <summary>
        /// The file is built before the route lookup, so it is written even when no route matches.
        /// The route must match both the extension name and dvImport, ignoring case under the
        /// current culture.
        /// </summary>
        internal void TransferBookings(List<Booking> bookings, List<Account> accounts, FibudocClientPlugin plugin)
        {
            string uploadFileName = this.BuildBookingImportFile(bookings, accounts);
            dtoServiceextensionuploadroute route = plugin.ClientPluginHost.ServiceExtensionUploadRoutes.FirstOrDefault(x => x.ServiceExtensionName.Equals("dratelor.fibudoc.ServiceExtension", StringComparison.CurrentCultureIgnoreCase) && x.UploadRoute.Equals("dvImport", StringComparison.CurrentCultureIgnoreCase));
            if (route != null)
            {
                plugin.ClientPluginHost.UploadServiceExtensionFile(route, uploadFileName);
            }
            else
            {
                plugin.ClientPluginHost.Log.ErrorFormat("Could not find upload route dvImport for dratelor.fibudoc.ServiceExtension. Please check serverside plugin configuration.");
            }
        }

        /// <summary>
        /// Returns the written file's path. Each qualifying booking adds one filled element plus a
        /// newline, in list order. The outer template then receives that concatenation and the
        /// mandant name.
        /// </summary>
        private string BuildBookingImportFile(List<Booking> bookings, List<Account> accounts)
        {
            // GetTempFileName creates a .tmp file, and ChangeExtension only changes the path
            // string, so output goes to a sibling path ending in .dvImport.
            string tempFile = Path.ChangeExtension(Path.GetTempFileName(), "dvImport");
            string bookingImportTemplate = GetResource("dratelor.fibudoc.ClientPlugin.bookingImportTemplate.xml");
            string bookingImportElement = GetResource("dratelor.fibudoc.ClientPlugin.bookingImportElement.xml");

            // Matches @@NAME@@ where NAME contains no double quote and no @; group 1 captures NAME
            // for the evaluators.
            string reToReplace = @"@@([^""@]+)@@";
            Regex reCharsetSearch = new Regex(reToReplace, RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            _tempBookingElements = string.Empty;

            foreach (Booking booking in bookings)
            {
                // Bookings with a null or empty barcode produce no element.
                if (string.IsNullOrEmpty(booking.Barcode) || booking.Barcode.Length == 0)
                {
                    continue;
                }
                // The evaluator delegate receives only the Match, so the booking is handed over
                // through this field before the replace.
                _tempBooking = booking;

                MatchEvaluator meComment = new MatchEvaluator(BookingElementXmlMatchEvaluator);
                _tempBookingElements += Regex.Replace(bookingImportElement, reToReplace, meComment) + Environment.NewLine;
            }

            // Runs after the loop because BOOKINGELEMENTS reads the _tempBookingElements built
            // above.
            MatchEvaluator me = new MatchEvaluator(BookingTemplateXmlMatchEvaluator);
            string retVal = Regex.Replace(bookingImportTemplate, reToReplace, me);

            using (StreamWriter sw = new StreamWriter(tempFile))
            {
                sw.Write(retVal);
            }

            return tempFile;
        }

        /// <summary>
        /// Per-build state passed to the evaluators; _tempBookingElements is reset to empty at the
        /// start of each build.
        /// </summary>
        private Booking _tempBooking;
        private string _tempBookingElements;

        private string BookingElementXmlMatchEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                string placeHolderText = mPlaceholder.Groups[1].Value.ToUpper();
                switch (placeHolderText)
                {
                    case "ACCOUNTNAME":
                        return this.XmlEncodeFieldValue(this._tempBooking.AccountAssignedName);
                    case "BOOKINGYEAR":
                        // The year comes from the mandant settings, not from the booking date.
                        return this._selectedMandant.FibuDocBookingYear.ToString();
                    case "BOOKINGMONTH":
                        // Format 0# pads to two digits: month 3 gives 03 and month 11 gives 11. An
                        // unparsable date gives an empty string.
                        return this._tempBooking.GetBookingDate().HasValue ? this._tempBooking.GetBookingDate().Value.Month.ToString("0#") : string.Empty;
                    case "DOCTYPE":
                        return this.XmlEncodeFieldValue(this._tempBooking.TextForBookingType);
                    case "POSTINGTEXT":
                        return this.XmlEncodeFieldValue(this._tempBooking.PostingText);
                    case "BARCODE":
                        return this.XmlEncodeFieldValue(this._tempBooking.Barcode);
                    case "BOOKINGDATE":
                        return this.XmlEncodeFieldValue(this._tempBooking.BookingDateString);
                    case "BOOKINGNUMBER":
                        return this.XmlEncodeFieldValue(this._tempBooking.BookingNumber.ToString());
                    case "CREDITACCOUNT":
                        // A missing account writes Unbekannt, while the account number
                        // placeholders write an empty string instead.
                        return this.XmlEncodeFieldValue(this._tempBooking.CreditAccount != null ? this._tempBooking.CreditAccount.ToString() : "Unbekannt");
                    case "CREDITACCNUMBER":
                        return this.XmlEncodeFieldValue(this._tempBooking.CreditAccount != null ? this._tempBooking.CreditAccount.AccountDisplayNumber.ToString() : "");
                    case "CREDITAMOUNTGROSS":
                        return this.XmlEncodeFieldValue(this._tempBooking.CreditAmountGross.ToString());
                    case "CREDITAMOUNTNET":
                        return this.XmlEncodeFieldValue(this._tempBooking.CreditAmountNet.ToString());
                    case "CREDITVATAMOUNT":
                        return this.XmlEncodeFieldValue(this._tempBooking.CreditVATAmount.ToString());
                    case "CREDITVATTYPE":
                        return string.IsNullOrEmpty(this._tempBooking.CreditVATType) ? "" : this.XmlEncodeFieldValue(this._tempBooking.CreditVATType);
                    case "DEBITACCOUNT":
                        return this.XmlEncodeFieldValue(this._tempBooking.DebitAccount != null ? this._tempBooking.DebitAccount.ToString() : "Unbekannt");
                    case "DEBITACCNUMBER":
                        return this.XmlEncodeFieldValue(this._tempBooking.DebitAccount != null ? this._tempBooking.DebitAccount.AccountDisplayNumber.ToString() : "");
                    case "DEBITAMOUNTGROSS":
                        return this.XmlEncodeFieldValue(this._tempBooking.DebitAmountGross.ToString());
                    case "DEBITAMOUNTNET":
                        return this.XmlEncodeFieldValue(this._tempBooking.DebitAmountNet.ToString());
                    case "DEBITVATAMOUNT":
                        return this.XmlEncodeFieldValue(this._tempBooking.DebitVATAmount.ToString());
                    case "DEBITVATTYPE":
                        return string.IsNullOrEmpty(this._tempBooking.DebitVATType) ? "" : this.XmlEncodeFieldValue(this._tempBooking.DebitVATType);
                }

            }

            return string.Empty;
        }
        /// <summary>
        /// Fills the outer template. BOOKINGELEMENTS inserts the already encoded elements
        /// unchanged, and the mandant name is inserted without XML escaping.
        /// </summary>
        private string BookingTemplateXmlMatchEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                string placeHolderText = mPlaceholder.Groups[1].Value.ToUpper();
                switch (placeHolderText)
                {
                    case "BOOKINGELEMENTS":
                        return this._tempBookingElements;
                    case "MANDANT":
                        return this._selectedMandant.FibuDocMandantName;
                }

            }

            return string.Empty;
        }

        /// <summary>
        /// Encodes the text as ASCII, so non-ASCII characters become question marks before MD5
        /// hashing.
        /// </summary>
        internal string ConvertPasswordToHash(string ClearPassword)
        {
            byte[] bytesOfPassword = ASCIIEncoding.ASCII.GetBytes(ClearPassword);
            MD5CryptoServiceProvider md5CryptoService = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] encodedPasswordBytes = md5CryptoService.ComputeHash(bytesOfPassword);
            return ByteArrayToString(encodedPasswordBytes);
        }
        /// <summary>
        /// X2 writes each appended byte as two uppercase hex digits; for example, 10 becomes 0A.
        /// </summary>
        private static string ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length - 1; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }
        /// <summary>
        /// Reads a whole embedded resource from this assembly as text, and the name must be the
        /// full manifest name. For a missing resource, GetManifestResourceStream returns null and
        /// the StreamReader constructor throws.
        /// </summary>
        public static string GetResource(string resourceName)
        {
            System.Reflection.Assembly _assembly = System.Reflection.Assembly.GetExecutingAssembly();
            TextReader textReader = new StreamReader(_assembly.GetManifestResourceStream(resourceName));
            string resourceData = textReader.ReadToEnd();
            textReader.Close();
            return resourceData;
        }

        internal void RunBarcodeImport(string tifFile)
        {

        }

        /// <summary>
        /// XmlTextWriter.WriteString escapes characters such as &lt; and &amp;, and the replace
        /// also escapes double quotes, so a&lt;b "c" becomes a&amp;lt;b &amp;quot;c&amp;quot;. Trim
        /// also strips leading and trailing whitespace from the value itself.
        /// </summary>
        internal string XmlEncodeFieldValue(string inputString)
        {
            StringBuilder output = new StringBuilder();
            using (StringWriter sw = new System.IO.StringWriter(output))
            {
                XmlTextWriter writerText = new XmlTextWriter(sw);
                writerText.WriteString(inputString);
                writerText.Close();
                sw.Close();
            }
            return output.ToString().Trim().Replace("\"", "&quot;");
        }
    }
}
