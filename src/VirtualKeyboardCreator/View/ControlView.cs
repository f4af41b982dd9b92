/*
 * Four arrow buttons nudge the current layout by one step through the LayoutViewModel found in
 * DataContext. Up and left pass -1, and down and right pass +1, to VerticalOffset or
 * HorizontalOffset.
 */
using System.Windows;
using System.Windows.Controls;
using VirtualKeyboardCreator.Model;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for ControlView.xaml
    /// </summary>
    public partial class ControlView : UserControl
    {
        public ControlView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null whenever DataContext is unset or holds another type; every handler checks for that
        /// and then does nothing.
        /// </summary>
        private LayoutViewModel model
        {
            get
            {
                return this.DataContext as LayoutViewModel;
            }
        }

        private void btn_Top_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null)
                this.model.VerticalOffset(-1);
        }

        private void btn_Left_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null)
                this.model.HorizontalOffset(-1);
        }

        private void btn_Down_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null)
                this.model.VerticalOffset(1);
        }

        private void btn_Right_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null)
                this.model.HorizontalOffset(1);
        }
    }
}
