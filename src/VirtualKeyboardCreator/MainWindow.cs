/*
 * Main editor window for keyboard layouts. It sets a MainViewModel as DataContext, and most menu
 * handlers pass straight through to model.Layout. A UI-thread timer keeps the language list in
 * step with the keyboard layouts Windows reports. Picking a language switches the input language,
 * then rebuilds the tool palette and the layout. Other paths export the layout as C-style source
 * text, run a test from a copy saved to the application data folder, and open the HWindow key
 * recorder, whose Save event ends in wnd_SaveEventHandler writing a .kbdlayx file.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VirtualKeyboard;
using VirtualKeyboardCreator.Model;
using VirtualKeyboardCreator.View;

namespace VirtualKeyboardCreator
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Path from the last Open, which menuSave overwrites; Save As and a first Save to a new
        /// path do not set it, so the next Save asks for a path again.
        /// </summary>
        private string filename;
        public MainWindow()
        {
            InitializeComponent();

            this.DataContext = new MainViewModel();
            LanguageChecker();
            // Attached after DataContext is set because the handler dereferences model; the first
            // timer tick comes 0.45 s later, so the list is still empty here.
            languages.SelectionChanged += languages_SelectionChanged;
        }

        private void LanguageChecker()
        {
            // A DispatcherTimer ticks on the UI thread, so timer_Tick can touch the languages
            // control without marshalling.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(0.45);
            timer.Start();
        }

        /// <summary>
        /// Null when DataContext is not a MainViewModel; every handler using it expects the
        /// instance set in the constructor.
        /// </summary>
        private MainViewModel model { get { return this.DataContext as MainViewModel; } }

        private void wnd_SaveEventHandler(object sender, SaveEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Custom Layout Files (*.kbdlayx)|*.kbdlayx";
            // The suggested file name is the selected layout id, shown in the list as a long.
            saveFileDialog.FileName = string.Format("{0}", languages.SelectedValue.ToString());
            if ((bool)saveFileDialog.ShowDialog())
            {
                // File.Create truncates an existing file, and WriteLine adds one more line break
                // after the recorder's text, which already ends each code with CRLF.
                using (FileStream fileStream = File.Create(saveFileDialog.FileName))
                using (StreamWriter sw = new StreamWriter(fileStream))
                {
                    sw.WriteLine(e.Text);
                }
            }
        }

        /// <summary>
        /// Builds the export text in three parts: a fixed header with an include line, defines for
        /// the layout width and height, then an array with one brace entry per key. Width is cast
        /// to int, so 800.7 becomes 800, while Height is formatted as it is.
        /// </summary>
        void SaveKBDLLFile(KeyboardLayout l, string filename)
        {
            bool first = true;
            string keydata = "";
            // The separator goes before every key except the first, so keys A and B give "\tA,"
            // then "\tB", and the array is closed with "};". A layout with no keys yields only the
            // line break and "};".
            foreach (var k in l.Keys)
            {
                if (!first)
                    keydata += "," + Environment.NewLine;
                keydata += KeyData(k);
                first = false;
            }
            keydata += Environment.NewLine + "};";

            string keyboarddata = @"/* Auto-generated from VKC */
