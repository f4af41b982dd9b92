/*
 * Adds drag-and-drop for items between WPF ItemsControls through attached properties. Setting
 * IsDragSource or IsDropTarget on a control hooks its preview mouse or drag events to one shared
 * helper instance. A left-button press records the item under the pointer and its start point
 * relative to the window. A move past the threshold then starts a blocking DoDragDrop with that
 * item stored under Format. While the drag runs, a DraggedAdorner follows the pointer across the
 * window, and over a drop target each enter and over recomputes the insertion index and marker. On
 * drop a clone of the item is removed from the source, placed at the pointer if it is a key, and
 * inserted into the target at that index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using VirtualKeyboardCreator.Controls;

namespace VirtualKeyboardCreator.Helpers {
    public class DragDropHelper
    {
        #region Class member variables -> Properties fields
        /// <summary>
        /// DoDragDrop and every GetData call both use Format.Name, so data dragged in under another
        /// format reads as null and the target handlers ignore it.
        /// </summary>
        public static readonly DataFormat Format = DataFormats.GetDataFormat(typeof(VirtualKeyboard.Key).FullName);
        /// <summary>
        /// Only ItemsControl instances react to IsDragSource and IsDropTarget; on other elements
        /// the value is stored but no handlers are attached.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsMouseDownForDragSourceChanged)));
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsDropTargetChanged)));
        /// <summary>
        /// Read from the source control when the dragged adorner is built, and passed to
        /// DraggedAdorner as its template.
        /// </summary>
        public static readonly DependencyProperty DragDropTemplateProperty = DependencyProperty.RegisterAttached("DragDropTemplate", typeof(DataTemplate), typeof(DragDropHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// Non-null only between a press on an item and either the end of the drag or the button's
        /// release; PreviewMouseMove starts a drag only while it is set.
        /// </summary>
        private object draggedItem;
        /// <summary>
        /// The press point relative to topWindow, with the source's vertical scroll offset added;
        /// it is the origin for both the movement threshold and the adorner offset.
        /// </summary>
        private Point mousePosition;
        private DraggedAdorner draggedAdorner;
        private InsertionAdorner insertionAdorner;
        private Window topWindow;
        private ItemsControl sourceItemsControl;
        private FrameworkElement sourceItemContainer;
        private IScrollProvider scrollProvider;
        private ScrollViewer sourceScrollViewer;

        private ItemsControl targetItemsControl;
        private FrameworkElement targetItemContainer;
        private bool isTargetItemsControlHorizontal;
        /// <summary>
        /// Index in the target's Items where a drop inserts: 0 for an empty target, Items.Count to
        /// append, and -1 when the data type does not fit.
        /// </summary>
        private int insertionIndex;
        /// <summary>
        /// True when the pointer is in the first half of targetItemContainer along the layout axis,
        /// which keeps the insertion before that item.
        /// </summary>
        private bool isInFirstHalf;
        private static DragDropHelper instance;

        #endregion

        #region Properties

        /// <summary>
        /// Created on first access. Every attached control's handlers point at this one object,
        /// which is how the state saved on the source's press reaches the target's drop handlers.
        /// </summary>
        public static DragDropHelper Instance {
            get {
                if (instance == null)
                    instance = new DragDropHelper();
                return instance;
            }
        }
        
        public static bool GetIsDragSource(DependencyObject obj) {
            return (bool)obj.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(DependencyObject obj, bool value) {
            obj.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(DependencyObject obj) {
            return (bool)obj.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(DependencyObject obj, bool value) {
            obj.SetValue(IsDropTargetProperty, value);
        }

        public static DataTemplate GetDragDropTemplate(DependencyObject obj) {
            return (DataTemplate)obj.GetValue(DragDropTemplateProperty);
        }

        public static void SetDragDropTemplate(DependencyObject obj, DataTemplate value) {
            obj.SetValue(DragDropTemplateProperty, value);
        }

        #endregion

        #region Property Event callbacks

        /// <summary>
        /// Removing with a new delegate works because delegates compare equal by target and method,
        /// and Instance returns the same object each time.
        /// </summary>
        private static void OnIsMouseDownForDragSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
            ItemsControl itemsControl = dependencyObject as ItemsControl;
            if (itemsControl != null) {
                if ((Boolean)e.NewValue) {
                    itemsControl.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Instance.ItemsControl_PreviewMouseLeftButtonDown);
                    itemsControl.PreviewMouseLeftButtonUp   += new MouseButtonEventHandler(Instance.ItemsControl_PreviewMouseLeftButtonUp);
                    itemsControl.PreviewMouseMove           += new MouseEventHandler(Instance.ItemsControl_PreviewMouseMove);
                }
                else {
                    itemsControl.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(Instance.ItemsControl_PreviewMouseLeftButtonDown);
                    itemsControl.PreviewMouseLeftButtonUp   -= new MouseButtonEventHandler(Instance.ItemsControl_PreviewMouseLeftButtonUp);
                    itemsControl.PreviewMouseMove           -= new MouseEventHandler(Instance.ItemsControl_PreviewMouseMove);
                }
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
            ItemsControl itemsControl = dependencyObject as ItemsControl;
            if (itemsControl != null) {
                if ((Boolean)e.NewValue) {
                    // WPF raises drag events on the control only while AllowDrop is true.
                    itemsControl.AllowDrop          = true;
                    itemsControl.PreviewDrop        += new DragEventHandler(Instance.ItemsControl_PreviewDrop);
                    itemsControl.PreviewDragEnter   += new DragEventHandler(Instance.ItemsControl_PreviewDragEnter);
                    itemsControl.PreviewDragOver    += new DragEventHandler(Instance.ItemsControl_PreviewDragOver);
                    itemsControl.PreviewDragLeave   += new DragEventHandler(Instance.ItemsControl_PreviewDragLeave);
                }
                else {
                    itemsControl.AllowDrop          = false;
                    itemsControl.PreviewDrop        -= new DragEventHandler(Instance.ItemsControl_PreviewDrop);
                    itemsControl.PreviewDragEnter   -= new DragEventHandler(Instance.ItemsControl_PreviewDragEnter);
                    itemsControl.PreviewDragOver    -= new DragEventHandler(Instance.ItemsControl_PreviewDragOver);
                    itemsControl.PreviewDragLeave   -= new DragEventHandler(Instance.ItemsControl_PreviewDragLeave);
                }
            }
        }
        #endregion
        #region Source ItemsControl event handlers

        /// <summary>
        /// Runs on every left press in the source, even off an item; if the press does not map to
        /// an item container, draggedItem ends up null and no drag can start.
        /// </summary>
        private void ItemsControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            sourceItemsControl = (ItemsControl)sender; // Save sender
            // The automation peer's scroll pattern leads to the source's ScrollViewer, whose
            // vertical offset is then added to every recorded Y coordinate.
            AutomationPeer peer = UIElementAutomationPeer.FromElement(sourceItemsControl);
            if (peer == null) {
                peer = UIElementAutomationPeer.CreatePeerForElement(sourceItemsControl);
            }
            if (peer != null) {
                scrollProvider = peer.GetPattern(PatternInterface.Scroll) as IScrollProvider;
                sourceScrollViewer = (scrollProvider as ScrollViewerAutomationPeer)?.Owner as ScrollViewer;
            }
            // Get the dragged ListViewItem
            var draggedControl = e.OriginalSource as FrameworkElement;
            topWindow = (Window)UiHelper.FindAncestor(typeof(Window), sourceItemsControl);
            mousePosition = e.GetPosition(topWindow);
            mousePosition.Y += VerticalScrollOffset;
            // The pressed element's DataContext is the bound item, so ContainerFromItem maps it
            // back to that item's container; it gives null when the DataContext is not an item of
            // this control.
            if (draggedControl != null) {
                // Get the dragged ListViewItem
                sourceItemContainer = (sourceItemsControl.Items.Count > 0) ? sourceItemsControl.ItemContainerGenerator.ContainerFromItem(draggedControl.DataContext) as FrameworkElement : null;
            } else {
                sourceItemContainer = null;
            }
            draggedItem = sourceItemContainer?.DataContext;
        }

        private void ItemsControl_PreviewMouseMove(object sender, MouseEventArgs e) {
            if (draggedItem != null) {
                Point _mousePosition = e.GetPosition(topWindow);
                _mousePosition.Y += VerticalScrollOffset;
                // The threshold keeps a plain click from starting a drag; both points include the
                // scroll offset, so they are compared in the same space.
                if (UiHelper.IsMovementBigEnough(mousePosition, _mousePosition)) {
                    DataObject data = new DataObject(Format.Name, draggedItem);
                    // For the drag's duration the window accepts drops and gets its own handlers,
                    // so the dragged adorner keeps following the pointer outside drop targets; the
                    // old AllowDrop value is restored afterwards.
                    bool originalAllowDrop = topWindow.AllowDrop;
                    topWindow.AllowDrop = true;
                    topWindow.DragEnter += new DragEventHandler(Window_DragEnter);
                    topWindow.DragOver += new DragEventHandler(Window_DragOver);
                    // DoDragDrop blocks until the drop or cancel, so each step below runs only
                    // once the whole drag, PreviewDrop included, has finished.
                    DragDropEffects effects = DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Move);
                    RemoveDraggedAdorner();
                    RemoveInsertionAdorner();
                    topWindow.AllowDrop = originalAllowDrop;
                    topWindow.DragEnter -= new DragEventHandler(Window_DragEnter);
                    topWindow.DragOver -= new DragEventHandler(Window_DragOver);
                    draggedItem = null; // immediately after DoDragDrop has finished, call a method to reset it back to null
                }
            }
        }

        /// <summary>
        /// Clears a pending item when the button is released before the movement threshold is
        /// reached.
        /// </summary>
        private void ItemsControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            draggedItem = null;
        }
        #endregion

        #region Target ItemsControl event handlers

        /// <summary>
        /// Unlike DragOver, this records the target control and creates the insertion adorner.
        /// Setting Handled stops the window's bubbling DragEnter from reporting None over a drop
        /// target.
        /// </summary>
        private void ItemsControl_PreviewDragEnter(object sender, DragEventArgs e) {
            // Record the items control
            targetItemsControl = (ItemsControl)sender;

            // Do drag
            object data = e.Data.GetData(Format.Name);
            // Runs before the adorners so that targetItemContainer and isInFirstHalf are current
            // when the insertion adorner is built.
            DoDragEnterOver(e);
            if (data != null) {
                // Show draged item adoner
                ShowDraggedAdorner(e);
                // Show insertion adorner
                ShowInsertionAdorner();
            }
            e.Handled = true;
        }

        private void ItemsControl_PreviewDragOver(object sender, DragEventArgs e) {
            // Get the drag data
            object data = e.Data.GetData(Format.Name);
            DoDragEnterOver(e);
            if (data != null) {
               
                ShowDraggedAdorner(e);
                // The insertion adorner made at DragEnter keeps its container; only its half flag
                // is refreshed and redrawn here.
                UpdateInsertionAdorner();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Works on a clone: data that does not implement ICloneable gives null, and then nothing
        /// is removed or inserted.
        /// </summary>
        private void ItemsControl_PreviewDrop(object sender, DragEventArgs e) {
            object _data = (e.Data.GetData(Format.Name) as ICloneable)?.Clone();
            int oldIndex = -1;
            if (_data != null) {
                if ((e.Effects & DragDropEffects.Move) != 0) {
                    // The index returned by the removal is needed to correct insertionIndex in the
                    // same-control case below.
                    oldIndex = UiHelper.RemoveItemFromItemsControl(sourceItemsControl, _data);
                }

                // Removing an earlier item shifts later ones down by one. Example: moving index 1
                // to insertion index 4 in the same control gives insertion index 3 after the
                // removal, so the item lands where the marker showed.
                if (oldIndex != -1 && sourceItemsControl == targetItemsControl && oldIndex < insertionIndex) {
                    insertionIndex--;
                }

                // A dropped key takes the pointer position in the target as its Top and Left, and
                // gets the layout's default key size.
                if(_data is VirtualKeyboard.Key)
                {
                    var pos = e.GetPosition(targetItemsControl);
                    (_data as VirtualKeyboard.Key).Top = pos.Y;
                    (_data as VirtualKeyboard.Key).Left = pos.X;

                    (_data as VirtualKeyboard.Key).Width = Model.LayoutViewModel.DefaultKeyWidth;
                    (_data as VirtualKeyboard.Key).Height = Model.LayoutViewModel.DefaultKeyHeight;
                }
                UiHelper.InsertItemInItemsControl(targetItemsControl, _data, insertionIndex);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only the insertion marker is removed; the dragged adorner stays because the window
        /// handlers keep moving it.
        /// </summary>
        private void ItemsControl_PreviewDragLeave(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(Format.Name) != null) {
                RemoveInsertionAdorner();
            }
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Sets insertionIndex, targetItemContainer and isInFirstHalf from the pointer position. It
        /// sets Effects to None when the data does not fit the target.
        /// </summary>
        private void DoDragEnterOver(DragEventArgs e) {
            int count = targetItemsControl.Items.Count;

            // Get drag data
            object data = e.Data.GetData(Format.Name);
            if (HasCompatibleDataType(data)) {
                // The data has the right format, get it and figure out where insertion needs to go
                if (count > 0) {
                    // Orientation is read from the first container and is taken to hold for every
                    // item.
                    isTargetItemsControlHorizontal = UiHelper.HasVerticalOrientation(targetItemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement);

                    // Find the element that the mouse is ove.
                    targetItemContainer = UiHelper.GetItemContainer(targetItemsControl, e.OriginalSource as System.Windows.Media.Visual);

                    if (targetItemContainer != null) {
                        Point mousePosition = e.GetPosition(targetItemsControl);
                        var positionElement = e.GetPosition(targetItemContainer);

                        // Get its place in the host media's children list
                        isInFirstHalf = UiHelper.IsInFirstHalf(targetItemContainer, positionElement, isTargetItemsControlHorizontal);
                        insertionIndex = targetItemsControl.ItemContainerGenerator.IndexFromContainer(targetItemContainer);

                        // Example: a pointer in the second half of the item at index 2 gives
                        // insertionIndex 3, so the drop goes after that item.
                        if (!isInFirstHalf) {
                            insertionIndex++;
                        }
                    } else {
                        // The TemplatedParent is null if the DropTarget is a ListViewItem (i.e. an ItemsControl is empty and has no children) and mouse isn't over the new item being dragged.
                        // In the ListView it is possible to give the background of the ListView itself as the drop target.
                        // If this is the case the item is appended to the end of the list view.
                        targetItemContainer = targetItemsControl.ItemContainerGenerator.ContainerFromIndex(count - 1) as FrameworkElement; // The container is the last item
                        isInFirstHalf = false; // Make sure it appends it to the end of the list
                        insertionIndex = count; // Append to the back end of the list
                    }
                } else {
                    targetItemContainer = null;
                    insertionIndex = 0; // Inserting into an empty ItemsControl
                }
            } else {
                targetItemContainer = null;
                insertionIndex = -1; // Datatype not compatible
                e.Effects = DragDropEffects.None;
            }
        }

        // Check that the dragged type can be dropped into the ItemSource of the targetItemsControl ListView.
        // The type of the ItemsSource of the targetItemsControl is type IEnumerable<T>
        // Type T or any of its base types or interfaces needs to be equal to the type of the item that is being dropped
        // The dragged item being of type datatype is checked if the IEnumerable<> supports this type.
        private bool HasCompatibleDataType(object datatype) {
            bool IsCompatible;
            IEnumerable itemsSource = targetItemsControl.ItemsSource;
            if (datatype == null) {
                IsCompatible = false;
            } else if (itemsSource == null) {
                // Without an ItemsSource the items live directly in Items, which accepts any
                // object.
                IsCompatible = true;
            } else {
                Type dataType = datatype.GetType();
                Type collectionType = itemsSource.GetType();
                Type enumerableType = collectionType.GetInterface("IEnumerable`1");
                if (enumerableType != null) {
                    // Example: an ObservableCollection<Key> source accepts a Key or a type derived
                    // from it, and rejects any other type.
                    IsCompatible = enumerableType.GetGenericArguments()[0].IsAssignableFrom(dataType);
                }
                else if (typeof(IList).IsAssignableFrom(collectionType)) {
                    // A non-generic IList gives no element type to check, so every object is
                    // accepted.
                    IsCompatible = true;
                } else {
                    IsCompatible = false;
                }
            }
            return IsCompatible;
        }

        /// <summary>
        /// The window handlers see only events that a drop target's preview handler has not already
        /// marked handled. Outside drop targets they report None while still moving the dragged
        /// adorner.
        /// </summary>
        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            ShowDraggedAdorner(e);
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void Window_DragOver(object sender, DragEventArgs e) {
            ShowDraggedAdorner(e);
            DependencyObject dependecyObject = e.OriginalSource as DependencyObject;
            // The attached flag is read on the element directly under the pointer, not on its
            // ancestors.
            if (dependecyObject != null && GetIsDropTarget(dependecyObject)) {
                e.Effects = DragDropEffects.Move;
            } else {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void Window_DragLeave(object sender, DragEventArgs e) {
            RemoveDraggedAdorner();
            e.Handled = true;
        }

        #region DraggedAdorner functions

        /// <summary>
        /// Built once per drag on the adorner layer of the window content, then reused on each
        /// move. Its offset is how far the pointer has moved from the press point. Example: pressed
        /// at (100, 50), now at (130, 70), with scroll offset 0, gives (30, 20).
        /// </summary>
        public void ShowDraggedAdorner(DragEventArgs e)
        {
            if (draggedAdorner == null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(topWindow.Content as Visual);
                draggedAdorner = new DraggedAdorner(draggedItem, GetDragDropTemplate(sourceItemsControl), sourceItemContainer, adornerLayer);
            }

            var p = e.GetPosition(topWindow);
            // mousePosition.Y already holds the offset from press time and the current offset is
            // added here, so scrolling during the drag also shifts the adorner by the change in
            // offset.
            draggedAdorner.SetPosition(p.X - mousePosition.X, p.Y - mousePosition.Y + VerticalScrollOffset);
        }

        /// <summary>
        /// Detaching and nulling the field makes the next drag build a fresh adorner.
        /// </summary>
        public void RemoveDraggedAdorner() {
            if (draggedAdorner != null) {
                draggedAdorner.Detach();
                draggedAdorner = null;
            }
        }
        #endregion

        #region InsertionAdorner functions

        /// <summary>
        /// Made only when the pointer maps to a container, so over an empty target no marker is
        /// shown.
        /// </summary>
        private void ShowInsertionAdorner() {
            if (targetItemContainer != null) {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(targetItemContainer);
                insertionAdorner = new InsertionAdorner(isTargetItemsControlHorizontal, isInFirstHalf, targetItemContainer, adornerLayer);
            }
        }

        private void UpdateInsertionAdorner() {
            if (insertionAdorner != null) {
                insertionAdorner.IsInFirstHalf = isInFirstHalf;
                insertionAdorner.InvalidateVisual();
            }
        }

        private void RemoveInsertionAdorner()
        {
            if (insertionAdorner != null)
            {
                insertionAdorner.Detach();
                insertionAdorner = null;
            }
        }

        // Vertical offset from scroll viewer
        private double VerticalScrollOffset {
            // Reads the source's scroll viewer even while the pointer is over another control.
            // Returns zero when there is no vertical scrolling or no viewer was found.
            get {
                if (scrollProvider != null && scrollProvider.VerticallyScrollable && sourceScrollViewer != null) {
                    return sourceScrollViewer.VerticalOffset;
                }
                return 0;
            }
        }
        #endregion
    }
}
