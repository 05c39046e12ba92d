namespace cyravik.SetupUI
{
    using System.ComponentModel;

    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property name.
    /// </summary>
    public abstract class PropertyNotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
