using System.Windows.Controls;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for KeyToolsView.xaml
    /// </summary>
    public partial class KeyToolsView : UserControl
    {
        /// <summary>
        /// Empty tool panel with no code-behind logic.
        /// </summary>
        public KeyToolsView()
        {
            InitializeComponent();
        }
    }
}
