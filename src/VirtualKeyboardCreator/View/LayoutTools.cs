/*
 * Toolbar for the layout editor with a zoom slider whose value is a percentage, two buttons that
 * step that slider, and Copy, Paste and Delete buttons that pass straight to the LayoutViewModel
 * in DataContext. The zoom buttons only move the slider, so every zoom change goes through
 * slider_ValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VirtualKeyboardCreator.Model;

namespace VirtualKeyboardCreator.View
{
    /// <summary>
    /// Interaction logic for LayoutTools.xaml
    /// </summary>
    public partial class LayoutTools : UserControl
    {
        public LayoutTools()
        {
            InitializeComponent();
        }

        private LayoutViewModel model
        {
            get
            {
                return this.DataContext as LayoutViewModel;
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is in percent, so 150 gives Scale 1.5 and the label text "150 %",
            // while 50 is padded to " 50 %" by the width-3 format.
            double val = e.NewValue / 100d;
            if (this.l_ZoomPercent != null)
                this.l_ZoomPercent.Text = string.Format("{0,3} %", Convert.ToInt32(val * 100));
            if (this.model != null)
                this.model.Scale = val;
        }

        private void btn_Copy_Click(object sender, RoutedEventArgs e)
        {
            this.model.Copy();
        }

        private void btn_Paste_Click(object sender, RoutedEventArgs e)
        {
            this.model.Paste();
        }

        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            this.model.Delete();
        }

        private void btn_Zoomout_Click(object sender, RoutedEventArgs e)
        {
            this.slider.Value = Math.Max(this.slider.Minimum, this.slider.Value - 1);
        }

        private void btn_Zoomin_Click(object sender, RoutedEventArgs e)
        {
            this.slider.Value = Math.Min(this.slider.Maximum, this.slider.Value + 1);
        }
    }
}
