/*
 * Builds on-screen keyboard layouts from embedded XML resources and binds their keys to
 * virtual-key codes for the active Windows keyboard layout. A static constructor reads an embedded
 * table once. The table maps layout IDs to byte arrays and is shared by all instances. Load
 * combines a base layout with a function-key layout and applies that table by key position.
 * ChangeLanguage later reapplies codes to an existing layout and asks the user before switching
 * between the two arrangements it detects. Setters of the bound properties raise PropertyChanged
 * so views showing the layout can refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using System;

namespace VirtualKeyboard
{
    public class KeyboardLayout : INotifyPropertyChanged
    {
        private ObservableCollection<Key> keys;
        private double width, height;
        private long m_KeyboardLayoutId;
        private string image, label;
        /// <summary>
        /// Shared by all instances and filled once by the static constructor; it is keyed by the
        /// full layout handle value, so lookups in Load and ChangeLanguage use the unshifted ID.
        /// </summary>
        private static Dictionary<long, byte[]> m_KeyboardLayouts = new Dictionary<long, byte[]>();
        /// <summary>
        /// Arrangement last applied by ChangeLanguage on this instance; because it starts at true,
        /// the first prompt only appears when the other arrangement is detected.
        /// </summary>
        private bool m_QWERTYLayout = true;

        //Keyboard language specific values
        private static byte[] EnglishKeyboardVirtualKeys = new byte[] { 0xc0, 0x31, 0x32, 0x33, 0x34, 0x35,
                    0x36, 0x37, 0x38, 0x39, 0x30, 0xbd, 0xbb, 0x51, 0x57, 0x45, 0x52, 0x54, 0x59, 0x55,
                    0x49, 0x4f, 0x50, 0xdb, 0xdd, 0xdc, 0x41, 0x53, 0x44, 0x46, 0x47, 0x48, 0x4a, 0x4b, 0x4c,
                    0xba, 0xde, 0xe2, 0x5A, 0x58, 0x43, 0x56, 0x42, 0x4E, 0x4D, 0xBC, 0xBE, 0xBF };

        /// <summary>
        /// Creates an empty layout with the default natural size.
        /// </summary>
        public KeyboardLayout()
        {
            keys = new ObservableCollection<Key>();
            width = 770; 
            height = 310; 
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static KeyboardLayout()
        {
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("VirtualKeyboard.kbd.dat"))
            {
                using (StreamReader sr = new StreamReader(s))
                {
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (!string.IsNullOrEmpty(line))
                        {
                            string[] parts = line.Split(':');
                            // Lines that do not split into exactly two parts on the colon are
                            // ignored.
                            if (parts.Length == 2)
                            {
                                List<byte> bytes = new List<byte>();
                                foreach (string part in parts[1].Split(' '))
                                {
                                    if (!string.IsNullOrEmpty(part))
                                    {
                                        if (part != "0x00")
                                        {
                                            bytes.Add(byte.Parse(part, NumberFormatInfo.InvariantInfo));
                                        }
                                    }
                                }
                                // Dictionary.Add throws on a repeated ID, which makes the static
                                // constructor fail and with it every use of the type.
                                m_KeyboardLayouts.Add(Int64.Parse(parts[0], NumberFormatInfo.InvariantInfo), bytes.ToArray());
                            }
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// Gets or sets the background image of this layout.
        /// </summary>
        public string Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// Gets or sets a string describing this layout.
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// Gets or sets the collection of keys in this layout.
        /// </summary>
        public ObservableCollection<Key> Keys
        {
            get { return keys; }
            set 
            {
                keys = value;
                // Only replacing the whole collection raises this notification; additions and
                // removals inside it are reported by the ObservableCollection itself.
                OnPropertyChanged("Keys");   
            }
        }

        /// <summary>
        /// Gets or sets the natural width of this layout.
        /// </summary>
        public double Width
        {
            get { return width; }
            set 
            { 
                width = value; 
                OnPropertyChanged("Width");   
            }
        }

        /// <summary>
        /// Gets or sets the natural height of this layout.
        /// </summary>
        public double Height
        {
            get { return height; }
            set 
            { 
                height = value; 
                OnPropertyChanged("Height");   
            }
        }

        public long KeyboardLayoutId
        {
            get { return m_KeyboardLayoutId; }
            set 
            { 
                m_KeyboardLayoutId = value; 
                OnPropertyChanged("KeyboardLayoutId");   
            }
        }

        /// <summary>
        /// Creates a deep copy of this layout.
        /// </summary>
        /// <returns>A clone.</returns>
        public KeyboardLayout Clone()
        {
            KeyboardLayout clone = new KeyboardLayout();
            clone.KeyboardLayoutId = KeyboardLayoutId;
            // Each key is copied through its own Clone, so the copy shares no Key instances with
            // this layout.
            clone.Keys = new ObservableCollection<Key>(Keys.Select(key => (Key)key.Clone()));
            clone.Width = Width;
            clone.Height = Height;
            clone.Label = Label;
            clone.Image = Image;
            return clone;
        }

        /// <summary>
        /// Returns the appropriate layout for the current keyboard layout.
        /// </summary>
        /// <returns>Layout with custom VK mappings.</returns>
        public static KeyboardLayout DefaultLayout()
        {
            return Load("VirtualKeyboard.kblayout_default.xml");
        }

        /// <summary>
        /// Returns the appropriate layout for the current keyboard layout.
        /// </summary>
        /// <returns>Layout with custom VK mappings.</returns>
        public static KeyboardLayout ExtendedLayout()
        {
            return Load("VirtualKeyboard.kblayout_extended.xml");
        }

        /// <summary>
        /// Handler for DefaultLayout and ExtendedLayout to load the appropriate resource.
        /// </summary>
        private static KeyboardLayout Load(string fileName)
        {
            // Create basic layout
            long keyboardLayoutId = (WindowsAPI.GetKeyboardLayout()).ToInt64();
            using Stream baseStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);
            using Stream extStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VirtualKeyboard.kblayout_function_keys.xml");
            // Both streams stay open until the method returns; the base resource name comes from
            // DefaultLayout or ExtendedLayout, while the function-key resource is the same for
            // both.
            KeyboardLayout layout = Serializer.Load(baseStream);

            // Create function key layout
            KeyboardLayout functionLayout = Serializer.Load(extStream);

            // Add keyboard layout ID
            layout.KeyboardLayoutId = keyboardLayoutId;

            // Set keyboard virtual key
            if (m_KeyboardLayouts.ContainsKey(keyboardLayoutId))
            {
                // Table bytes are applied by position: function key i gets byte i, and keys beyond
                // the table length keep the virtual key from the XML. Each function key is
                // expected to be a RegularKey, since the as-cast otherwise gives null.
                byte[] keys = m_KeyboardLayouts[keyboardLayoutId];
                for (int i = 0; i < functionLayout.Keys.Count; i++)
                {
                    if (keys.Length > i)
                    {
                        (functionLayout.Keys[i] as RegularKey).VirtualKey = keys[i];
                    }
                }
            }

            // Concatenate layouts before returning
            layout.Keys = new ObservableCollection<Key>(layout.Keys.Concat(functionLayout.Keys));
            return layout;
        }

        public static string GetCurrentLanguageTag()
        {
            // Only the upper 16 bits of the layout handle are compared; a handle of 0x12345678
            // gives 0x1234, which matches a registry value named 1234 because value names are
            // parsed as hexadecimal.
            long keyboardLayoutId = (WindowsAPI.GetKeyboardLayout()).ToInt64() >> 16;

            using RegistryKey layoutKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Keyboard Layouts");
            foreach (string layoutId in layoutKey.GetValueNames())
            {
                if (Int64.Parse(layoutId, System.Globalization.NumberStyles.HexNumber) == keyboardLayoutId)
                {
                    // The first matching value name wins, and its data is returned in upper case.
                    return layoutKey.GetValue(layoutId).ToString().ToUpper();
                }
            }

            // With no match the shifted ID is returned as a decimal string, so 0x1234 yields 4660.
            return keyboardLayoutId.ToString();
        }

        /// <summary>
        /// Sets the locale-specific layout attributes to the RegularKey.
        /// </summary>
        private static Key UpdateLayoutAttributes(Key key, double x, double y, double width, double height)
        {
            // Moves and sizes the key in place and returns the same instance it received.
            key.Left = x;
            key.Top = y;
            key.Width = width;
            key.Height = height;
            return key;
        }

        /// <summary>
        /// Sets the locale-specific layout attributes to the RegularKey.
        /// </summary>
        private static Key UpdateLayoutAttributes(Key key, double x, double y, double width)
        {
            // Same as the four-argument form but leaves Height unchanged.
            key.Left = x;
            key.Top = y;
            key.Width = width;
            return key;
        }

        /// <summary>
        /// Sets the locale-specific layout attributes to the RegularKey.
        /// </summary>
        private static Key UpdateLayoutAttributes(Key key, double x, double y)
        {
            // Only repositions the key; its width and height stay as they are.
            key.Left = x;
            key.Top = y;
            return key;
        }

        internal void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Refreshes the current layout
        /// </summary>
        public void ChangeLanguage()
        {
            long keyboardLayoutId = (WindowsAPI.GetKeyboardLayout()).ToInt64();

            // The ID is stored before any prompt, so it is updated even when the user later
            // declines.
            KeyboardLayoutId = keyboardLayoutId;

            // Get regular keys
            RegularKey[] regularKeys = Keys.Where(key => key is RegularKey).Cast<RegularKey>().ToArray();

            // Find layout in database
            byte[] vks = m_KeyboardLayouts.ContainsKey(keyboardLayoutId) ? m_KeyboardLayouts[keyboardLayoutId] : EnglishKeyboardVirtualKeys;
            // regularKeys keeps the order of Keys, and vks is applied to it by position. The
            // fallback array is used when the table has no entry for the current ID. Entries 13 to
            // 18 of vks are compared against two fixed byte sequences, so vks needs at least 19
            // entries. If neither sequence matches, the flag stays true.
            bool QWERTYLayout = true;

            // Detect French Azerty Layout     
            if (vks[13] == 0x51 && vks[14] == 0x57 && vks[15] == 0x45 && vks[16] == 0x52 && vks[17] == 0x54 && vks[18] == 0x59) //NOT Azerty
                QWERTYLayout = true;
            else if (vks[13] == 0x41 && vks[14] == 0x5a && vks[15] == 0x45 && vks[16] == 0x52 && vks[17] == 0x54 && vks[18] == 0x59) //Azerty
                QWERTYLayout = false;

            // The user is asked only when the detected arrangement differs from the one last
            // applied; declining leaves m_QWERTYLayout unchanged, so the question comes back on
            // the next call.
            if (QWERTYLayout != m_QWERTYLayout)
            {
                if (MessageBox.Show("Your keyboard layout is currently set to " + (QWERTYLayout ? "QWERTY" : "AZERTY") + " do you wish to change the key setting in the interface ?", "VirtualKeyboard", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (QWERTYLayout)
                    {
                        List<byte> bytes = new List<byte>(vks);
                        // Moves the entry at index 25 to index 36, and entries 26 to 36 shift down
                        // by one. List.Remove deletes the first byte equal to it, which is index
                        // 25 unless the same value appears earlier.
                        byte tmp = bytes[0x19];
                        bool b = bytes.Remove(tmp);
                        bytes.Insert(0x24, tmp);
                        vks = bytes.ToArray();
                    }

                    // Set virtual keys
                    for (int i = 0; i < regularKeys.Length; i++)
                    {
                        // Keys past the end of vks keep their current virtual key.
                        if (vks.Length > i)
                        {
                            regularKeys[i].VirtualKey = 0x00;
                            regularKeys[i].VirtualKey = vks[i];
                        }
                    }
                    // The new arrangement is recorded only after the codes have been written.
                    m_QWERTYLayout = QWERTYLayout;
                }
                else //No
                {
                    forEachVk(regularKeys, vks);
                }
            }
            else
            {
                forEachVk(regularKeys, vks);
            }
        }

        /// <summary>
        /// For each index below virtualKeys.Length, reads the key's VirtualKey and assigns that
        /// same value back; the bytes in virtualKeys are not copied onto the keys.
        /// </summary>
        private static void forEachVk(RegularKey[] keys, byte[] virtualKeys)
        {
            Action<int> setVirtKeys = i => {
                if (virtualKeys.Length > i)
                {
                    int vk = keys[i].VirtualKey;
                    keys[i].VirtualKey = vk;
                }
            };
            for (int i = 0; i < keys.Length; i++)
            {
                setVirtKeys(i);
            }
        }
    }
}
