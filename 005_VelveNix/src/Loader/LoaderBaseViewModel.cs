using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelveNix.Loader
{
    /// <summary>
    /// Base of the items of the loader and contactless trees. The items are copied with
    /// ResourceManager.DeepClone, so they are [Serializable] and the event is not serialized.
    /// </summary>
    [Serializable]
    public abstract class LoaderBaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property, by default the calling one.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
