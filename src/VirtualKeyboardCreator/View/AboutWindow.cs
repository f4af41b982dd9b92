using System.Windows;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Shows fixed program name and version text; no code-behind logic.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
