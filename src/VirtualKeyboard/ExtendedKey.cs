/*
 * Represents a key built from an ordered list of child keys. Setting Keys rebuilds the displayed
 * Content by concatenating each child's Content, and sending unlocks special keys once and then
 * sends every child in order. Cloning copies each child, and equality compares the children
 * element by element.
 */
using System.Collections.Generic;
using System.Text;

namespace VirtualKeyboard
{
    public sealed class ExtendedKey : Key
    {
        private List<Key> keys;

        public List<Key> Keys
        {
            get
            {
                return keys;
            }
            set
            {
                // A null list throws in the loop below, after the field and the change
                // notification have already been updated.
                keys = value;
                RaisePropertyChanged(A.StringTable.Get(1067));
                StringBuilder stringBuilder = new StringBuilder();
                foreach (Key key in keys)
                {
                    stringBuilder.Append(key.Content);
                }
                base.Content = stringBuilder.ToString();
            }
        }

        public ExtendedKey()
        {
        }

        public override void Send(bool canUnlockSpecialKey)
        {
            WindowsAPI.UnLockSpecialKey();
            foreach (Key key in Keys)
            {
                key.Send(canUnlockSpecialKey);
            }
        }

        public override object Clone()
        {
            ExtendedKey extendedKey = new ExtendedKey();
            Copy(extendedKey);
            // Assigning the empty list through the setter resets Content to an empty string, and
            // the later Adds do not rebuild it, so Content is copied back from this key
            // afterwards.
            extendedKey.Keys = new List<Key>();
            foreach (Key key in Keys)
            {
                extendedKey.Keys.Add(key.Clone() as Key);
            }
            extendedKey.Content = base.Content;
            return extendedKey;
        }

        public override bool Equals(Key obj)
        {
            ExtendedKey extendedKey = obj as ExtendedKey;
            if (extendedKey == null)
            {
                return false;
            }
            if (keys.Count != extendedKey.Keys.Count)
            {
                return false;
            }
            // The comparison is order-sensitive, so the same children in a different order are not
            // equal.
            for (int i = 0; i < keys.Count; i++)
            {
                if (!keys[i].Equals(extendedKey.Keys[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
