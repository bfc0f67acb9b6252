using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MCDx7000_FactorySettingsEditor.Model
{
    /// <summary>
    /// Base of the bindable classes: raises PropertyChanged when a property's value changes.
    /// </summary>
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores value and notifies only when it differs from the field; returns whether it did.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
