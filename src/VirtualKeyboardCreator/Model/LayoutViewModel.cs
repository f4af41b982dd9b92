/*
 * Holds the state of a keyboard layout editor (the layout being edited, the key in focus, the
 * default key size and a view scale) and exposes the editing commands a view calls. Copy, paste,
 * delete and the offset methods act on the keys whose IsSelected flag is set. The single-axis
 * offset methods, and geometry changes on the current key, raise CheckSnappingGuidelines with the
 * bounding rectangle of the selection. Save writes a copy of the layout with its images gathered
 * next to the file. Open loads a layout and copies its images into a per-user cache, and a change
 * of the layout id is passed on to the Windows language switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using VirtualKeyboard;

namespace VirtualKeyboardCreator.Model
{
    public class LayoutViewModel : ModelBase
    {
        /// <summary>
        /// Backing delegate for DeleteKey. The explicit add and remove accessors combine handlers
        /// into it and remove them from it, and Delete invokes it directly.
        /// </summary>
        private EventHandler? _DeleteKey;

        public event EventHandler DeleteKey
        {
            add => _DeleteKey = (EventHandler)Delegate.Combine(_DeleteKey, value);
            remove => _DeleteKey = (EventHandler)Delegate.Remove(_DeleteKey, value);
        }

        private double scale = 1;

        public double Scale
        {
            get => scale;
            set
            {
                scale = value;
                OnPropertyChanged(nameof(Scale));
            }
        }

        private double defHeight;
        public double DefHeight
        {
            get => defHeight;
            set
            {
                defHeight = value;
                OnPropertyChanged(nameof(DefHeight));
                DefaultKeyHeight = value;
            }
        }
        private double defWidth;
        public double DefWidth
        {
            get => defWidth;
            set
            {
                defWidth = value;
                OnPropertyChanged(nameof(DefWidth));
                DefaultKeyWidth = value;
            }
        }


        /// <summary>
        /// These are static, so every instance's DefHeight and DefWidth setters write to the same
        /// pair, and the value set last is what all readers see.
        /// </summary>
        public static double DefaultKeyWidth { get; private set; }
        public static double DefaultKeyHeight { get; private set; }



        private KeyboardLayout _KeyboardLayout;
        public KeyboardLayout KeyboardLayout
        {
            get => _KeyboardLayout;
            set
            {
                _KeyboardLayout = value;
                OnPropertyChanged(nameof(KeyboardLayout));
                // Subscribing here lets a change of KeyboardLayoutId on the newly assigned layout
                // reach KL_PropertyChanged.
                _KeyboardLayout.PropertyChanged += KL_PropertyChanged;
            }
        }


        void KL_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(KeyboardLayout.KeyboardLayoutId))
            {
                UpdateWindowsKeyboardLanguage();
            }
        }

        private Key currentKey;
        public Key CurrentKey
        {
            get => currentKey;
            set
            {
                // The old key is detached first, so geometry edits on a key that is no longer
                // current stop raising snapping checks.
                if (currentKey is not null)
                    currentKey.PropertyChanged -= CurrentKey_PropertyChanged;
                currentKey = value;
                OnPropertyChanged(nameof(CurrentKey));

                if (currentKey is not null)
                {
                    // Removing before adding keeps this handler attached to the key only once,
                    // even when the same key is assigned again.
                    currentKey.PropertyChanged -= CurrentKey_PropertyChanged;
                    currentKey.PropertyChanged += CurrentKey_PropertyChanged;
                }
            }
        }

        public bool HasSelectedKeys
        {
            get
            {
                if (KeyboardLayout is not null && KeyboardLayout.Keys.Any(k => k.IsSelected))
                    return true;
                return false;
            }
        }

        public LayoutViewModel()
        {
            // Assigning through the property rather than the field also hooks the layout's change
            // notifications. The 40 by 40 defaults also set the static default key size.
            KeyboardLayout = KeyboardLayout.DefaultLayout();
            DefHeight = 40;
            DefWidth = 40;
        }

        public void Save(string filename)
        {
            Save(filename, false);
        }
        public void Save(string filename, bool isRunTest)
        {
            // A layout id is added to the name unless the name already contains it. For example,
            // "C:\L\my.xml" with id 1033 becomes "C:\L\my_1033.xml". A name that already contains
            // the id is used unchanged.
            string finalFileName = filename.Contains(KeyboardLayout.KeyboardLayoutId.ToString()) ? filename : $"{Path.GetDirectoryName(filename) + @"\" + Path.GetFileNameWithoutExtension(filename)}_{KeyboardLayout.KeyboardLayoutId}{Path.GetExtension(filename)}";
            // Image copying and path rewriting happen on a clone, so the layout being edited keeps
            // its image paths, and only the returned copy is serialized.
            KeyboardLayout newKeyboardLayout = SaveImagesAndRewriteImageNames(Path.GetDirectoryName(finalFileName), KeyboardLayout.Clone(), isRunTest);
            var result = Serializer.Save(finalFileName, newKeyboardLayout);
        }

        public void Open(string filename)
        {
            // A file that does not load as a layout leaves the current layout in place.
            KeyboardLayout layout = Serializer.Load(filename);
            if (layout is null)
                return;
            // The layout must be assigned before CopyTmpImages runs, because that method reads the
            // KeyboardLayout property rather than its layout argument and rewrites the image paths
            // of the keys just loaded.
            KeyboardLayout = layout;

            // Images are cached under the per-user application data folder, in
            // VirtualKeyboardCreator\LocalCache.
            string localCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"VirtualKeyboardCreator\LocalCache");
            CopyTmpImages(Path.GetDirectoryName(filename), localCachePath, KeyboardLayout.Clone());

            // Clearing the current key detaches its handler, since that key belongs to the
            // replaced layout.
            CurrentKey = null;
        }
        public void New()
        {
            KeyboardLayout = KeyboardLayout.ExtendedLayout();
            CurrentKey = null;
        }
        /// <summary>
        /// Yields a clone of each selected key, so later edits to the originals do not alter what
        /// Copy captured. The sequence is lazy, and Copy materializes it with ToList.
        /// </summary>
        private IEnumerable<Key> KeysToCopy()
        {
            if (KeyboardLayout is not null)
                foreach (var item in KeyboardLayout.Keys)
                {
                    if (item.IsSelected)
                        yield return item.Clone() as Key;
                }
        }
        private List<Key> keysToCopy;
        public void Copy()
        {
            keysToCopy = KeysToCopy().ToList();
        }
        public void Paste()
        {
            if (keysToCopy is not null && KeyboardLayout is not null)
                foreach (var k in keysToCopy)
                {
                    // Each paste clones the stored keys again, so pasting twice adds two
                    // independent sets of keys rather than the same objects twice.
                    KeyboardLayout.Keys.Add(k.Clone() as Key);
                }
        }
        public void Delete()
        {
            if (KeyboardLayout is not null)
                for (int i = 0; i < KeyboardLayout.Keys.Count; i++)
                {
                    if (KeyboardLayout.Keys[i].IsSelected)
                    {
                        KeyboardLayout.Keys.RemoveAt(i);
                        // Stepping back after RemoveAt makes the loop test the key that moved into
                        // index i. For example, with selected keys at 2 and 3, removing 2 shifts
                        // the other key to 2, and i-- makes it get checked.
                        i--;
                    }
                }

            // Handlers receive the current key as sender, which may be null. This must happen
            // before the next line clears it.
            _DeleteKey?.Invoke(CurrentKey, EventArgs.Empty);
            CurrentKey = null;
        }
        public void ClearLayout() 
        {
            if (KeyboardLayout is not null)
                KeyboardLayout.Keys.Clear();
            CurrentKey = null;
        }
        public void ChangeLayoutLanguage() { KeyboardLayout.ChangeLanguage();}
        public void DefaultLayout()
        {

            KeyboardLayout = KeyboardLayout.DefaultLayout();
            CurrentKey = null;
        }
        public void ExtendedLayout()
        {
            KeyboardLayout = KeyboardLayout.ExtendedLayout();
            CurrentKey = null;
        }
        public void CheckSelection()
        {
            // Raises a change notification named after Key.IsSelected on this view model rather
            // than on a key, so listeners watching that name can re-read the selection.
            OnPropertyChanged(nameof(Key.IsSelected));
        }
        /// <summary>
        /// Moves each selected key by dx and dy together. Unlike the single-axis methods below, it
        /// raises no snapping check.
        /// </summary>
        public void Offset(double dx, double dy)
        {
            if (KeyboardLayout is not null)
            {
                foreach (var key in KeyboardLayout.Keys)
                {
                    if (key.IsSelected)
                    {
                        key.Left += dx;
                        key.Top += dy;
                    }
                }
            }
        }
        /// <summary>
        /// Each single-axis method changes one value of every selected key and then reports the new
        /// selection bounds through CheckSnappingGuidelines. It reports even when nothing is
        /// selected, and the rectangle is then Rect.Empty.
        /// </summary>
        public void HorizontalOffset(double value) 
        {
            if (KeyboardLayout is not null)
            {
                foreach (var key in KeyboardLayout.Keys)
                {
                    if (key.IsSelected)
                    {
                        key.Left += value;
                    }
                }
            }
            OnSnappingGuidelines();

        }
        public void WidthOffset(double value)
        {
            if (KeyboardLayout is not null)
            {
                foreach (var key in KeyboardLayout.Keys)
                {
                    if (key.IsSelected)
                    {
                        key.Width += value;
                    }
                }
            }
            OnSnappingGuidelines();

        }
        public void VerticalOffset(double value) 
        {
            if (KeyboardLayout is not null)
            {
                foreach (var key in KeyboardLayout.Keys)
                {
                    if (key.IsSelected)
                    {
                        key.Top += value;
                    }
                }
            }
            OnSnappingGuidelines();

        }
        public void HeightOffset(double value) 
        {
            if (KeyboardLayout is not null)
            {
                foreach (var key in KeyboardLayout.Keys)
                {
                    if (key.IsSelected)
                    {
                        key.Height += value;
                    }
                }
            }
            OnSnappingGuidelines();

        }

        private void UpdateWindowsKeyboardLanguage()
        {
            // Passes the layout's current id to WindowsAPI.ChangeLanguage.
            WindowsAPI.ChangeLanguage(KeyboardLayout.KeyboardLayoutId);
        }

        /// <summary>
        /// Returns one rectangle per selected key, built from its Left, Top, Width and Height.
        /// Evaluation is lazy, so the keys are read only when the caller enumerates.
        /// </summary>
        public IEnumerable<Rect> GetSnappingGuidelines()
        {
            if (KeyboardLayout?.Keys is not null)
                foreach (var item in KeyboardLayout.Keys)
                {
                    if (item.IsSelected)
                        yield return new Rect(item.Left, item.Top, item.Width, item.Height);
                }
        }

        public event EventHandler<CheckSnappingGuidelinesArgs> CheckSnappingGuidelines;
        private void OnSnappingGuidelines()
        {
            // Listeners receive the bounding rectangle of the whole selection, not the per-key
            // rectangles that GetSnappingGuidelines yields.
            CheckSnappingGuidelines?.Invoke(this, new CheckSnappingGuidelinesArgs(GetSelectionRect()));
        }

        private Rect GetSelectionRect()
        {
            double xmin;
            double ymin;
            double xmax;
            double ymax;
            Rect rect = Rect.Empty;
            // The query is lazy and is re-run by Count and by each Min and Max, so the keys are
            // scanned five times.
            var selected = KeyboardLayout.Keys.Where(k => k.IsSelected == true);
            if(selected is not null)
            {
                if (selected.Count() > 0)
                {
                    xmin = selected.Min(k => k.Left);
                    ymin = selected.Min(k => k.Top);
                    // The right and bottom edges are the largest key edges in the selection.
                    xmax = selected.Max(k => k.Left + k.Width);
                    ymax = selected.Max(k => k.Top + k.Height);
                    // Keys at (10, 20, 40×40) and (60, 20, 40×40) give xmin 10, ymin 20, xmax 100
                    // and ymax 60, so the result is Rect(10, 20, 90, 40).
                    rect = new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
                }
            }
            return rect;
        }


        private KeyboardLayout SaveImagesAndRewriteImageNames(string correstpController, KeyboardLayout KeyboardLayout, bool isRunTest)
        {
            // The argument is cloned once more, and every image path change is made on that copy,
            // which is what the method returns.
            KeyboardLayout keyboardLayout = KeyboardLayout.Clone();

            // The Images folder next to the saved file is created only when at least one key has
            // an image path.
            if (keyboardLayout.Keys.FirstOrDefault(k => !string.IsNullOrEmpty(k.Image)) != null)
            {
                string imagesPath = correstpController + @"\Images\";
                if (!Directory.Exists(imagesPath))
                {
                    DirectoryInfo di = Directory.CreateDirectory(imagesPath);
                }
                foreach (var key in keyboardLayout.Keys.Where(k => !string.IsNullOrEmpty(k.Image)))
                {
                    string newImagePath = imagesPath + @"\";
                    // The target file name is the key's VirtualKey value plus .png. A key of any
                    // other type keeps the folder path with a trailing separator as its target.
                    // Keys sharing a VirtualKey write to the same file, and the later copy
                    // replaces the earlier one.
                    switch (key.GetType().Name)
                    {
                        case "RegularKey":
                            newImagePath = imagesPath + (key as VirtualKeyboard.RegularKey).VirtualKey.ToString() + ".png";
                            break;
                        case "SpecialKey":
                            newImagePath = imagesPath + (key as VirtualKeyboard.SpecialKey).VirtualKey.ToString() + ".png";
                            break;
                        case "NumPadKey":
                            newImagePath = imagesPath + (key as VirtualKeyboard.NumPadKey).VirtualKey.ToString() + ".png";
                            break;
                        default:
                            break;
                    }

                    // A copy that throws leaves that key's path as it was, and the loop goes on to
                    // the next key.
                    try
                    {
                        // A key already pointing at its target is skipped. In a test run the image
                        // is copied but the key keeps its original path. Otherwise the key gets
                        // the relative path Images\ plus the file name, the same form
                        // CopyTmpImages resolves against the layout file's folder.
                        if (key.Image != newImagePath)
                        {
                            File.Copy(key.Image, newImagePath, true);
                            if (!isRunTest)
                            {
                                key.Image = @"Images\" + Path.GetFileName(newImagePath);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            return keyboardLayout;

        }
        private void CopyTmpImages(string filePath, string localCachePath, KeyboardLayout layout)
        {
            // Uses the KeyboardLayout property, not the layout argument, so the keys of the live
            // layout are the ones that get cache paths.
            if (KeyboardLayout.Keys.FirstOrDefault(k => !string.IsNullOrEmpty(k.Image)) != null)
            {
                string imagesPath = localCachePath + @"\Images\";
                if (!Directory.Exists(imagesPath))
                {
                    DirectoryInfo di = Directory.CreateDirectory(imagesPath);
                }
                foreach (var key in KeyboardLayout.Keys.Where(k => !string.IsNullOrEmpty(k.Image)))
                {
                    string newImagePath = imagesPath + @"\";
                   switch (key.GetType().Name)
                   {
                        case "RegularKey":
                            newImagePath = imagesPath + (key as VirtualKeyboard.RegularKey).VirtualKey.ToString() + ".png";
                            break;
                        case "SpecialKey":
                            newImagePath = imagesPath + (key as VirtualKeyboard.SpecialKey).VirtualKey.ToString() + ".png";
                            break;
                        case "NumPadKey":
                            newImagePath = imagesPath + (key as VirtualKeyboard.NumPadKey).VirtualKey.ToString() + ".png";
                            break;
                        default:
                            break;
                    }
                    // Image paths are taken as relative to the opened file's folder. A missing
                    // file is not copied, yet the key is still pointed at its cache location.
                    if (File.Exists(filePath + @"\" + key.Image))
                    {
                        File.Copy(filePath + @"\" + key.Image, newImagePath, true);
                    }
                    key.Image = newImagePath;
                }
            }
        }

        private void CurrentKey_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only position and size changes on the current key trigger a snapping check. Other
            // property changes are ignored.
            if (e.PropertyName.Equals(nameof(Key.Left)) || e.PropertyName.Equals(nameof(Key.Top)) | e.PropertyName.Equals(nameof(Key.Width)) | e.PropertyName.Equals(nameof(Key.Height)))
            {
                OnSnappingGuidelines();
            }
        }
    }
}
