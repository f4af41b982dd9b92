/*
 * Top-level view model that builds a key tools view model and a layout view model. It exposes both
 * as properties that raise change notifications, so bindings refresh when either one is replaced.
 */
namespace VirtualKeyboardCreator.Model
{
    public class MainViewModel : ModelBase
    {
        private KeyToolsViewModel _keyTools;
        private LayoutViewModel _layout;

        public MainViewModel()
        {
            KeyTools = new KeyToolsViewModel();
            Layout = new LayoutViewModel();
        }

        public LayoutViewModel Layout
        {
            get { return _layout; }
            // Raises PropertyChanged on every set, even when the same object is assigned again.
            set
            {
                _layout = value;
                base.OnPropertyChanged(nameof(Layout));
            }
        }

        public KeyToolsViewModel KeyTools
        {
            get { return _keyTools; }
            set
            {
                _keyTools = value;
                base.OnPropertyChanged(nameof(KeyTools));
            }
        }
    }
}
