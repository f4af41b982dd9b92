/*
 * Base class for view models that implements INotifyPropertyChanged; derived classes in this
 * assembly call OnPropertyChanged with a property name to notify bound views.
 */
using System.ComponentModel;

namespace VirtualKeyboardCreator.Model
{
    public class ModelBase : INotifyPropertyChanged
    {
        public ModelBase()
        {
        }

        internal void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and the call does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
