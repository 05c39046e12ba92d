/*
 * Reads the paper forms set up for the current printer and defines the item models used in the
 * editor's drop-down lists. GetAvailableForms gets the printer's data file name from a registry
 * value and builds the file path from the service location. It then parses each
 * semicolon-separated line of that file into a Form. The template classes share Name and a
 * PropertyChanged event from DropDownItemTemplate. LayoutItemTemplate also reports whether its
 * preset is locked.
 */
using System;
using NovaPDFUtils.NovaUtil;
using System.Windows;

namespace LayoutEditor
{
    public class Form
    {
        public bool Custom
        {
            get;
            set;
        }

        public bool Visible
        {
            get;
            set;
        }


        /// <summary>
        /// Parsed from the file but private, so only this class can read it.
        /// </summary>
        private int FormNo
        {
            get;
            set;
        }


        public string Name
        {
            get;
            set;
        }


        public string Description
        {
            get;
            set;
        }


        public System.Windows.Size Dimension
        {
            get;
            set;
        }


        public Thickness Margins
        {
            get;
            set;
        }

        /// <summary>
        /// File reading and parsing errors inside the try block are swallowed. The caller then gets
        /// whatever forms were added before the failure, or an empty collection. The registry
        /// lookup runs before the try block, so errors there are not caught.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<Form> GetAvailableForms(ILayoutEditorData layoutEditorData)
        {
            System.Collections.ObjectModel.ObservableCollection<Form> availableForms = new System.Collections.ObjectModel.ObservableCollection<Form>();
            
            string printerName = layoutEditorData.GetPrinterName();

            string availableFormsContent;
            string availableFormsPath = string.Empty;
            // The key sits under HKEY_LOCAL_MACHINE; the printer name is trimmed before it is
            // inserted.
            string registryPath = "System\\CurrentControlSet\\Control\\Print\\Printers\\" + printerName.Trim() + "\\PrinterDriverData";
            Microsoft.Win32.RegistryKey externalKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryPath);

            string printerFileName = string.Empty;

            // Without the key, printerFileName stays empty and the file name becomes just ".nps".
            if (externalKey != null)
            {
                printerFileName = externalKey.GetValue("nvUID").ToString();
            }

            try
            {

                // For a per-user service, the OEM id is appended directly to the files path with
                // no separator added. Otherwise a backslash is inserted after the files path.
                if (layoutEditorData.GetServiceLocation() == LocationType.User)
                {
                    availableFormsContent = layoutEditorData.GetFilesPath() + layoutEditorData.GetOEMID() + "\\" + printerFileName + ".nps";
                }
                else
                {
                    availableFormsContent = layoutEditorData.GetFilesPath() + "\\" + printerFileName + ".nps";
                }

                System.IO.TextReader reader = new System.IO.StreamReader(availableFormsContent);
                string line = reader.ReadLine();

                while (line != null)
                {

                    // A line needs at least 11 fields: custom flag, visible flag, form number,
                    // name, description, width, height and then four margin values.
                    string[] ModelLine = line.Split(';');

                    Form newForm = new Form();

                    bool result;

                    // Boolean.TryParse sets the out value to false on failure, so an unreadable
                    // flag becomes false rather than stopping the read.
                    Boolean.TryParse(ModelLine[0], out result);
                    newForm.Custom = result;

                    Boolean.TryParse(ModelLine[1], out result);
                    newForm.Visible = result;
                    
                    // Convert throws on malformed text and parses using the current culture. An
                    // exception ends the loop, dropping this line and all later ones.
                    newForm.FormNo = Convert.ToInt32(ModelLine[2]);
                    newForm.Name = ModelLine[3];
                    newForm.Description = ModelLine[4];
                    newForm.Dimension = new Size(Convert.ToSingle(ModelLine[5]), Convert.ToSingle(ModelLine[6]));
                    // Thickness takes left, top, right, bottom, so field 7 is left, 9 top, 8 right
                    // and 10 bottom. The file therefore stores left, right, top, bottom.
                    newForm.Margins = new Thickness(Convert.ToSingle(ModelLine[7]), Convert.ToSingle(ModelLine[9]), Convert.ToSingle(ModelLine[8]), Convert.ToSingle(ModelLine[10]));

                    line = reader.ReadLine();
                    availableForms.Add(newForm);
                }

                reader.Close();
            }
            catch (Exception)
            {

            }

            return availableForms;
        }

    }

    public class DropDownItemTemplate : System.ComponentModel.INotifyPropertyChanged
    {
        public DropDownItemTemplate()
        {
        }

        public string Name { get; set; }

        #region nofiy binding

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The auto-properties never call
        /// this, so callers must do so after changing a value.
        /// </summary>
        public void NotifyPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }


    public class FormTemplate : DropDownItemTemplate
    {
        public FormTemplate() { }
        public FormTemplate(System.Windows.Media.Imaging.BitmapImage icon, string name, string size)
        {
            this.Icon = icon;
            this.Name = name;
            this.Size = size;
        }

        public System.Windows.Media.Imaging.BitmapImage Icon { get; set; }
        public string Size { get; set; }


    }

    public class OrientationTemplate : DropDownItemTemplate
    {
        public OrientationTemplate() { }
        public OrientationTemplate(System.Windows.Media.Imaging.BitmapImage icon, string name)
        {
            this.Icon = icon;
            this.Name = name;
        }

        public System.Windows.Media.Imaging.BitmapImage Icon { get; set; }
    }

    public class ItemTemplate : DropDownItemTemplate
    {
        public ItemTemplate(System.Windows.Controls.Grid preview, string name)
        {
            this.Preview = preview;
            this.Name = name;
        }
        public ItemTemplate()
        {

        }
        public System.Windows.Controls.Grid Preview { get; set; }
    }

    public class LayoutItemTemplate : DropDownItemTemplate
    {

        public LayoutItemTemplate()
        {

        }

        public System.Windows.Media.Imaging.BitmapImage Icon { get; set; }
        public NovaPDFComponent.LayoutComponentNamespace.LayoutComponent LayoutComponent { get; set; }
        public WAFramework.Preset ActualPreset { get; set; }

        /// <summary>
        /// True only for temporary text or image watermark presets. A null ActualPreset fails both
        /// is checks and gives false.
        /// </summary>
        public bool Locked
        {
            get
            {
                if (ActualPreset is NovaPDFComponent.TextWatermarksComponentNamespace.TextWatermarksPreset && ActualPreset.IsTemporary ||
                    ActualPreset is NovaPDFComponent.ImageWatermarksComponentNamespace.ImageWatermarksPreset && ActualPreset.IsTemporary)
                {
                    return true;
                }
                return false;

            }
        }
    }
}
