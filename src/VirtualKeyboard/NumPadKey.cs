/*
 * Represents a numeric-pad key identified by an integer code. Setting VirtualKey also picks the
 * NumCase label: it comes from the string table for eleven fixed codes and otherwise from the
 * lower-case text WindowsAPI reports for the code. Send may substitute a different code, depending
 * on the state WindowsAPI.IsLocked reports for 144, before passing it to WindowsAPI.START.
 * Equality compares only the code.
 */
namespace VirtualKeyboard
{
    public sealed class NumPadKey : Key
    {
        private int virtualKey;

        private string numCase;

        public int VirtualKey
        {
            get
            {
                return virtualKey;
            }
            set
            {
                virtualKey = value;
                RaisePropertyChanged(A.StringTable.Get(998));
                // The code is cast to byte for the lookup, so values above 255 wrap; for example,
                // 300 is looked up as 44. The lookup runs even when one of the fixed codes below
                // ignores its result.
                User32.KeyActionReturn keyInfo = WindowsAPI.GetKeyActionSTR((byte)virtualKey);
                if (virtualKey.Equals(46))
                {
                    NumCase = A.StringTable.Get(1019);
                }
                else if (virtualKey.Equals(35))
                {
                    NumCase = A.StringTable.Get(1022);
                }
                else if (virtualKey.Equals(36))
                {
                    NumCase = A.StringTable.Get(1025);
                }
                else if (virtualKey.Equals(45))
                {
                    NumCase = A.StringTable.Get(1028);
                }
                else if (virtualKey.Equals(40))
                {
                    NumCase = A.StringTable.Get(1031);
                }
                else if (virtualKey.Equals(37))
                {
                    NumCase = A.StringTable.Get(1034);
                }
                else if (virtualKey.Equals(39))
                {
                    NumCase = A.StringTable.Get(1037);
                }
                else if (virtualKey.Equals(38))
                {
                    NumCase = A.StringTable.Get(1040);
                }
                else if (virtualKey.Equals(34))
                {
                    NumCase = A.StringTable.Get(1043);
                }
                else if (virtualKey.Equals(33))
                {
                    NumCase = A.StringTable.Get(1046);
                }
                else if (virtualKey.Equals(101))
                {
                    NumCase = A.StringTable.Get(1049);
                }
                else
                {
                    NumCase = keyInfo.LowerCase;
                }
            }
        }

        public string NumCase
        {
            get
            {
                return numCase;
            }
            set
            {
                numCase = value;
                RaisePropertyChanged(A.StringTable.Get(1052));
            }
        }

        public NumPadKey()
        {
        }

        public NumPadKey(int virtualKey)
            : this()
        {
            VirtualKey = virtualKey;
        }

        public NumPadKey(int virtualKey, object content)
            : this(virtualKey)
        {
            // Content is set after VirtualKey, so NumCase has already been filled in when the
            // content is applied.
            base.Content = content;
        }

        public override bool Equals(object obj)
        {
            NumPadKey numPadKey = obj as NumPadKey;
            if (numPadKey == null)
            {
                return false;
            }
            // Two keys with the same code are equal regardless of their Content or NumCase.
            return virtualKey == numPadKey.virtualKey;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Send(bool canUnlockSpecialKey)
        {
            // The cast to byte means codes above 255 wrap before being sent.
            byte b = (byte)virtualKey;
            // Only when IsLocked(144) is true are ten of the codes swapped; for example, 46 is
            // sent as 110 and 35 as 97. When it is false, or for any other code, including 101,
            // the code is sent unchanged.
            if (WindowsAPI.IsLocked(144))
            {
                if (virtualKey.Equals(46))
                {
                    b = 110;
                }
                else if (virtualKey.Equals(35))
                {
                    b = 97;
                }
                else if (virtualKey.Equals(36))
                {
                    b = 103;
                }
                else if (virtualKey.Equals(45))
                {
                    b = 96;
                }
                else if (virtualKey.Equals(40))
                {
                    b = 98;
                }
                else if (virtualKey.Equals(37))
                {
                    b = 100;
                }
                else if (virtualKey.Equals(39))
                {
                    b = 102;
                }
                else if (virtualKey.Equals(38))
                {
                    b = 104;
                }
                else if (virtualKey.Equals(34))
                {
                    b = 99;
                }
                else if (virtualKey.Equals(33))
                {
                    b = 105;
                }
            }
            WindowsAPI.START(b);
        }

        public override object Clone()
        {
            // The constructor re-derives NumCase from the code and sets Content before the base
            // Copy call runs.
            NumPadKey numPadKey = new NumPadKey(virtualKey, base.Content);
            Copy(numPadKey);
            return numPadKey;
        }

        public override bool Equals(Key obj)
        {
            NumPadKey numPadKey = obj as NumPadKey;
            if (numPadKey == null)
            {
                return false;
            }
            // Applies the same rule as the object overload, read through the property.
            return VirtualKey == numPadKey.VirtualKey;
        }
    }
}
