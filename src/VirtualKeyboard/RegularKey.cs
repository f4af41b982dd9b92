/*
 * Sends either its Content text or, when no content is set, its virtual key code with optional
 * modifier flags, repeated Repeat times. Setting VirtualKey, whether from a constructor or from
 * deserialization, looks up the upper, lower and AltGr characters through
 * WindowsAPI.GetKeyActionSTR; UpdateKey repeats that lookup. Equality depends on the virtual key
 * code alone.
 */
using System;
using System.Xml.Serialization;
namespace VirtualKeyboard
{
    public sealed class RegularKey : Key
    {
        private int virtualKey = 0;
        /// <summary>
        /// 通常文字キーの大文字用の文字
        /// </summary>
        private string upper = null;
        /// <summary>
        /// 通常文字キーの小文字用の文字
        /// </summary>
        private string lower = null;

        /// <summary>
        /// 通常文字キーの異字体用の文字
        /// </summary>
        private string alter = null;

        /// <summary>
        /// The four lock flags are read only on Send's virtual-key path and copied by Clone; their
        /// properties are XmlIgnore, so they are not serialized and come back false after loading.
        /// </summary>
        private bool canShiftLock = false;

        private bool canAltLock = false;

        private bool canAltGrLock = false;

        private bool canControlLock = false;

        /// <summary>
        /// 繰り返し回数
        /// </summary>
        private int repeat = 1;

        public RegularKey()
        {
            this.Width = 40;
            this.Height = 40;
        }

        public RegularKey(int virtualKey)
            :this()
        {
            this.VirtualKey = virtualKey;
        }

        public RegularKey(int virtualKey, object content)
            :this(virtualKey)
        {
            this.Content = content;
        }

        /// <summary>
        /// 小文字
        /// </summary>
        [XmlIgnore]
        public string LowerCase
        {
            get { return this.lower; }
            // The three case strings are set only from a GetKeyActionSTR result, which is why they
            // carry XmlIgnore and are rebuilt each time VirtualKey is set.
            private set
            {
                this.lower = value;
                this.RaisePropertyChanged("LowerCase");
            }
        }

        /// <summary>
        /// 大文字
        /// </summary>
        [XmlIgnore]
        public string UpperCase
        {
            get { return this.upper; }
            private set
            {
                this.upper = value;
                this.RaisePropertyChanged("UpperCase");
            }
        }

        /// <summary>
        /// AltGr する際の文字
        /// </summary>
        [XmlIgnore]
        public string AlterCase
        {
            get { return this.alter; }
            private set
            {
                this.alter = value;
                this.RaisePropertyChanged("AlterCase");
            }
        }

        [XmlIgnore]
        [Obsolete("This property is obsolete.")]
        public bool AltLock
        {
            get { return this.canAltLock; }
            set
            {
                this.canAltLock = value;
                this.RaisePropertyChanged("AltLock");
            }
        }

        [XmlIgnore]
        [Obsolete("This property is obsolete.")]
        public bool ShiftLock
        {
            get { return this.canShiftLock; }
            set
            {
                this.canShiftLock = value;
                this.RaisePropertyChanged("ShiftLock");
            }
        }

        [XmlIgnore]
        [Obsolete("This property is obsolete.")]
        public bool AltGrLock
        {
            get { return this.canAltGrLock; }
            set
            {
                this.canAltGrLock = value;
                this.RaisePropertyChanged("AltGrLock");
            }
        }

        [XmlIgnore]
        [Obsolete("This property is obsolete.")]
        public bool ControlLock
        {
            get { return this.canControlLock; }
            set
            {
                this.canControlLock = value;
                this.RaisePropertyChanged("ControlLock");
            }
        }

        /// <summary>
        ///  仮想キーコード
        ///  仮想キーコードなので大文字と小文字の区別がない
        /// </summary>
        public int VirtualKey
        {
            get { return this.virtualKey; }
            set
            {
                this.virtualKey = value;
                this.RaisePropertyChanged("VirtualKey");
                // In an unchecked context the byte cast keeps only the low 8 bits, so 0x141 looks
                // up 0x41; the case strings are refreshed on every set, even when the code is
                // unchanged.
                var ret = WindowsAPI.GetKeyActionSTR((byte)this.virtualKey);
                this.UpperCase = ret.UpperCase;
                this.LowerCase = ret.LowerCase;
                this.AlterCase = ret.AlterCase;
            }
        }

        /// <summary>
        /// 繰り返し回数
        /// </summary>
        public int Repeat
        {
            get { return this.repeat; }
            set
            {
                this.repeat = value;
                this.RaisePropertyChanged("Repeat");
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public override void Send(bool canUnlockSpecialKey)
        {
            for (int i = 0; i < this.repeat; i++)
            {
                // Nothing in the loop changes Content, so every repetition takes the same branch
                // as the first one.
                if (this.Content == null)
                {
                    // 文字が指定されていないので仮想キーコードを使用して送信する
                    WindowsAPI.START(this.canShiftLock, this.canControlLock, this.canAltLock, this.canAltGrLock, (byte)this.virtualKey);
                }
                else
                {
                    // On the text path the four lock flags are not passed, so they have no effect
                    // here.
                    WindowsAPI.START(this.Content.ToString());
                }
            }

            // The unlock runs once after all repetitions, not after each one.
            if (canUnlockSpecialKey)
            {
                WindowsAPI.UnLockSpecialKey();
            }
        }

        public override object Clone()
        {
            // The constructor recomputes the case strings from the code; Copy then replaces the
            // constructor's 40×40 size with this key's size, position, lock state and image.
            var clone = new RegularKey(this.virtualKey, this.Content);
            this.Copy(clone);
            clone.AltGrLock = this.canAltGrLock;
            clone.AltLock = this.canAltLock;
            clone.ControlLock = this.canControlLock;
            clone.Repeat = this.repeat;
            clone.ShiftLock = this.canShiftLock;
            return clone;
        }

        public override bool Equals(Key obj)
        {
            var key = obj as RegularKey;
            if ((object)key == null)
            {
                return false;
            }
            // Content, Repeat and the lock flags are ignored, so two RegularKeys with code 65 but
            // different text are equal; a SpecialKey with the same code is not, because the as
            // cast yields null.
            return this.VirtualKey == key.VirtualKey;
        }

        public override void UpdateKey(KeyboardState keyboard)
        {
            // Unlike SpecialKey, this ignores the keyboard argument and IsLocked and only
            // re-queries the three characters for the current code.
            var ret = WindowsAPI.GetKeyActionSTR((byte)this.virtualKey);
            this.UpperCase = ret.UpperCase;
            this.LowerCase = ret.LowerCase;
            this.AlterCase = ret.AlterCase;
        }
    }
}
