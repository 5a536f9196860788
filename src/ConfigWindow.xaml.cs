/*
 * Edits path settings grouped into named sections and saves them to a text file. The constructor
 * registers each section dictionary by reference under a name in _properties. On load, a tree
 * shows one node per name, and picking a node binds that section's dictionary to the list view.
 * Double-clicking a row opens a file or folder picker and stores the chosen path back into the
 * same dictionary, so the list and the file writer see the edit. Save writes every registered
 * section and closes with DialogResult true; Cancel closes with false.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SimileWorkbench
{
    public partial class ConfigWindow : Window
    {
        public static readonly string PROJ_HOME = "PROJ_HOME";
        public static readonly string GIFT_HOME = "GIFT_HOME";
        public static readonly string GIFT_IMPORT = "GIFT_IMPORT";

        /// <summary>
        /// Both paths are relative, so the folder and file are created under the process's current
        /// directory.
        /// </summary>
        public static readonly string CONFIG_PATH = "config\\config.ini";
        public static readonly string CONFIG_ROOT = "config\\";

        private GridView _gridView;

        /// <summary>
        /// Maps a section name to its settings. The names become tree headers and must match the
        /// case labels in _settingsTree_SelectedItemChanged. Only dictionaries added here are shown
        /// in the tree, counted by NumFields and saved.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _properties
            = new Dictionary<string, Dictionary<string, string>>();

        private Dictionary<string, string> _projSettings
            = new Dictionary<string, string>()
            {
                { PROJ_HOME, "" }
            };

        private Dictionary<string, string> _prisalioSettings = new Dictionary<string, string>();

        /// <summary>
        /// Both keys start out empty. An empty GIFT_IMPORT lets the double-click handler start the
        /// folder browser in the GIFT_HOME folder.
        /// </summary>
        private Dictionary<string, string> _giftSettings
            = new Dictionary<string, string>()
            {
                { GIFT_HOME, "" },
                { GIFT_IMPORT, "" },
            };

        public ConfigWindow()
        {
            this.InitializeComponent();
            this.DataContext = this;

            // Registration is by reference, so values set through the setters or the dialogs are
            // what writeConfigFile later saves.
            this._properties.Add("ProjectSettings", this._projSettings);
            this._properties.Add("Gift", this._giftSettings);
        }

        /// <summary>
        /// Sets Project Home.
        /// </summary>
        /// <value>
        /// The project home path.
        /// </value>
        public string ProjectHomePath
        {
            // Write-only. A caller sets it before showing the window to seed the PROJ_HOME row;
            // the indexer adds the entry or replaces it.
            set
            {
                this._projSettings[PROJ_HOME] = value;
            }
        }

        /// <summary>
        /// Sets GIFT Home.
        /// </summary>
        /// <value>
        /// The gift home path.
        /// </value>
        public string GiftHomePath
        {
            set
            {
                this._giftSettings[GIFT_HOME] = value;
            }
        }

        public string GiftImportPath
        {
            set
            {
                this._giftSettings[GIFT_IMPORT] = value;
            }
        }

        /// <summary>
        /// Totals the entries across registered sections. With the defaults this is 1 + 2 = 3;
        /// _prisalioSettings adds nothing because it is not in _properties.
        /// </summary>
        public int NumFields
        {
            get
            {
                int num = 0;

                foreach (Dictionary<string, string> section in this._properties.Values)
                {
                    num += section.Count;
                }

                return num;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this._settingsTree.BeginInit();

            TreeViewItem treeItem;
            TreeViewItem treeRoot = new TreeViewItem()
            {
                Header = "Configurations",
            };

            // Adds one child per section, headed with the section name. The root node, headed
            // Configurations, matches no case in the selection handler, so selecting it leaves the
            // list empty.
            foreach (string key in this._properties.Keys)
            {
                ItemCollection targetCollection = treeRoot.Items;
                treeItem = new TreeViewItem();
                treeItem.Header = key;

                targetCollection.Add(treeItem);
            }


            this._settingsTree.Items.Add(treeRoot);
            this._settingsTree.EndInit();
        }

        private void _settingsTree_SelectedItemChanged(
            object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            if ((TreeViewItem)e.NewValue != (TreeViewItem)e.OldValue)
            {
                this._settingsListView.BeginInit();
                // ItemsSource is cleared first because WPF does not allow Items.Clear while an
                // ItemsSource is set.
                this._settingsListView.ItemsSource = null;
                this._settingsListView.Items.Clear();

                // Set the new ItemSource
                switch (((TreeViewItem)e.NewValue).Header.ToString())
                {
                    case "ProjectSettings":
                        // The list binds to the dictionary itself, so each row is a KeyValuePair;
                        // the double-click handler relies on that.
                        this._settingsListView.ItemsSource = this._projSettings;
                        break;

                    case "Gift":
                        this._settingsListView.ItemsSource = this._giftSettings;
                        break;

                    default:
                        break;
                }

                this.ColumnResize();

                // Dictionaries raise no change events, so the list is refreshed by hand, here and
                // after each edit.
                this._settingsListView.Items.Refresh();
                this._settingsListView.EndInit();
            }
        }

        /// <summary>
        /// Writes every registered section with one setting per line: the key, a space, then the
        /// value in double quotes, with no section headers. For example, GIFT_HOME set to C:\gift
        /// gives GIFT_HOME "C:\gift". File.Create replaces any earlier file.
        /// </summary>
        private void writeConfigFile()
        {
            Directory.CreateDirectory(ConfigWindow.CONFIG_ROOT);
            using (FileStream fs = File.Create(ConfigWindow.CONFIG_PATH))
            {
                byte[] info;

                foreach (Dictionary<string, string> section in this._properties.Values)
                {
                    foreach (KeyValuePair<string, string> item in section)
                    {
                        // GetBytes emits no byte order mark, so the file is written without a
                        // preamble even though the encoding is built with one.
                        info = new UTF8Encoding(true).GetBytes(
                            (item.Key.ToString() + " \""
                            + item.Value.ToString() + "\"\n")
                            .ToCharArray()
                            );
                        fs.Write(info, 0, info.Length);                    
                    }
                }
            }
        }


        private void _buttonCancel_Click(object sender, RoutedEventArgs args)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void _buttonSave_Click(object sender, RoutedEventArgs args)
        {
            // An IOException keeps the window open with DialogResult unset, so the user can retry
            // or cancel.
            try
            {
                this.writeConfigFile();
            }
            catch(IOException io)
            {
                MessageBox.Show(ConfigWindow.CONFIG_PATH + "Is Currently In Use Or Being Saved.");
                
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void _settingsListView_DoubleClick(object sender, MouseButtonEventArgs args)
        {
            // Content is a KeyValuePair because ItemsSource is a section dictionary. The pair is a
            // copy, so the new value is written into the owning section further down.
            KeyValuePair<string, string> setting = (KeyValuePair<string, string>)(((ListViewItem)sender).Content);
            string selectedPath = "";
            Dictionary<string, string> section = null;

            // Finds the first dictionary holding the key. If no section has it, the handler
            // returns without showing a dialog.
            foreach (Dictionary<string,string> candidate in this._properties.Values)
            {
                if (candidate.ContainsKey(setting.Key))
                {
                    section = candidate;
                    break;
                }
            }

            if (section == null)
            {
                return;
            }

            if (setting.Key.Contains("DLL"))
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                if (string.IsNullOrEmpty(section[setting.Key]))
                {
                    int underscoreIndex = setting.Key.IndexOf("_");
                    string homeKey = setting.Key.Substring(0, underscoreIndex) + "_HOME";

                    if (!string.IsNullOrEmpty(section[homeKey]))
                    {
                        dialog.InitialDirectory = section[homeKey];
                    }
                }
                else
                {
                    dialog.InitialDirectory = section[setting.Key];
                }                
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    selectedPath = dialog.FileName;
                }
                dialog.Dispose();
            }
            else
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                // With no current value, the browser starts in the home folder of the same prefix.
                // For GIFT_IMPORT, the text before the first underscore is GIFT, so GIFT_HOME is
                // read. Home keys skip this step.
                if (string.IsNullOrEmpty(section[setting.Key]))
                {
                    if (!setting.Key.Contains("_HOME"))
                    {
                        int underscoreIndex = setting.Key.IndexOf("_");
                        string homeKey = setting.Key.Substring(0, underscoreIndex) + "_HOME";

                        if (!string.IsNullOrEmpty(section[homeKey]))
                        {
                            dialog.SelectedPath = section[homeKey];
                        }
                    }
                }
                else
                {
                    dialog.SelectedPath = section[setting.Key];
                }
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    selectedPath = dialog.SelectedPath;
                }
                dialog.Dispose(); // app was hanging on first run.
            }
            
            
            

            // An empty selectedPath means the dialog was cancelled, so the stored value is left
            // unchanged.
            if (!string.IsNullOrEmpty(selectedPath))
            {
                section[setting.Key] = selectedPath;
            }

            this._settingsListView.Items.Refresh();
        }

        /// <summary>
        /// Makes GridView columns re-fit their new content. Setting Width to NaN only re-measures
        /// when the value changes, so an auto-sized column is first pinned to its ActualWidth and
        /// then set back to NaN.
        /// </summary>
        private void ColumnResize()
        {
            GridView gridView = this._settingsListView.View as GridView;

            if (gridView != null)
            {
                foreach (GridViewColumn c in gridView.Columns)
                {
                    if (double.IsNaN(c.Width))
                    {
                        c.Width = c.ActualWidth;
                    }

                    c.Width = double.NaN;
                }
            }
        }
    }
}
