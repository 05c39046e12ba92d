using Telerik.WinControls.UI.Localization;

namespace dratelor.zenralia.Admin
{
    /// <summary>
    /// German texts for the grid's own captions.
    /// </summary>
    public class RadGridLocalizationGerman : RadGridLocalizationProvider
    {
        public override string GetLocalizedString(string id)
        {
            switch (id)
            {
                case RadGridStringId.NoDataText: return "Keine Daten vorhanden";
                case RadGridStringId.DeleteRowMenuItem: return "Zeile löschen";
                case RadGridStringId.CopyMenuItem: return "Kopieren";
                // Any id not listed falls back to the provider's built-in text.
                default: return base.GetLocalizedString(id);
            }
        }
    }
}
