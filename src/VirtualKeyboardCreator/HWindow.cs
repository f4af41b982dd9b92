/*
 * Records key presses in a topmost window. Each key-down becomes a Windows virtual-key code, and
 * WindowsAPI.TranslateMessage supplies its character. Both go into two running logs that are
 * redrawn into the text box. Save raises SaveEventHandler with only the code log, which MainWindow
 * writes to a file; Clear restarts both logs.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using VirtualKeyboard;
using VirtualKeyboard.User32;

namespace VirtualKeyboardCreator
{
    /// <summary>
    /// Interaction logic for HWindow.xaml
    /// </summary>
    public partial class HWindow
    {
        StringBuilder m_sb = new StringBuilder();
        StringBuilder m_sbRight = new StringBuilder();

        public HWindow()
        {
            InitializeComponent();
            this.Topmost = true;
            this.Width = 900;

            this.textBox.Text = "RightShift\tShift\tKeyName";
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            int virtualKey = KeyInterop.VirtualKeyFromKey(e.Key);
            // The cast keeps the low eight bits, which is where virtual-key codes lie.
            TranslateMessageReturn tmr = WindowsAPI.TranslateMessage((byte)virtualKey);
            
            var sbRight = m_sbRight.Append(tmr.RightChar);
            var sbRightNewLine = m_sbRight.Append("\r\n");

            // Pressing A appends "65" and a line break, giving one code per line.
            var sb = m_sb.Append(((int)virtualKey).ToString());
            var sbNewLine = m_sb.Append("\r\n");

            // The display is rebuilt on every press: the header, the latest character, the whole
            // character log, three blank lines, then the code log.
            var sb2 = new StringBuilder();
            var os8 = sb2.AppendLine("RightShift\tShift\tKeyName");
            var os9 = sb2.AppendLine(tmr.RightChar);
            var os10 = sb2.AppendLine(m_sbRight.ToString());
            var osB = sb2.AppendLine();
            var osC = sb2.AppendLine();
            sb2.AppendLine();

            sb2.AppendLine("Keycode");
            var os6 = sb2.AppendLine(m_sb.ToString());
            this.textBox.Text = sb2.ToString();
        }

        private void save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.SaveEventHandler != null)
            {
                this.SaveEventHandler(this, new SaveEventArgs(m_sb.ToString()));
            }
        }
        private void clear_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.m_sb = new StringBuilder();
            this.m_sbRight = new StringBuilder();
            // Clear leaves the box empty, without the header set in the constructor.
            this.textBox.Text = m_sb.ToString();
        }

        public event EventHandler<SaveEventArgs> SaveEventHandler;
    }
}
