/*
 * Holds a header string and a sequence of keys for data binding, and raises a change notification
 * through ModelBase whenever either one is assigned.
 */
using System.Collections.Generic;
using VirtualKeyboard;

namespace VirtualKeyboardCreator.Model
{
    public class KeyHolderViewModel : ModelBase
    {
        string header;
        IEnumerable<Key> keys;

        public KeyHolderViewModel()
        {

        }

        public IEnumerable<Key> Keys
        {
            get
            {
                return keys;
            }
            set
            {
                // The notification fires even when the same reference is assigned again. Changes
                // made inside the stored sequence raise nothing.
                keys = value;
                OnPropertyChanged("Keys");
            }
        }

        public string Header
        {
            get
            {
                return header;
            }
            set
            {
                header = value;
                OnPropertyChanged("Header");
            }
        }
    }
}
