using System.Collections.Generic;
using System.ComponentModel;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// Base of the view models: values are kept by property name, and SetValue raises
    /// PropertyChanged when a value changes. It has no public instance properties, since
    /// SettingsViewModel saves every public property it finds.
    /// </summary>
    public class CObject : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public object GetValue(string name)
        {
            object value;
            lock (values)
            {
                values.TryGetValue(name, out value);
            }
            return value;
        }

        public void SetValue(string name, object value)
        {
            lock (values)
            {
                object old;
                if (values.TryGetValue(name, out old) && Equals(old, value))
                {
                    return;
                }
                values[name] = value;
            }
            OnPropertyChanged(name);
        }

        protected virtual void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
