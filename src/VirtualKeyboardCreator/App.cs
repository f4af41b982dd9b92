using System.Windows;

namespace VirtualKeyboardCreator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Startup window is set by StartupUri in App.xaml.
        /// </summary>
        public App()
        {
        }
    }
}
