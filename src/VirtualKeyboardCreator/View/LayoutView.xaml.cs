/*
 * Handles mouse and keyboard editing of a keyboard layout drawn on a canvas, and passes the actual
 * layout changes to a LayoutViewModel read from DataContext. A press records the point. If it
 * lands on a key that is already selected, the drag moves the selection; otherwise the selection
 * is cleared and a rubber-band rectangle is drawn. On release, either the keys inside the
 * rectangle or the key under the pointer become selected. A press on an Ellipse sets resizing,
 * which suspends both paths until release. The fields origin, location, selectionOffset, selecting
 * and movingSelection carry drag state between the three mouse handlers, so the handlers rely on a
 * press coming before any moves and the release.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VirtualKeyboard;
using VirtualKeyboardCreator.Model;
using Key = VirtualKeyboard.Key;
using Panel = System.Windows.Controls.Panel;

namespace VirtualKeyboardCreator.View
{
    /// <summary>Interaction logic for LayoutView.xaml</summary>
    
    public partial class LayoutView {
        public bool movingSelection;
        public int counter;
        public bool selectionMoved;
        public bool resizing;
        private KeyboardLayout _layout = new KeyboardLayout();

        public LayoutView() {
            InitializeComponent();

            // Handlers are attached on Loaded, when DataContext is read. If DataContext is not a
            // LayoutViewModel at that moment, no handlers are attached. Each handler that touches
            // Selection hides the rubber band by zeroing its size.
            Loaded += delegate {
                if (model != null) {
                    model.CheckSnappingGuidelines += delegate (object sender, CheckSnappingGuidelinesArgs e) {
                        SnappingGuidelines.Check(e.Rect);
                        selecting = false;
                        Selection.Width = 0;
                        Selection.Height = 0;
                    };

                    // Scale is reapplied on every property change, whatever property the event
                    // names.
                    model.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e) {
                        ScaleTransform.ScaleX = model.Scale;
                        ScaleTransform.ScaleY = model.Scale;
                    };

                    model.DeleteKey += delegate {
                        model.CheckSelection();
                        SnappingGuidelines.Check(Rect.Empty);
                        Selection.Width = 0;
                        Selection.Height = 0;
                    };
                }
            };
        }

        /// <summary>
        /// The cast is evaluated again on every access and gives null when DataContext is not a
        /// LayoutViewModel.
        /// </summary>
        private LayoutViewModel model => DataContext as LayoutViewModel;

        public void RemoveSelectedKeys() {
            foreach (var key in model.KeyboardLayout.Keys) {
                key.IsSelected = false;
            }
        }

        /// <summary>
        /// Returns the first key, in layout order, whose bounds contain the point, whether or not
        /// it is selected, or null if none does.
        /// </summary>
        Key GetKeySelection(Point point) {
            foreach (var key in model.KeyboardLayout.Keys) {
                var tmpBounds = new Rect(key.Left, key.Top, key.Width, key.Height);

                if (tmpBounds.Contains(point)) {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Works like GetKeySelection but only looks at selected keys. The mouse-down handler uses
        /// it to choose between moving the selection and starting a rubber band.
        /// </summary>
        Key GetSelection(Point point) {
            foreach (var key in model.KeyboardLayout.Keys) {
                var tmpBounds = new Rect(key.Left, key.Top, key.Width, key.Height);

                if (key.IsSelected) {
                    if (tmpBounds.Contains(point)) {
                        return key;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// location stays at the press point as the rubber band's anchor. origin follows the
        /// pointer, so each move adds only its own delta. selectionOffset is the last point used to
        /// move keys.
        /// </summary>
        Point origin;
        Point location;
        Point selectionOffset;
        /// <summary>
        /// This is the presenter that GetTarget last raised in z-order. Its z-index is reset to 0
        /// when another presenter is raised.
        /// </summary>
        ContentPresenter selectedItem;
        bool selecting;


        protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
            base.OnPreviewMouseDown(e);
            // Takes the keyboard focus, so the arrow keys and Delete reach OnPreviewKeyDown.
            Focus();

            // A press on an Ellipse starts a resize and leaves the drag state untouched, so moves
            // are ignored until the mouse is released.
            resizing = e.OriginalSource is Ellipse;

            if (resizing) {
                return;
            }

            origin = location = selectionOffset = e.GetPosition(Main);

            Canvas.SetLeft(Selection, origin.X);
            Canvas.SetTop(Selection, origin.Y);

            Selection.Width = 0;
            Selection.Height = 0;

            selecting = true;

            // Pressing on a selected key makes the drag move the whole selection. Pressing
            // anywhere else clears the selection and starts a rubber band.
            if (GetSelection(origin) != null) {
                movingSelection = true;
                return;
            }

            RemoveSelectedKeys();

            movingSelection = false;
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
            base.OnPreviewMouseUp(e);

            selecting = false;

            // After a resize, only the guidelines and the rectangle are cleared; the selection
            // stays as it was.
            if (resizing) {
                SnappingGuidelines.Check(Rect.Empty);
                Selection.Width = 0;
                Selection.Height = 0;

                return;
            }

            // A rectangle with zero width or height is handled as a plain click.
            if (Selection.Width > 0 && Selection.Height > 0) {
                //multi select

                var x = Canvas.GetLeft(Selection);
                var y = Canvas.GetTop(Selection);
                // Here width and height hold the right and bottom edges. A key is selected only
                // when its top-left corner lies inside the rectangle, and every other key is
                // deselected. With a rectangle at (10,10) measuring 50 by 20, a key at Left 40,
                // Top 25 is selected however far it extends.
                var width = x + Selection.Width;
                var height = y + Selection.Height;

                if (model.KeyboardLayout != null) {
                    foreach (var key in model.KeyboardLayout.Keys) {
                        key.IsSelected = key.Left >= x && key.Top >= y && key.Left <= width && key.Top <= height;
                    }
                }

                model.CurrentKey = null;

                SnappingGuidelines.Collect(model.GetSnappingGuidelines());
            }
            else {
                //no multi select

                model.CurrentKey = null;

                // GetTarget walks up from the clicked element and also marks the key it finds as
                // selected. A click that is not on a key yields null, so CurrentKey stays null.
                var key = GetTarget(e.OriginalSource as DependencyObject);

                if (model.KeyboardLayout != null) {
                    double x = Canvas.GetLeft(Selection);
                    double y = Canvas.GetTop(Selection);
                    double width = Selection.Width;
                    double height = Selection.Height;

                    foreach (var tempKey in model.KeyboardLayout.Keys) {
                        movingSelection = true;
                    }
                }

                model.CurrentKey = key;

                if (model.CurrentKey != null) {
                    model.CurrentKey.IsSelected = true;
                }

                SnappingGuidelines.Collect(model.GetSnappingGuidelines());
            }

            // Both paths end here: the view model rechecks the selection, the guidelines are
            // cleared and the rectangle is hidden.
            model.CheckSelection();

            SnappingGuidelines.Check(Rect.Empty);
            Selection.Width = 0;
            Selection.Height = 0;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e) {
            base.OnPreviewMouseMove(e);

            if (resizing) {
                return;
            }

            if (selecting) {
                var newPosition = e.GetPosition(Main);
                var offsetX = newPosition.X - origin.X;
                var offsetY = newPosition.Y - origin.Y;

                if (movingSelection) {
                    // dx and dy are measured from the previous move. Pressing at (50,50) and
                    // moving to (53,48) calls Offset(3,-2), and the next move is measured from
                    // (53,48).
                    var dx = newPosition.X - selectionOffset.X;
                    var dy = newPosition.Y - selectionOffset.Y;

                    selectionOffset = newPosition;

                    model.Offset(dx, dy);

                    selecting = true;
                }

                if (!movingSelection) {
                    var value = 0d;
                    selectionMoved = false;

                    // Left of the anchor, the left edge follows the pointer and offsetX is turned
                    // into the width change. Moving from 100 to 90 puts the left edge at 90 and
                    // grows the width by 10; moving back to 95 shrinks it by 5. Right of the
                    // anchor, the width simply takes the raw delta.
                    if (newPosition.X < location.X) {
                        value = Canvas.GetLeft(Selection);
                        Canvas.SetLeft(Selection, value + offsetX);
                        offsetX = value - Canvas.GetLeft(Selection);
                    }

                    if (newPosition.Y < location.Y) {
                        value = Canvas.GetTop(Selection);
                        Canvas.SetTop(Selection, value + offsetY);
                        offsetY = value - Canvas.GetTop(Selection);
                    }

                    Selection.Width += offsetX;
                    Selection.Height += offsetY;

                    origin = newPosition;
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            base.OnPreviewKeyDown(e);

            if (model != null) {
                if (model.CurrentKey != null) {
                    // Nothing happens without a current key. When Control is the only modifier,
                    // the arrows call the vertical and horizontal offsets and Delete removes the
                    // key. Otherwise the arrows call the height and width offsets, and C and V
                    // copy and paste.
                    if (Keyboard.Modifiers != ModifierKeys.Control) {
                        if (e.Key == System.Windows.Input.Key.Up) {
                            model.HeightOffset(-1);
                        }

                        if (e.Key == System.Windows.Input.Key.Down) {
                            model.HeightOffset(1);
                        }

                        if (e.Key == System.Windows.Input.Key.Left) {
                            model.WidthOffset(-1);
                        }

                        if (e.Key == System.Windows.Input.Key.Right) {
                            model.WidthOffset(1);
                        }

                        if (e.Key == System.Windows.Input.Key.C) {
                            model.Copy();
                        }

                        if (e.Key == System.Windows.Input.Key.V) {
                            model.Paste();
                        }
                    }
                    else {
                        if (e.Key == System.Windows.Input.Key.Up) {
                            model.VerticalOffset(-1);
                        }

                        if (e.Key == System.Windows.Input.Key.Down) {
                            model.VerticalOffset(1);
                        }

                        if (e.Key == System.Windows.Input.Key.Left) {
                            model.HorizontalOffset(-1);
                        }

                        if (e.Key == System.Windows.Input.Key.Right) {
                            model.HorizontalOffset(1);
                        }

                        if (e.Key == System.Windows.Input.Key.Delete) {
                            model.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the parent of the hit element and walks up the visual tree. At each
        /// ContentPresenter it drops the previous presenter to z-index 0 and raises this one to the
        /// item count minus one, so it draws on top. It returns the first presenter whose content
        /// is a Key, or null if it reaches the root.
        /// </summary>
        Key GetTarget(DependencyObject d) {
            while ((d = VisualTreeHelper.GetParent(d)) != null) {
                if (d is ContentPresenter) {
                    selectedItem?.SetValue(Panel.ZIndexProperty, 0);

                    (d as ContentPresenter).SetValue(Panel.ZIndexProperty, ContainerCanvas.Items.Count - 1);

                    selectedItem = d as ContentPresenter;

                    var key = (d as ContentPresenter).Content as Key;

                    if (key != null) {
                        key.IsSelected = true;

                        return key;
                    }
                }
            }

            return null;
        }
    }
}
