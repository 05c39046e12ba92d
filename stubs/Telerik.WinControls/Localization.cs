// Stand-in for Telerik UI for WinForms (not served): the localization provider of the grid. The grid
// asks CurrentProvider for its texts; a derived provider overrides GetLocalizedString.
namespace Telerik.WinControls.Localization
{
    public static class LocalizationProvider<T> where T : class, new()
    {
        private static T _currentProvider;

        public static T CurrentProvider
        {
            get { return _currentProvider ?? (_currentProvider = new T()); }
            set { _currentProvider = value; }
        }
    }
}

namespace Telerik.WinControls.UI.Localization
{
    public static class RadGridStringId
    {
        public const string NoDataText = "NoDataText";
        public const string DeleteRowMenuItem = "DeleteRowMenuItem";
        public const string CopyMenuItem = "CopyMenuItem";
    }

    public class RadGridLocalizationProvider
    {
        public virtual string GetLocalizedString(string id)
        {
            switch (id)
            {
                case RadGridStringId.NoDataText: return "No data to display";
                case RadGridStringId.DeleteRowMenuItem: return "Delete Row";
                case RadGridStringId.CopyMenuItem: return "Copy";
                default: return string.Empty;
            }
        }
    }
}
