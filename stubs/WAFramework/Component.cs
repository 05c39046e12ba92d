// Stand-in for WAFramework.Component (novaPDF SDK WAFramework): a component holds the presets of one kind,
// the selected/current one, and notifies its views of property changes through Refresh.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace WAFramework
{
    public class Component : INotifyPropertyChanged
    {
        public delegate void RefreshHandler(object sender, string info);

        public delegate void PreModifyEventHandler(object sender, EventArgs e);

        public event RefreshHandler Refresh;

        public event PreModifyEventHandler PreModifyEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        private string _presetName;

        public Component()
        {
            Presets = new ObservableCollection<Preset>();
        }

        public Guid GUID { get; protected set; }

        public ObservableCollection<Preset> Presets { get; set; }

        public Preset SelectedPreset { get; set; }

        public Preset CurrentPreset { get; set; }

        public string PresetNameView
        {
            get { return _presetName; }
            set { _presetName = value; OnRefresh("PresetNameView"); }
        }

        public virtual void InitView()
        {
        }

        /// <summary>
        /// The preview of CurrentPreset for a form of the given size (-1 when the size does not matter).
        /// </summary>
        public virtual object GetPreview(double formWidth, double formHeight)
        {
            return null;
        }

        public void OnPreModify()
        {
            if (PreModifyEvent != null)
                PreModifyEvent(this, EventArgs.Empty);
        }

        protected void OnRefresh(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            if (Refresh != null)
                Refresh(this, info);
        }
    }
}
