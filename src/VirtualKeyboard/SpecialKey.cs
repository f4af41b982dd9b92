/*
 * Sends a single virtual key code, with no text path, and tracks whether WindowsAPI reports that
 * key as locked. Equality compares virtual key codes, and Send relies on that to recognize
 * modifier keys.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace VirtualKeyboard
{
    public sealed class SpecialKey : Key
    {
        public SpecialKey()
            :base()
        {
        }

        public SpecialKey(int virtualKey)
            : this()
        {
            this.VirtualKey = virtualKey;
        }

        public SpecialKey(int virtualKey, object content)
            : this(virtualKey)
        {
            this.Content = content;
        }

        private int virtualKey = 0;

        public int VirtualKey
        {
            get { return this.virtualKey; }
            set 
            {
                this.virtualKey = value;
                this.RaisePropertyChanged("VirtualKey");
            }
        }

        /// <summary>
        /// Uses the same code comparison as Equals(Key), so callers going through object get the
        /// same answer.
        /// </summary>
        public override bool Equals(object obj)
        {
            var key = obj as SpecialKey;
            if ((object)key == null)
            {
                return false;
            }
            return this.virtualKey == key.virtualKey;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public override void UpdateKey(KeyboardState keyboard)
        {
            base.UpdateKey(keyboard);
            // IsLocked is read from WindowsAPI on every update, so it reflects the current system
            // state rather than the last Send.
            this.IsLocked = WindowsAPI.IsLocked((byte)this.virtualKey);
            // Note: 言語キーの切り替えのため
            if (this.VirtualKey == 0)
            {
                this.Content = WindowsAPI.GetModifierKey();
            }
        }

        public override void Send(bool canUnlockSpecialKey)
        {
            WindowsAPI.START((byte)this.virtualKey);
            this.IsLocked = WindowsAPI.IsLocked((byte)this.virtualKey);
            // Each Key.SHIFT, ALT, ALT_GR and CTRL read builds a new SpecialKey, and Equals(Key)
            // matches on code, so this asks whether the code is 16, 18, 165 or 17; for those codes
            // UnLockSpecialKey is skipped even when canUnlockSpecialKey is true.
            if (!this.Equals(Key.SHIFT) && !this.Equals(Key.ALT) && !this.Equals(Key.ALT_GR) && !this.Equals(Key.CTRL))
            {
                if (canUnlockSpecialKey)
                {
                    WindowsAPI.UnLockSpecialKey();
                }
            }
        }

        public override object Clone()
        {
            // The constructor restores the code and content; Copy then applies layout, lock state
            // and image.
            var key = new SpecialKey(this.virtualKey, this.Content);
            this.Copy(key);
            return key;
        }

        public override bool Equals(Key obj)
        {
            var key = obj as SpecialKey;
            if ((object)key == null)
            {
                return false;
            }
            return this.VirtualKey == key.VirtualKey;
        }
    }
}
