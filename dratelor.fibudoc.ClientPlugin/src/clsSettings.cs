/*
 * Holds the plugin's settings: a list of entries, each naming an Access database file and a
 * booking year, plus the index of the selected entry, which FibuDocReader uses to pick the entry
 * it reads from.
 */
using System.Collections.Generic;

namespace dratelor.fibudoc.ClientPlugin
{
    public class clsSettings
    {
        public class FibuDocMandant
        {
            /// <summary>
            /// Default name, which ToString returns until FibuDocMandantName is set.
            /// </summary>
            private string _fibuDocMandantName="Eingangsrechnungen";

            public override string ToString()
            {
                return _fibuDocMandantName;
            }

            public string FibuDocMandantName
            {
                get { return _fibuDocMandantName; }
                set { _fibuDocMandantName = value; }
            }

            private string _fibuDocMdb;

            public string FibuDocMdb
            {
                get { return _fibuDocMdb; }
                set { _fibuDocMdb = value; }
            }
            private int _fibuDocBookingYear;

            public int FibuDocBookingYear
            {
                get { return _fibuDocBookingYear; }
                set { _fibuDocBookingYear = value; }
            }
        }

        /// <summary>
        /// Null until assigned; FibuDocReader indexes into it without a null check.
        /// </summary>
        private List<FibuDocMandant> _fibuDocMandanten;

        public List<FibuDocMandant> FibuDocMandanten
        {
            get { return _fibuDocMandanten; }
            set { _fibuDocMandanten = value; }
        }
        /// <summary>
        /// -1 means no entry is selected.
        /// </summary>
        private int _selectedItemMandant = -1;

        public int SelectedItemMandant
        {
            get { return _selectedItemMandant; }
            set { _selectedItemMandant = value; }
        }

    }
}
