/*
 * Modal picker that offers a fixed list of key objects in a combo box and hands the chosen one
 * back to whoever opened it. The constructor fills cb_Key, and the OK button sets DialogResult to
 * true. The caller reads GetKey only after ShowDialog has returned true.
 */
using System.Windows;
using System.Windows.Controls;
using VirtualKeyboard;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for AddNewKeyWindow.xaml
    /// </summary>
    public partial class AddNewKeyWindow : Window
    {
        public AddNewKeyWindow()
        {
            InitializeComponent();

            // The first three entries are new objects each time the window opens, so a key picked
            // from them is never the same instance as one added earlier.
            this.cb_Key.ItemsSource = new System.Collections.Generic.List<Key>()
            {
                new RegularKey(65),
                new LayoutRingKey(),
                new ClearKey("A"),
                Key.F1,
                Key.F2,
                Key.F3,
                Key.F4,
                Key.F5,
                Key.F6,
                Key.F7,
                Key.F8,
                Key.F9,
                Key.F10,
                Key.F11,
                Key.F12,
                Key.ALT,
                Key.ALT_GR,
                Key.BACKSPACE,
                Key.CAPSLOCK,
                Key.CONTEXT,
                Key.CTRL,
                Key.DELETE,
                Key.END,
                Key.ENTER,
                Key.ESC,
                Key.HOME,
                Key.INSERT,
                Key.KEYDOWN,
                Key.KEYLEFT,
                Key.KEYRIGHT,
                Key.KEYUP,
                Key.LANG,
                Key.PAGEDOWN,
                Key.PAGEUP,
                Key.PAUSEBREAK,
                Key.PRTSCR,
                Key.SCROLLOCK,
                Key.SHIFT,
                Key.SPACE,
                Key.TAB,
                Key.WINDOWS,
                Key.NUMLOCK
            };
        }

        /// <summary>
        /// The as-cast yields null when nothing is selected, so callers must check the result.
        /// </summary>
        public Key GetKey()
        {
            return this.cb_Key.SelectedValue as Key;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
