using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace AMDER.Classes
{
    /// <summary>
    /// Persistent object holding some key variables of AMDER's user interface
    /// </summary>
    [Serializable()]
    public class AmderSettings
    {
        /// <summary>
        /// for every internal change of values to the persistent properties, this bool will be set
        /// </summary>
        private bool _IsDirty;
        /// <summary>
        /// should Import of .csv files include counting the number of '(song...)' occurrences?
        /// </summary>
        private bool _CountSong;
        /// <summary>
        /// do we restore the last active episode on startup?
        /// </summary>
        private bool _RestoreLastFile;
        /// <summary>
        /// filename and -path of the last active episode
        /// </summary>
        private string _LastFilename = "";
        /// <summary>
        /// how many entries for 'Recent files' will be stored
        /// </summary>
        private int _RecentFileCount = 10;
        /// <summary>
        /// List of last episodes opened
        /// </summary>
        private List<string> _RecentFiles;
        /// <summary>
        /// Coordinates for storing user-defined positions and sizes of the applications main window
        /// </summary>
        private List<AmderWindow> _WindowCoordinates;
        /// <summary>
        /// is batch-import of .csv files active?
        /// </summary>
        private bool _BatchProcessCsv;
        /// <summary>
        /// should the last numeric value of the episode-filename be used as episode-number?
        /// </summary>
        private bool _LastNumericEpisode;
        /// <summary>
        /// allow to select multiple .csv files during import with a single call
        /// </summary>
        private bool _MultiSelectCsv;

        /// <summary>
        /// Restore settings of last-open episode during application-start up?
        /// </summary>
        public bool RestoreLastFile
        {
            get { return _RestoreLastFile; }
            // Every assignment marks the settings dirty, even with an unchanged value.
            // XmlSerializer also assigns through these setters, so a freshly loaded object reports
            // IsDirty until Cleanup is called.
            set { _RestoreLastFile = value; _IsDirty = true; }
        }

        /// <summary>
        /// Count for '(song...)' ?
        /// </summary>
        public bool CountSong
        {
            get { return _CountSong; }
            set { _CountSong = value; _IsDirty = true; }
        }

        /// <summary>
        /// Batch-Process all similarly named .csv files in import - or just a single one?
        /// </summary>
        public bool BatchProcessCsv
        {
            get { return _BatchProcessCsv; }
            set { _BatchProcessCsv = value; _IsDirty = true; }
        }

        /// <summary>
        /// Extract numeric 'last number' from Episode file name / info for Episode-Number?
        /// </summary>
        public bool LastNumericEpisode
        {
            get { return _LastNumericEpisode; }
            set { _LastNumericEpisode = value; _IsDirty = true; }
        }

        /// <summary>
        /// Use multiselection to select .csv files for import?  
        /// </summary>
        public bool MultiSelectCsv
        {
            get { return _MultiSelectCsv; }
            set { _MultiSelectCsv = value; _IsDirty = true; }
        }

        /// <summary>
        /// The last episode to be opened when caring for RestoreLastFile
        /// </summary>
        public string LastFilename
        {
            get { return _LastFilename; }
            set { _LastFilename = value; _IsDirty = true; }
        }

        /// <summary>
        /// How many items should be maintained for RecentFiles
        /// </summary>
        public int RecentFileCount
        {
            get { return _RecentFileCount; }
            set { _RecentFileCount = value; _IsDirty = true; }
        }

        /// <summary>
        /// Just a getter for persistence to specify what's actually to be stored
        /// </summary>
        public List<string> RecentFiles { get { return _RecentFiles; } }

        /// <summary>
        /// Just a getter for persistence to specify what's actually to be stored
        /// </summary>
        public List<AmderWindow> WindowCoordinates { get { return _WindowCoordinates; } }

        [XmlIgnore]
        public bool IsDirty { get { return _IsDirty; } }

        /// <summary>
        /// The object's main constructor 
        /// </summary>
        public AmderSettings()
        {
            // XmlSerializer fills the get-only RecentFiles and WindowCoordinates by adding to
            // these lists, so both must exist before deserialization.
            _RecentFiles = new List<string>();
            _WindowCoordinates = new List<AmderWindow>();
        }

        /// <summary>
        /// Just resets the IsDirty flag
        /// </summary>
        /// <returns></returns>
        public bool Cleanup()
        {
            // Returns whether anything changed since the last call, then clears the flag.
            bool retval = _IsDirty;
            _IsDirty = false;
            return retval;
        }

        /// <summary>
        /// Store coordinates in AmderWindow's settings for a form for later re-use
        /// </summary>
        /// <param name="window">type Form - the form to store coordinates for</param>
        /// <returns></returns>
        public bool StoreWindow(Form window)
        {
            bool retVal = false;
            AmderWindow settingWindow = null;
            // The last entry with a matching name wins; names compare case-sensitively.
            foreach (var item in _WindowCoordinates)
            {
                if (item.Name.Equals(window.Name))
                {
                    settingWindow = item;
                }
            }
            // Adding a new entry does not by itself set _IsDirty. The entry starts at zero
            // position and size, so the comparison below normally records it.
            if (settingWindow == null)
            {
                settingWindow = new AmderWindow(window.Name);
                _WindowCoordinates.Add(settingWindow);
            }
            if (settingWindow.Left != window.Left
                || settingWindow.Top != window.Top
                || settingWindow.Width != window.Width
                || settingWindow.Height != window.Height
                || settingWindow.Maximized != ((window.WindowState == FormWindowState.Maximized)))
            {
                settingWindow.Maximized = (window.WindowState == FormWindowState.Maximized);
                // While maximized the form reports the maximized bounds, so only the flag is
                // stored and the earlier normal bounds are kept.
                if (!settingWindow.Maximized)
                {
                    settingWindow.Left = window.Left;
                    settingWindow.Top = window.Top;
                    settingWindow.Width = window.Width;
                    settingWindow.Height = window.Height;
                }
                retVal = true;
                _IsDirty = true;
            }

            return retVal;
        }

        /// <summary>
        /// Retrieve coordinates stored in AmderWindow's settings and apply them to a form
        /// </summary>
        /// <param name="window">type Form - the form to apply stored coordinates for</param>
        /// <returns></returns>
        public bool RestoreWindow(Form window)
        {
            bool retVal = false;
            AmderWindow settingWindow = null;
            foreach (var item in _WindowCoordinates)
            {
                if (item.Name.Equals(window.Name))
                {
                    settingWindow = item;
                }
            }
            if (settingWindow != null)
            {
                // Bounds are applied before WindowState so they become the normal bounds the form
                // returns to when un-maximized.
                window.Left = settingWindow.Left;
                window.Top = settingWindow.Top;
                window.Width = settingWindow.Width;
                window.Height = settingWindow.Height;
                window.WindowState = settingWindow.Maximized 
                    ? FormWindowState.Maximized 
                    : FormWindowState.Normal;

                foreach (var column in settingWindow.Columns) // Get stored columns
                {
                    // Only direct children of the form are searched and the type check is exact,
                    // so grids inside containers and derived grid types are not matched.
                    foreach (var control in window.Controls) // Find DataGridView by name
                    {
                        if (control.GetType().Equals(typeof(DataGridView))
                        && ((DataGridView)control).Name.Equals(column.Name))
                        {
                            // Widths apply by position up to the shorter of the two lists: 3
                            // stored widths on a 5-column grid set columns 0 to 2 only.
                            for (int col = 0; (col < column.Widths.Count) && (col < ((DataGridView)control).ColumnCount); col++) // Apply stored information
                            {
                                ((DataGridView)control).Columns[col].Width = column.Widths[col];
                            }
                        }
                    }
                }
                // True means a stored entry was found and applied, not that any grid matched.
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// add VALID file to "Recent files" collection, sorting it as first or as 'last_file'
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool AddRecentFile(string filename)
        {
            bool retVal = false;
            // Null or empty input changes nothing and returns false.
            if (!string.IsNullOrEmpty(filename))
            {
                int foundAt = -1;
                // Matching ignores case and surrounding spaces; with duplicates, the last match is
                // the one removed.
                for (int c = 0; c < _RecentFiles.Count; c++)
                {
                    if (_RecentFiles[c].ToLower().Trim().Equals(filename.ToLower().Trim()))
                    {
                        foundAt = c;
                    }
                }
                if (foundAt > -1) // Filename already in recent files
                {
                    _RecentFiles.RemoveAt(foundAt); // Remove filename from RecentFiles  
                }
                _RecentFiles.Insert(0, filename); // Sort it first

                // Dirty only when the order changed; re-adding the file already at index 0 leaves
                // the list as it was. With ["a","b"], adding "B " matches index 1 and gives ["B
                // ","a"].
                _IsDirty |= (foundAt != 0); // Only if it moved

                retVal = true;
                // Unlike the list match above, this comparison does not trim.
                if (!_LastFilename.ToLower().Equals(filename.ToLower()))
                {
                    // make this "lastfile" to start instead.
                    _LastFilename = filename;
                    _IsDirty = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// try to load settings from specified file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static AmderSettings Load(string filename)
        {
            // A missing file yields default settings; errors while reading an existing file reach
            // the caller.
            FileInfo fi = new FileInfo(filename);
            if (fi.Exists)
            {
                return Support.LoadSettingsFromFile(filename);
            }
            return new AmderSettings();
        }

        /// <summary>
        /// save specified settings to specified filename (assumes directory existence)
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="filename"></param>
        public static void Save(AmderSettings settings, string filename)
        {
            // Support creates the target directory itself before writing.
            Support.SaveAmderSettings(settings, filename);
        }

    }

    /// <summary>
    /// Persistent object holding the column widths of a named DataGridView
    /// </summary>
    [Serializable()]
    public class AmderColumns
    {
        /// <summary>
        /// Must equal the DataGridView's Name for RestoreWindow to apply the widths.
        /// </summary>
        [XmlAttribute()]
        public string Name { get; set; }
        public List<int> Widths { get; set; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AmderColumns()
        {
            // XmlSerializer needs this parameterless constructor; Widths starts empty so
            // RestoreWindow can loop over it without a null check.
            this.Widths = new List<int>();
        }

        /// <summary>
        /// .. with name
        /// </summary>
        /// <param name="name"></param>
        public AmderColumns(string name)
        {
            this.Name = name;
            this.Widths = new List<int>();
        }
    }

    /// <summary>
    /// Persistent object holding position, size and column widths of a named form
    /// </summary>
    [Serializable()]
    public class AmderWindow
    {
        /// <summary>
        /// Must equal Form.Name; StoreWindow and RestoreWindow look entries up by it.
        /// </summary>
        [XmlAttribute()]
        public string Name { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// When true, Left, Top, Width and Height hold the last normal bounds, not the maximized
        /// ones.
        /// </summary>
        public bool Maximized { get; set; }
        public List<AmderColumns> Columns { get; set; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AmderWindow()
        {
            // XmlSerializer needs this parameterless constructor; Columns starts empty so
            // RestoreWindow can loop over it.
            this.Columns = new List<AmderColumns>();
        }

        /// <summary>
        /// .. with name
        /// </summary>
        /// <param name="name"></param>
        public AmderWindow(string name)
        {
            this.Name = name;
            this.Columns = new List<AmderColumns>();
        }
    }

    /// <summary>
    /// Various support functions for persistent AMDER settings.
    /// </summary>
    public class Support
    {

        /// <summary>
        /// Load AMDER application settings from specified file
        /// </summary>
        /// <param name="settingsFile">name of file to load settings from, inc. path</param>
        /// <returns>type AmderSettings - the loaded settings</returns>
        public static AmderSettings LoadSettingsFromFile(string settingsFile)
        {
            AmderSettings s = new AmderSettings();
            // This root name must match the root element Save writes, which by default is the
            // class name. Renaming the class breaks the pair.
            XmlSerializer xs = new XmlSerializer(s.GetType(), new XmlRootAttribute("AmderSettings")); // CLR class to deserialize with
            FileStream fs = new FileStream(settingsFile, FileMode.Open);
            s = (AmderSettings)xs.Deserialize(fs);
            fs.Close();
            return s;
        }

        /// <summary>
        /// Save AMDER application settings to specified file
        /// </summary>
        /// <param name="settings">type AmderSettings - the settings to save</param>
        /// <param name="settingsFile">name of file to save settings to, inc. path</param>
        public static void SaveAmderSettings(AmderSettings settings, string settingsFile)
        {
            XmlSerializer xs = new XmlSerializer(settings.GetType());
            Directory.CreateDirectory(new FileInfo(settingsFile).DirectoryName);
            // FileMode.Create overwrites any existing settings file.
            FileStream fs = new FileStream(settingsFile, FileMode.Create);
            xs.Serialize(fs, settings);
            fs.Flush();
            fs.Close();
        }
    }
}
