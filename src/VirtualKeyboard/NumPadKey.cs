namespace VirtualKeyboard
{
    /// <summary>
    /// A number-pad key whose sent code and NumCase label are chosen from its virtual key.
    /// </summary>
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
                OnPropertyChanged(A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(998));
                A.ca0acd94b9777fab9b6fdee0365a2b347 keyInfo = WindowsAPI.cece23dc944e557f89994e6325d666942((byte)virtualKey);
                // The codes listed here get fixed label text for NumCase. Every other code uses
                // the label from keyInfo.
                if (virtualKey.Equals(46))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1019);
                }
                else if (virtualKey.Equals(35))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1022);
                }
                else if (virtualKey.Equals(36))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1025);
                }
                else if (virtualKey.Equals(45))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1028);
                }
                else if (virtualKey.Equals(40))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1031);
                }
                else if (virtualKey.Equals(37))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1034);
                }
                else if (virtualKey.Equals(39))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1037);
                }
                else if (virtualKey.Equals(38))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1040);
                }
                else if (virtualKey.Equals(34))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1043);
                }
                else if (virtualKey.Equals(33))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1046);
                }
                else if (virtualKey.Equals(101))
                {
                    NumCase = A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1049);
                }
                else
                {
                    NumCase = keyInfo.cbdefbe623567657e4482d58be8e0cfc7;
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
                OnPropertyChanged(A.c63b042116141da0bc35ade51e06a9e04.cc30625baaa3b58d0b1583c778e08aba7(1052));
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
            base.Content = content;
        }

        /// <summary>
        /// Two number-pad keys are equal when their virtual keys match. Content is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            NumPadKey numPadKey = obj as NumPadKey;
            if (numPadKey == null)
            {
                return false;
            }
            return virtualKey == numPadKey.virtualKey;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The cast keeps only the low 8 bits of virtualKey. When the state check on 144 returns
        /// true, the navigation codes listed below are sent as the other pad codes, for example 35
        /// as 97, 45 as 96 and 46 as 110. Otherwise the code is sent unchanged.
        /// </summary>
        public override void Send(bool canUnlockSpecialKey)
        {
            byte b = (byte)virtualKey;
            if (WindowsAPI.cf8c74a6979728a02b9f0db0c738417ab(144))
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
            WindowsAPI.c0ae62db5aca97b00c30b0418c614fd2c(b);
        }

        public override object Clone()
        {
            // The constructor sets virtualKey, which also sets NumCase, and Content. Copy then
            // carries over the remaining base state.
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
            return VirtualKey == numPadKey.VirtualKey;
        }
    }
}
