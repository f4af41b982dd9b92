/*
 * Modal editor for a key list owned by the caller. The list passed in is changed in place, so
 * edits reach the caller directly and cannot be cancelled. Add appends the result of
 * AddNewKeyWindow, Del removes the selection, and each change re-binds the list box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VirtualKeyboard;
using Key = VirtualKeyboard.Key;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for ExtendedKeyListWindow.xaml
    /// </summary>
    public partial class ExtendedKeyListWindow : Window
    {
        private System.Collections.Generic.List<Key> _list;

        public ExtendedKeyListWindow(System.Collections.Generic.List<Key> list)
        {
            InitializeComponent();
            this._list = list;
            this.list.ItemsSource = this._list;
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            AddNewKeyWindow wnd = new AddNewKeyWindow();
            wnd.Owner = this;
            if (wnd.ShowDialog().Value)
            {
                var key = wnd.GetKey();
                if (key != null)
                {
                    this._list.Add(key);
                    // List<T> sends no change notifications, so clearing and resetting ItemsSource
                    // forces the list box to redraw.
                    this.list.ItemsSource = null;
                    this.list.ItemsSource = this._list;
                }
            }
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn_Del_Click(object sender, RoutedEventArgs e)
        {
            if (this.list.SelectedValue != null)
            {
                // Removes only the first equal entry, and returns false when none matches.
                bool b = this._list.Remove(this.list.SelectedValue as Key);
                this.list.ItemsSource = null;
                this.list.ItemsSource = this._list;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            var c = tb.Tag as RegularKey;
            // Tag carries the edited RegularKey, which gets the virtual-key code of the pressed
            // key.
            c.VirtualKey = KeyInterop.VirtualKeyFromKey(e.Key);
        }
    }
}
