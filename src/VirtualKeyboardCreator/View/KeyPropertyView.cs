using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for KeyPropertyView.xaml
    /// </summary>
    public partial class KeyPropertyView : UserControl
    {
        public KeyPropertyView()
        {
            InitializeComponent();
            this.Loaded += KeyPropertyView_Loaded;
        }

        /// <summary>
        /// Takes focus on load so key presses reach this view right away.
        /// </summary>
        private void KeyPropertyView_Loaded(object sender, RoutedEventArgs e)
        {
            bool b = this.Focus(); // Auto Fokus in Special Layout Property Mode
        }

        /// <summary>
        /// The button's Tag must carry the key's extended key list; the dialog edits that list in
        /// place.
        /// </summary>
        private void bt_ExtendedKeys_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var list = button.Tag as List<VirtualKeyboard.Key>;
            var wnd = new ExtendedKeyListWindow(list);
            wnd.Owner = Window.GetWindow(this);
            wnd.ShowDialog();
        }

        /// <summary>
        /// Only the RegularKey template wires this handler, so DataContext is expected to be a
        /// RegularKey here.
        /// </summary>
        private void tb_Character_KeyDown(object sender, KeyEventArgs e)
        {
            (this.DataContext as VirtualKeyboard.RegularKey).VirtualKey = KeyInterop.VirtualKeyFromKey(e.Key);
        }

        /// <summary>
        /// Runs on PreviewKeyDown, before the text changes, so the typed character replaces the old
        /// one instead of being blocked by MaxLength.
        /// </summary>
        private void tb_Unicode_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox t)
            {
                t.Text = ""; // nettes Überschreiben im TextBox, unabhängig vom Cursor
            }
        }

        /// <summary>
        /// The binding is one-way, so the character is copied to the model by hand after the key is
        /// released; an empty box leaves it unchanged.
        /// </summary>
        private void tb_Unicode_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox t)
            {
                // the Character propert of the UnicodeKey will be changed by the new Text
                if (t.Text.Length > 0)
                {
                    ((VirtualKeyboard.UnicodeKey)this.DataContext).Character = t.Text[0];
                }
            }
        }

        private void tb_Kana_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox t)
            {
                t.Text = ""; // nettes Überschreiben im TextBox, unabhängig vom Cursor
            }
        }

        /// <summary>
        /// One handler serves both kana boxes and picks the target property by the TextBox name.
        /// </summary>
        private void tb_Kana_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox t)
            {
                // the properties of the KanaKey will be changed by the new Text
                if (t.Text.Length > 0)
                {
                    var kana = (VirtualKeyboard.KanaKey)this.DataContext;
                    if (t.Name == "tb_SmallLetter")
                        kana.SmallLetter = t.Text[0];

                    if (t.Name == "tb_Kana")
                        kana.Character = t.Text[0];
                }
            }
        }
    }
}
