/*
 * Opens a window that switches the input language to the given id, merges the shared styles, and
 * then rebuilds the virtual keyboard layout.
 */
using System;
using System.Windows;
using VirtualKeyboard;
using VirtualKeyboardCreator.Model;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for TestWindow.xaml
    /// </summary>
    public partial class TestWindow
    {
        public TestWindow(long id)
        {
            InitializeComponent();

            WindowsAPI.ChangeLanguage(id);

            var dictionary = new ResourceDictionary();

            dictionary.Source =
                new Uri("/VirtualKeyboardCreator;component/Resources/Styles.xaml", UriKind.Relative);

            Resources.MergedDictionaries.Add(dictionary);

            VirtualKeyboard.ForceUpdateLayout();

            // Focusing the text box sends typed keys into it.
            TextBox.Focus();
        }
    }
}
