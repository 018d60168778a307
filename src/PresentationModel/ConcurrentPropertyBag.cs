using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;

namespace Obrotro.Ica.Tools.PresentationModel
{
    /// <summary>
    /// Thread-safe store of named property values. PropertyChanged is raised, on the thread that
    /// set the value, only when a value actually changes.
    /// </summary>
    public sealed class ConcurrentPropertyBag : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ConcurrentPropertyBag()
        {
            // The creating thread owns whatever is bound to the bag, so its dispatcher is kept
            // for callers that must marshal back to it.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// A name that was never set reads as default(T).
        /// </summary>
        public T Get<T>(string name)
        {
            lock (this)
            {
                object value;
                return _values.TryGetValue(name, out value) ? (T)value : default(T);
            }
        }

        /// <summary>
        /// Returns true, after raising PropertyChanged, when the stored value changed; false when
        /// it already held this value (a name never set holds default(T)).
        /// </summary>
        public bool Set<T>(string name, T value)
        {
            lock (this)
            {
                object current;
                if (!_values.TryGetValue(name, out current))
                {
                    current = default(T);
                }
                if (Equals(current, value))
                {
                    return false;
                }
                _values[name] = value;
            }

            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(name));
            }
            return true;
        }
    }
}
