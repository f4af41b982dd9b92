/*
 * Models one on-screen keyboard key as an abstract, XML-serializable base class. It holds the
 * key's position, size, display content and image path, and raises PropertyChanged whenever these
 * change. Subclasses supply sending (Send), copying (Clone), equality (Equals(Key)) and refreshing
 * (UpdateKey). The == and != operators delegate to the subclass's Equals. Each key owns a command
 * that opens a file dialog and stores the chosen path in Image. The static properties build fresh
 * SpecialKey or NumPadKey instances for standard keys, so callers get a new object on every read.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
namespace VirtualKeyboard
{
    /// <summary>
    /// XmlInclude registers the derived types so XmlSerializer can write and read a Key-typed
    /// reference as any of these subclasses; a subclass missing from this list can't be serialized
    /// through a Key reference.
    /// </summary>
    [XmlInclude(typeof(LayoutRingKey))]
    [XmlInclude(typeof(ClearKey))]
    [XmlInclude(typeof(ExtendedKey))]
    [XmlInclude(typeof(SpecialKey))]
    [XmlInclude(typeof(RegularKey))]
    [XmlInclude(typeof(NumPadKey))]
    [XmlInclude(typeof(KanaKey))]
    [XmlInclude(typeof(UnicodeKey))]
    [Serializable]
    public abstract class Key : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Every key gets its own RelayCommand, and the lambda captures this, so a file chosen in
        /// the dialog goes into this key's Image, and its setter then notifies bound views.
        /// </summary>
        public Key()
        {
            this._cmdImagePathChanged = new RelayCommand(() =>
            {
                // A new dialog is created on each execution, so it always opens at the process's
                // current directory rather than at the folder of the previous pick.
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Title = "キー画像選択";
                openFileDialog.Multiselect = false;
                openFileDialog.InitialDirectory = Environment.CurrentDirectory;
                openFileDialog.FilterIndex = 0;
                openFileDialog.Filter = @"ビットマップファイル(.bmp .gif .jpg .png .wmp)(*.bmp;*.gif;*.jpg;*.png;*.wmp)|*.bmp;*.gif;*.jpg;*.png;*.wmp";
                // ShowDialog returns bool?, so comparing with true treats both cancel (false) and
                // null as no selection and leaves Image unchanged.
                if (openFileDialog.ShowDialog() == true)
                {
                    if (!string.IsNullOrEmpty(openFileDialog.FileName))
                    {
                        openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                        this.Image = openFileDialog.FileName;
                    }
                }
            })
            { IsEnabled = true };
        }
        /// <summary>
        /// Exposed as an ICommand through ImagePathCahnged; IsEnabled is set to true at
        /// construction and is not changed anywhere in this class.
        /// </summary>
        RelayCommand _cmdImagePathChanged;
        public System.Windows.Input.ICommand ImagePathCahnged { get { return _cmdImagePathChanged; } }

        /// <summary>
        /// Any object is accepted; the Content setter and RegularKey.Send both work on its
        /// ToString() text.
        /// </summary>
        private object content;
        /// <summary>
        /// Width and Height start at 40, so a key built by a parameterless constructor, as a
        /// deserializer does, has a usable size before stored values are applied.
        /// </summary>
        private double width = 40;
        private double height = 40;
        private string imagePath;
        private bool isSelected;
        private bool isLocked;
        private double left;
        private double top;

        /// <summary>
        /// キーに対して仮想キーコードを送信する
        /// </summary>
        public abstract void Send(bool canUnlockSpecialKey);

        /// <summary>
        /// キー画像のパス
        /// </summary>
        public string Image
        {
            get { return this.imagePath; }
            set
            {
                // Only a changed path raises the notification, so assigning the same path again,
                // as Copy may do, fires nothing.
                if (this.imagePath != value)
                {
                    this.imagePath = value;
                    this.RaisePropertyChanged("Image");
                }
            }
        }
        /// <summary>
        /// キーの符号
        /// </summary>
        public object Content
        {
            get { return this.content; }
            // An object whose text is empty is stored as null, so Content = "" leaves content null
            // and RegularKey.Send falls back to the virtual-key path; unlike Image, the
            // notification fires on every assignment, even an unchanged one.
            set
            {
                this.content = value;
                if (this.content != null)
                {
                    // value is non-null here because content was just set to value and checked.
                    if (string.IsNullOrEmpty(value.ToString()))
                    {
                        this.content = null;
                    }
                }
                this.RaisePropertyChanged("Content");
            }
        }
        /// <summary>
        /// Key が選択されているか
        /// </summary>
        [XmlIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                this.isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// Key がロック状態か
        /// </summary>
        [XmlIgnore]
        public bool IsLocked
        {
            get { return isLocked; }
            internal set
            {
                this.isLocked = value;
                this.RaisePropertyChanged("IsLocked");
            }
        }
        /// <summary>
        /// 左上からの左の余白
        /// </summary>
        public double Left
        {
            get { return left; }
            // Left, Top, Width and Height raise PropertyChanged on every assignment without
            // comparing old and new values, unlike Image.
            set { left = value; RaisePropertyChanged("Left"); }
        }
        /// <summary>
        /// 左上からの上の余白
        /// </summary>
        public double Top
        {
            get { return top; }
            set { top = value; RaisePropertyChanged("Top"); }
        }
        /// <summary>
        /// 横幅
        /// </summary>
        public double Width
        {
            get { return width; }
            set { width = value; RaisePropertyChanged("Width"); }
        }
        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get { return height; }
            set { height = value; RaisePropertyChanged("Height"); }
        }

        /// <summary>
        /// BackSpaceKey の生成
        /// </summary>
        public static Key BACKSPACE
        {
            // Each factory getter builds a new instance on every read, so two reads of the same
            // property give different objects; comparisons must go through == or Equals, which
            // compare virtual key codes rather than references.
            get
            {
                return new SpecialKey(8, "BackSpace");
            }
        }

        /// <summary>
        /// Tab の生成
        /// </summary>
        public static Key TAB
        {
            get
            {
                return new SpecialKey(9, "Tab");
            }
        }

        /// <summary>
        /// ENTER の生成
        /// </summary>
        public static Key ENTER
        {
            get
            {
                return new SpecialKey(13, "Enter");
            }
        }

        /// <summary>
        /// Shift の生成
        /// </summary>
        public static Key SHIFT
        {
            get
            {
                return new SpecialKey(16, "Shift");
            }
        }

        /// <summary>
        /// Ctrl の生成
        /// </summary>
        public static Key CTRL
        {
            get
            {
                return new SpecialKey(17, "Ctrl");
            }
        }

        /// <summary>
        /// Alt の生成
        /// </summary>
        public static Key ALT
        {
            get
            {
                return new SpecialKey(18, "Alt");
            }
        }
        /// <summary>
        /// SpecialKey.Send checks a key against this factory and SHIFT, ALT and CTRL to decide
        /// whether to skip the unlock step.
        /// </summary>
        public static Key ALT_GR
        {
            get
            {
                return new SpecialKey(165, "AltGr");
            }
        }

        /// <summary>
        /// Pause/Breakの生成
        /// </summary>
        public static Key PAUSEBREAK
        {
            get
            {
                return new SpecialKey(19, "PauseBreak");
            }
        }

        /// <summary>
        /// CapsLock　CAPS LOCKの生成
        /// </summary>
        public static Key CAPSLOCK
        {
            get
            {
                return new SpecialKey(20, "CapsLock");
            }
        }

        /// <summary>
        /// Esc　ESCの生成
        /// </summary>
        public static Key ESC
        {
            get
            {
                return new SpecialKey(27, "Esc");
            }
        }

        /// <summary>
        /// Space　SPACEの生成
        /// </summary>
        public static Key SPACE
        {
            get
            {
                return new SpecialKey(32, "space");
            }
        }

        /// <summary>
        /// PageUp　PgUpの生成
        /// </summary>
        public static Key PAGEUP
        {
            get
            {
                return new SpecialKey(33, "PgUp");
            }
        }

        /// <summary>
        /// PageDown　PgDnの生成
        /// </summary>
        public static Key PAGEDOWN
        {
            get
            {
                return new SpecialKey(34, "PgDn");
            }
        }

        /// <summary>
        /// End　ENDの生成
        /// </summary>
        public static Key END
        {
            get
            {
                return new SpecialKey(35, "End");
            }
        }

        /// <summary>
        /// Home　HOMEの生成
        /// </summary>
        public static Key HOME
        {
            get
            {
                return new SpecialKey(36, "Home");
            }
        }

        /// <summary>
        /// Left　←の生成
        /// </summary>
        public static Key KEYLEFT
        {
            get
            {
                return new SpecialKey(37, "Left");
            }
        }

        /// <summary>
        /// Up　↑の生成
        /// </summary>
        public static Key KEYUP
        {
            get
            {
                return new SpecialKey(38, "↑");
            }
        }

        /// <summary>
        /// Right　→の生成
        /// </summary>
        public static Key KEYRIGHT
        {
            get
            {
                return new SpecialKey(39, "→");
            }
        }

        /// <summary>
        /// Down　↓の生成
        /// </summary>
        public static Key KEYDOWN
        {
            get
            {
                return new SpecialKey(40, "↓");
            }
        }

        /// <summary>
        /// Insert　INSERTの生成
        /// </summary>
        public static Key INSERT
        {
            get
            {
                return new SpecialKey(45, "Insert");
            }
        }

        /// <summary>
        /// Delete　DELの生成
        /// </summary>
        public static Key DELETE
        {
            get
            {
                return new SpecialKey(46, "Del");
            }
        }

        /// <summary>
        /// WINDOWSの生成
        /// </summary>
        public static Key WINDOWS
        {
            get
            {
                return new SpecialKey(91, "Win");
            }
        }

        /// <summary>
        /// CONTEXTの生成
        /// </summary>
        public static Key CONTEXT
        {
            get
            {
                return new SpecialKey(93, "Apps");
            }
        }

        /// <summary>
        /// F1　F1の生成
        /// </summary>
        public static Key F1
        {
            get
            {
                return new SpecialKey(112, "F1");
            }
        }

        /// <summary>
        /// F2　F2の生成
        /// </summary>
        public static Key F2
        {
            get
            {
                return new SpecialKey(113, "F2");
            }
        }

        /// <summary>
        /// F3　F3の生成
        /// </summary>
        public static Key F3
        {
            get
            {
                return new SpecialKey(114, "F3");
            }
        }

        /// <summary>
        /// F4　F4の生成
        /// </summary>
        public static Key F4
        {
            get
            {
                return new SpecialKey(115, "F4");
            }
        }

        /// <summary>
        /// F5　F5の生成
        /// </summary>
        public static Key F5
        {
            get
            {
                return new SpecialKey(116, "F5");
            }
        }

        /// <summary>
        /// F6　F6の生成
        /// </summary>
        public static Key F6
        {
            get
            {
                return new SpecialKey(117, "F6");
            }
        }

        /// <summary>
        /// F7　F7の生成
        /// </summary>
        public static Key F7
        {
            get
            {
                return new SpecialKey(118, "F7");
            }
        }

        /// <summary>
        /// F8　F8の生成
        /// </summary>
        public static Key F8
        {
            get
            {
                return new SpecialKey(119, "F8");
            }
        }

        /// <summary>
        /// F9　F9の生成
        /// </summary>
        public static Key F9
        {
            get
            {
                return new SpecialKey(120, "F9");
            }
        }
        /// <summary>
        /// F10　F10の生成
        /// </summary>
        public static Key F10
        {
            get
            {
                return new SpecialKey(121, "F10");
            }
        }

        /// <summary>
        /// F11　F11の生成
        /// </summary>
        public static Key F11
        {
            get
            {
                return new SpecialKey(122, "F11");
            }
        }

        /// <summary>
        /// F12　F12の生成
        /// </summary>
        public static Key F12
        {
            get
            {
                return new SpecialKey(123, "F12");
            }
        }

        /// <summary>
        /// NumLock　NUMLOCKの生成
        /// </summary>
        public static Key NUMLOCK
        {
            get
            {
                return new SpecialKey(144, "NUMLOCK");
            }
        }

        /// <summary>
        /// ScrolLock　SCROLLOCKの生成
        /// </summary>
        public static Key SCROLLOCK
        {
            get
            {
                return new SpecialKey(145, "ScrollLock");
            }
        }

        /// <summary>
        /// PrtScr　PRTSCRの生成
        /// </summary>
        public static Key PRTSCR
        {
            get
            {
                return new SpecialKey(44, "PrtScr");
            }
        }

        /// <summary>
        /// 言語キーの生成
        /// </summary>
        public static Key LANG
        {
            get
            {
                // Code 0 is special-cased in SpecialKey.UpdateKey, which replaces this "言語"
                // content with WindowsAPI.GetModifierKey(), so the label here only shows until the
                // first update.
                return new SpecialKey(0, "言語");
            }
        }

        /// <summary>
        /// NumPad の PageUp(9) の生成
        /// </summary>
        public static Key NUM_PAGEUP
        {
            get
            {
                // Codes 33 to 46 also appear in the SpecialKey factories above; because SpecialKey
                // is sealed, SpecialKey.Equals returns false for any NumPadKey, so NUM_PAGEUP (33,
                // "9") never equals PAGEUP (33, "PgUp") when compared from the SpecialKey side.
                return new NumPadKey(33, "9");
            }
        }

        /// <summary>
        /// NumPad の PageDown(3) の生成
        /// </summary>
        public static Key NUM_PAGEDOWN
        {
            get
            {
                return new NumPadKey(34, "3");
            }
        }

        /// <summary>
        /// NumPad の End(1) の生成
        /// </summary>
        public static Key NUM_END
        {
            get
            {
                return new NumPadKey(35, "End");
            }
        }

        /// <summary>
        /// NumPad の Home(7) の生成
        /// </summary>
        public static Key NUM_HOME
        {
            get
            {
                return new NumPadKey(36, "Home");
            }
        }

        /// <summary>
        /// NumPad の ←(4) の生成
        /// </summary>
        public static Key NUM_KEYLEFT
        {
            get
            {
                return new NumPadKey(37, "Left");
            }
        }

        /// <summary>
        /// NumPad の ↑(8) の生成
        /// </summary>
        public static Key NUM_KEYUP
        {
            get
            {
                return new NumPadKey(38, "↑");
            }
        }

        /// <summary>
        /// NumPad の →(6) の生成
        /// </summary>
        public static Key NUM_KEYRIGHT
        {
            get
            {
                return new NumPadKey(39, "→");
            }
        }

        /// <summary>
        /// NumPad の ↓(2) の生成
        /// </summary>
        public static Key NUM_KEYDOWN
        {
            get
            {
                return new NumPadKey(40, "↓");
            }
        }

        /// <summary>
        /// NumPad の Insert(0) の生成
        /// </summary>
        public static Key NUM_INSERT
        {
            get
            {
                return new NumPadKey(45, "Insert");
            }
        }

        /// <summary>
        /// NumPad の Delete(.) の生成
        /// </summary>
        public static Key NUM_DELETE
        {
            get
            {
                return new NumPadKey(46, ".");
            }
        }

        /// <summary>
        /// NumPad の 5 の生成
        /// </summary>
        public static Key NUM_5
        {
            get
            {
                // This factory and the four below it pass only a code and no content argument.
                return new NumPadKey(101);
            }
        }

        /// <summary>
        /// NumPad の /(スラッシュ) の生成
        /// </summary>
        public static Key NUM_DIV
        {
            get
            {
                return new NumPadKey(111);
            }
        }

        /// <summary>
        /// NumPad の *(アスタリスク) の生成
        /// </summary>
        public static Key NUM_MULT
        {
            get
            {
                return new NumPadKey(106);
            }
        }

        /// <summary>
        /// NumPad の -(ハイフン) の生成
        /// </summary>
        public static Key NUM_MINUS
        {
            get
            {
                return new NumPadKey(109);
            }
        }

        /// <summary>
        /// NumPad の +(プラス) の生成
        /// </summary>
        public static Key NUM_PLUS
        {
            get
            {
                return new NumPadKey(107);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChnaged イベントの発行
        /// </summary>
        /// <param name="propertyName"></param>
        internal void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check prevents a
            // NullReferenceException when setters run before anything subscribes, for example
            // inside constructors or during deserialization.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Key の場所とサイズをコピーする
        /// </summary>
        /// <param name="key"></param>
        protected void Copy(Key key)
        {
            // Copy goes through the target's setters, so each assignment raises the target's
            // PropertyChanged. Content, IsSelected and subclass fields are not copied, which is
            // why the Clone implementations pass content to the constructor and set their own
            // fields afterwards.
            key.Height = this.height;
            key.IsLocked = this.isLocked;
            key.Left = this.left;
            key.Top = this.top;
            key.Width = this.width;
            key.Image = this.imagePath;
        }

        /// <summary>
        /// Types the character repeat times, then releases the held modifiers when asked, as
        /// RegularKey does with its text.
        /// </summary>
        protected static void SendCharacter(char character, int repeat, bool canUnlockSpecialKey)
        {
            // A repeat of zero or less types nothing but still performs the unlock step when
            // canUnlockSpecialKey is true.
            for (int i = 0; i < repeat; i++)
            {
                WindowsAPI.START(character.ToString());
            }
            if (canUnlockSpecialKey)
            {
                WindowsAPI.UnLockSpecialKey();
            }
        }

        /// <summary>
        /// 表示を更新する
        /// </summary>
        /// <param name="keyboard"></param>
        public virtual void UpdateKey(KeyboardState keyboard)
        {
        }

        /// <summary>
        /// Each subclass implements this by calling its own constructor and then Copy, so base
        /// layout and subclass state both reach the clone.
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// This is the overload that == calls; RegularKey and SpecialKey both match only the same
        /// subclass with an equal virtual key code.
        /// </summary>
        public abstract bool Equals(Key obj);

        /// <summary>
        /// ReferenceEquals first makes two nulls, or the same instance, equal. The casts to object
        /// let the null checks skip this operator and avoid endless recursion. Otherwise the left
        /// operand's Equals(Key) decides, so Key.ENTER == Key.ENTER is true even though each read
        /// builds a new SpecialKey.
        /// </summary>
        public static bool operator ==(Key key1, Key key2)
        {
            if (ReferenceEquals(key1, key2)) return true;
            if ((object)key1 == null) return false;
            if ((object)key2 == null) return false;
            return key1.Equals(key2);
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators can never disagree.
        /// </summary>
        public static bool operator !=(Key key1, Key key2)
        {
            return !(key1 == key2);
        }

        /// <summary>
        /// Returns the Win32 virtual-key code that KeyInterop maps to a WPF Key value, as an int
        /// suitable for the RegularKey or SpecialKey constructors.
        /// </summary>
        public static int GetVirtualKeyKode(System.Windows.Input.Key value)
        {
            return System.Windows.Input.KeyInterop.VirtualKeyFromKey(value);
        }
    }
}