#include ""kbduskllscancodes.h""
const LAYOUT layout = {
";

            // The doubled braces are string.Format escapes for one literal "{", while {0}, {1} and
            // {2} take width, height and the key entries.
            string format = "#define KBD_WIDTH\t\t{0}" + Environment.NewLine + "#define KBD_HEIGHT\t\t{1}" + Environment.NewLine +
                    "KEYBOARDLAYOUTXX layoutll[] = {{ " + Environment.NewLine + "{2}";

            string data = keyboarddata + string.Format(format, (int)l.Width, l.Height, keydata);

           
            using (StreamWriter sw = new StreamWriter(filename))
            {
                sw.Write(data);
            }
        }
        
        /// <summary>
        /// Each type test runs in turn and a later match overrides an earlier one, so a key that
        /// matches several types gets the last. A key of none of the three types stays
        /// KBD_KEY_NORMAL with code 0. The type comes before the code in the output: a RegularKey
        /// with code 65, content "A", at 10,20 and 40x40 gives "\t{KBD_KEY_NORMAL, 65, "A", 10, 20,
        /// 40, 40}".
        /// </summary>
        string KeyData(Key key)
        {
            string type = "KBD_KEY_NORMAL";
            int baseCode = 0;
            RegularKey key1 = key as RegularKey;
            if (key1 != null)
                baseCode = key1.VirtualKey;
            SpecialKey key2 = key as SpecialKey;
            if (key2 != null)
            {
                type = "KBD_KEY_SPECIAL";
                baseCode = key2.VirtualKey;
            }
            NumPadKey key3 = key as NumPadKey;
            if (key3 != null)
            {
                type = "KBD_KEY_NUMPAD";
                baseCode = key3.VirtualKey;
            }

            return "\t" + string.Format(@"{{{1}, {0}, ""{2}"", {3}, {4}, {5}, {6}}}", baseCode, type, key.Content ?? "", key.Left, key.Top, key.Width, key.Height);
            
        }


        /// <summary>
        /// Writes the C-style export from SaveKBDLLFile, not JavaScript, under the filter shown.
        /// </summary>
        void menuExportJs_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();           
            dlg.Filter = "Custom Language Files (*.asdf)|*.asdf";
            if ((bool)dlg.ShowDialog())
            {
               SaveKBDLLFile(this.model.Layout.KeyboardLayout, dlg.FileName);
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            List<long> list = WindowsAPI.GetAvailableKeyboardLayouts();
            // The source is replaced only when the count differs or an id is missing. This keeps
            // the current selection across ticks while the installed set is unchanged. Contains
            // compares the boxed long values.
            if (list.Count != this.languages.Items.Count || list.Any(o => !this.languages.Items.Contains(o)))
            {
                this.languages.ItemsSource = list;
            }
            // Setting a new ItemsSource clears the selection, so this reselects the first id,
            // which raises SelectionChanged and switches the input language.
            if (this.languages.SelectedItem == null)
            { this.languages.SelectedItem = list.FirstOrDefault(); }
        }

        private void languages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The picked language is switched to first; the tool palette is then rebuilt before the
            // layout switches language so both reflect the newly selected input language.
            if (this.languages.SelectedItem is long id)
            {
                // The pattern match skips the switch when the selection is null, for example just
                // after ItemsSource is replaced, but the palette and layout below are rebuilt
                // anyway.
                WindowsAPI.ChangeLanguage(id);
            }
            this.model.KeyTools = new KeyToolsViewModel();
            this.model.Layout.ChangeLayoutLanguage();
        }

        void menuOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = ("Custom Layout Files (*.xml)|*.xml");
            if ((bool)dlg.ShowDialog())
            {
                // Remembered so that a later Save writes back to this file without asking.
                this.filename = dlg.FileName;
                this.model.Layout.Open(this.filename);
            }
        }

        void menuSave_Click(object sender, RoutedEventArgs e)
        {
            // With no remembered file this works like Save As.
            if (string.IsNullOrEmpty(this.filename))
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = ("Custom Layout Files (*.xml)|*.xml");

                if ((bool)dlg.ShowDialog())
                {
                    
                    this.model.Layout.Save(dlg.FileName);
                }
            }
            else
            {
                this.model.Layout.Save(this.filename);
                
            } 
        }

        void menuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = ("Custom Layout Files (*.xml)|*.xml");

            if ((bool)dlg.ShowDialog())
            {
                this.model.Layout.Save(dlg.FileName);
            }
        }

        void menuExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void menuNew_Click(object sender, RoutedEventArgs e)
        {
            this.model.Layout.New();
        }

        void menuDefaultLayout_Click(object sender, RoutedEventArgs e)
        {
            this.model.Layout.DefaultLayout();
        }

        void menuExtendedLayout_Click(object sender, RoutedEventArgs e)
        {
            this.model.Layout.ExtendedLayout();
        }

        void menuClear_Click(object sender, RoutedEventArgs e)
        {
            this.model.Layout.ClearLayout();
        }
 
        void menuAbout_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new AboutWindow();
            wnd.Owner = this;
            wnd.ShowDialog();
        }
        void menuCopy_Click(object sender, RoutedEventArgs e)
        { this.model.Layout.Copy(); }

        void menuPaste_Click(object sender, RoutedEventArgs e)
        { this.model.Layout.Paste(); }

        void menuDelete_Click(object sender, RoutedEventArgs e)
        { this.model.Layout.Delete(); }

        void menuRunTest_Click(object sender, RoutedEventArgs e)
        {
            // Runs before the null check, so the layouts folder is emptied even when no layout is
            // loaded.
            string directory = SetupDirectories();
            if (this.model.Layout.KeyboardLayout != null)
            {
                // The copy is named after KeyboardLayoutId, the same id handed to TestWindow.
                this.model.Layout.Save(string.Format(@"{0}\{1}.xml", directory, this.model.Layout.KeyboardLayout.KeyboardLayoutId), true);
                var testWindow = new TestWindow(this.model.Layout.KeyboardLayout.KeyboardLayoutId);
                testWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Returns the folder the VirtualKeyboard reads its layouts from (VirtualKeyboard\Layouts
        /// under application data), creating it if needed and deleting every file already in it.
        /// </summary>
        private static string SetupDirectories()
        {
            string directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"VirtualKeyboard\Layouts");
            if (!Directory.Exists(directoryPath))
            {
                var dir = Directory.CreateDirectory(directoryPath);
            }

            foreach (var file in Directory.GetFiles(directoryPath))
            {
                File.Delete(file);
            }

            return directoryPath;
        }

        void virtual_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a new modeless recorder, and each one routes its Save to
            // wnd_SaveEventHandler.
            var wnd = new HWindow();
            wnd.SaveEventHandler += wnd_SaveEventHandler;
            wnd.Show();
        }

        private void FixProfileFileNames()
        {
            // "library" is resolved against the current directory.
            foreach (string file in Directory.GetFiles("library"))
            {
                KeyboardLayout layout = Serializer.Load(file);
                if (layout != null)
                {
                    // Contains checks the whole path, so a file with id 42 counts as already named
                    // if "42" appears anywhere in its path, such as "library\v42-old.xml".
                    if (!file.Contains(layout.KeyboardLayoutId.ToString()))
                    {
                        // Renames a library file to one containing its layout id by saving under
                        // the new name and then deleting the old file once the save succeeded.
                        var savesfile = Serializer.Save(string.Format(@"{0}\{1}.xml", Path.GetDirectoryName(file), layout.KeyboardLayoutId), layout);
                        if (savesfile)
                            File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// Writes documentation\library.txt under the current directory, replacing any earlier
        /// copy, with one "name - id" line for each library XML file, where the id is the file's
        /// first line. For example, library\foo.xml starting with X gives "foo - X".
        /// </summary>
        private void WriteLibraryToFile()
        {
            string[] files = Directory.GetFiles("library", "*.xml");
            string directoryPath = Environment.CurrentDirectory + "/documentation";

            if (!Directory.Exists(directoryPath))
            {
                var dir = Directory.CreateDirectory(directoryPath);
            }

            string newid = "00000429";
            using (FileStream fs = File.Create(string.Format("{0}/{1}", directoryPath, "library.txt")))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                foreach (string file in files)
                {

                    using ( FileStream fileStream = File.Open(file, FileMode.Open))
                    using ( StreamReader sr = new StreamReader(fileStream))
                    {
                        // Only the first line of each file is read.
                        string id = sr.ReadLine();
                        // Files whose first line equals newid are left out of the list.
                        if (!id.Equals(newid))
                        {
                            sw.WriteLine(string.Format("{0} - {1}", Path.GetFileNameWithoutExtension((string)file), id));
                        }
                    }
                }
            }
        }

    }
}
