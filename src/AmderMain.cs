/*
 * Shows an AmderList in a DataGridView bound through a BindingSource, and moves it between that
 * grid and AMDER workbooks or CSV files. OpenFile and ImportCsv read through
 * ReadExcelFile.ReadExcelData into fresh collections. Only when a read succeeds do they replace
 * episodes and actors and call ShowList, which swaps the grid's list and the caption. SaveFile
 * commits any pending cell edit before passing the list and titles to WriteExcelFile. The static
 * settings are loaded in the constructor, applied on Load (window, recent files, last file) and
 * written back with the column widths on FormClosing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AMDER.Classes;

namespace AMDER
{
    /// <summary>
    /// AMDER's main window: the list of missing-dialogue entries
    /// </summary>
    public class AmderMain : Form
    {
        public const string APP_MUTEX_NAME = "AMDER_AmderMain";
        /// <summary>
        /// Prefix of the caption that SetCurrentFile builds.
        /// </summary>
        public const string APP_TITLE = "AMDER";
        public const string APP_AUTHOR = "AMDER";
        public const string SHEET_TITLE = "AMDER";

        /// <summary>
        /// the program's settings, read by ParseEpisodeNr, the .csv import and the reader
        /// </summary>
        public static AmderSettings settings = new AmderSettings();

        /// <summary>
        /// the entries shown in the grid
        /// </summary>
        private AmderList amderList = new AmderList();
        /// <summary>
        /// episode titles by number, filled by the reader and written by the writer
        /// </summary>
        private IDictionary<int, string> episodes = new Dictionary<int, string>();
        /// <summary>
        /// actors encountered by the reader
        /// </summary>
        private List<string> actors = new List<string>();
        /// <summary>
        /// the AMDER workbook shown, "" when there is none
        /// </summary>
        private string currentFile = "";
        /// <summary>
        /// AmderSettings.xml in the folder AMDER of the user's application data
        /// </summary>
        private string settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AMDER", "AmderSettings.xml");

        /// <summary>
        /// edited timecode and tristate cells are read through AmderTimecode.Parse and AmderTristate.Parse
        /// </summary>
        static AmderMain()
        {
            // TypeDescriptor creates the converter through its constructor that takes a Type, so
            // one ParseConverter class serves both types, each with its own Parse.
            TypeDescriptor.AddAttributes(typeof(AmderTimecode), new TypeConverterAttribute(typeof(ParseConverter)));
            TypeDescriptor.AddAttributes(typeof(AmderTristate), new TypeConverterAttribute(typeof(ParseConverter)));
        }

        /// <summary>
        /// InitializeComponent must come first, because ShowList uses the binding source it
        /// creates. Settings must be loaded before the Load event, which restores the window from
        /// them.
        /// </summary>
        public AmderMain()
        {
            InitializeComponent();
            // Replaces the static settings object, so anything set on AmderMain.settings before a
            // window is built is lost.
            settings = AmderSettings.Load(settingsFile);
            // Binds the empty list and gives the bare caption "AMDER".
            ShowList(amderList, "");
        }

        /// <summary>
        /// the first run of digits in text, or the last one with LastNumericEpisode on; "" when there is none
        /// </summary>
        /// <param name="text">a file name or a cell's text</param>
        /// <returns>the digits found</returns>
        public static string ParseEpisodeNr(string text)
        {
            // Each match is one unbroken run of digits: "Show_S01E23" gives "01" and "23".
            MatchCollection numbers = Regex.Matches(text, @"\d+");
            if (numbers.Count == 0)
            {
                return "";
            }
            // From "Show_S01E23" this returns "01", or "23" with LastNumericEpisode on. The result
            // stays a string, so "05" and "5" are not equal when ImportCsv compares them.
            return numbers[settings.LastNumericEpisode ? numbers.Count - 1 : 0].Value;
        }

        /// <summary>
        /// reads an AMDER workbook and shows it; a file that can't be read leaves the shown list as it was
        /// </summary>
        /// <param name="filename">an AMDER .xlsx or .xls file</param>
        /// <returns>true if the file was read</returns>
        public bool OpenFile(string filename)
        {
            bool ok;
            // Read into new collections, so a failed read leaves the window's episodes and actors
            // untouched.
            Dictionary<int, string> readEpisodes = new Dictionary<int, string>();
            List<string> readActors = new List<string>();
            AmderList list = ReadExcelFile.ReadExcelData(filename, readEpisodes, readActors, out ok, settings);
            if (ok)
            {
                episodes = readEpisodes;
                actors = readActors;
                ShowList(list, filename);
                // Added to the recent files only after the list is shown.
                AddRecentFile(filename);
            }
            return ok;
        }

        /// <summary>
        /// imports .csv files into one list and shows it; with BatchProcessCsv also the other .csv files
        /// of the same episode number in each file's folder; when none can be read, the shown list stays as it was
        /// </summary>
        /// <param name="filenames">the chosen .csv files</param>
        public void ImportCsv(string[] filenames)
        {
            // The chosen files come first, in the order given.
            List<string> files = new List<string>(filenames);
            if (settings.BatchProcessCsv)
            {
                foreach (string chosen in filenames)
                {
                    // Every folder file whose episode string equals this one is added, e.g. chosen
                    // "Show 05 Anna.csv" gives "05", which takes "Show 05 Bob.csv" but not "Show
                    // 06 Carl.csv". A name with no digits gives "" and matches every other
                    // digit-free name.
                    string episodeNr = ParseEpisodeNr(Path.GetFileNameWithoutExtension(chosen));
                    // GetFullPath gives a bare file name its folder, which GetDirectoryName alone
                    // would not. Paths already in files are skipped by exact string match.
                    foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(chosen)), "*.csv"))
                    {
                        if (!files.Contains(file) && ParseEpisodeNr(Path.GetFileNameWithoutExtension(file)).Equals(episodeNr))
                        {
                            files.Add(file);
                        }
                    }
                }
            }
            Dictionary<int, string> readEpisodes = new Dictionary<int, string>();
            List<string> readActors = new List<string>();
            AmderList list = null;
            bool ok, anyRead = false;
            foreach (string file in files)
            {
                // The first call passes false and null; each later call gets the list returned so
                // far, so the entries of all files end up in one list.
                list = ReadExcelFile.ReadExcelData(file, readEpisodes, readActors, out ok, settings, list != null, list);
                // One readable file is enough to show the result.
                anyRead |= ok;
            }
            if (anyRead)
            {
                episodes = readEpisodes;
                actors = readActors;
                // No file name, so the caption stays "AMDER" and Save falls through to Save As.
                ShowList(list, "");
            }
        }

        /// <summary>
        /// writes the shown list to an AMDER workbook, which then is the current file
        /// </summary>
        /// <param name="filename">a .xlsx or .xls file</param>
        /// <returns>true if the file was written</returns>
        public bool SaveFile(string filename)
        {
            // Commits a cell still being edited into its entry; without it the typed value would
            // not be written.
            amderGridView.EndEdit();
            bool ok = WriteExcelFile.WriteExcelData(amderList, filename, episodes);
            if (ok)
            {
                // The target becomes the current file only after a successful write.
                SetCurrentFile(filename);
                AddRecentFile(filename);
            }
            return ok;
        }

        /// <summary>
        /// amderList is what SaveFile writes and the binding source is what the grid shows, so the
        /// two are always switched together.
        /// </summary>
        private void ShowList(AmderList list, string filename)
        {
            amderList = list;
            amderListBindingSource.Position = 0; // Mono's grid would keep the old position, past the end of a shorter list
            amderListBindingSource.DataSource = amderList;
            SetCurrentFile(filename);
        }

        private void SetCurrentFile(string filename)
        {
            currentFile = filename;
            // E.g. ".../saved.xlsx" gives "AMDER - saved.xlsx"; "" gives just "AMDER".
            this.Text = APP_TITLE + (filename.Equals("") ? "" : " - " + Path.GetFileName(filename));
        }

        /// <summary>
        /// puts the file first in 'Recent files', keeping at most RecentFileCount of them
        /// </summary>
        private void AddRecentFile(string filename)
        {
            settings.AddRecentFile(filename);
            UpdateRecentFiles();
        }

        private void UpdateRecentFiles()
        {
            // Trims the list when RecentFileCount is lower, e.g. 7 files with a count of 5 gives
            // RemoveRange(5, 2).
            if (settings.RecentFiles.Count > settings.RecentFileCount)
            {
                settings.RecentFiles.RemoveRange(settings.RecentFileCount, settings.RecentFiles.Count - settings.RecentFileCount);
            }
            recentFilesToolStripMenuItem.DropDownItems.Clear();
            foreach (string file in settings.RecentFiles)
            {
                // foreach gives each iteration its own variable, so each menu item opens its own
                // file.
                recentFilesToolStripMenuItem.DropDownItems.Add(file, null, delegate { OpenFile(file); });
            }
        }

        private void AmderMain_Load(object sender, EventArgs e)
        {
            settings.RestoreWindow(this);
            UpdateRecentFiles();
            // The last file is opened only when it still exists.
            if (settings.RestoreLastFile && File.Exists(settings.LastFilename))
            {
                OpenFile(settings.LastFilename);
            }
        }

        private void AmderMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            settings.StoreWindow(this);
            // Widths are collected in the grid's column index order, under the grid's Name.
            AmderColumns columns = new AmderColumns(amderGridView.Name);
            foreach (DataGridViewColumn column in amderGridView.Columns)
            {
                columns.Widths.Add(column.Width);
            }
            // Looks up the stored window by the form's Name, "AmderMain". Its column list is
            // replaced by this grid's widths alone.
            AmderWindow window = settings.WindowCoordinates.Find(item => item.Name.Equals(this.Name));
            window.Columns.Clear();
            window.Columns.Add(columns);
            // Saved after the widths are stored, so they reach the file.
            AmderSettings.Save(settings, settingsFile);
        }

        /// <summary>
        /// a second start of the program broadcasts WM_SHOWME: bring this window back
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_SHOWME)
            {
                // A minimised window is restored before being shown and activated.
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                this.Show();
                this.BringToFront();
                this.Activate();
            }
            // Every message, WM_SHOWME included, still goes to the base handler.
            base.WndProc(ref m);
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AmderSettings.Save(settings, settingsFile); // what Cancel goes back to
            // A Cancel throws away changes by loading the copy saved just above.
            if (new SettingsForm(settings, settingsFile).ShowDialog(this) == DialogResult.OK)
            {
                AmderSettings.Save(settings, settingsFile);
            }
            else
            {
                settings = AmderSettings.Load(settingsFile);
            }
            // RecentFileCount may have changed in the dialog.
            UpdateRecentFiles();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                OpenFile(openFileDialog.FileName);
            }
        }

        private void importCsvToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Read from settings at each use, so a settings change takes effect on the next
            // import.
            importFileDialog.Multiselect = settings.MultiSelectCsv;
            if (importFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                ImportCsv(importFileDialog.FileNames);
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // After an import currentFile is "", whose extension is "", so Save goes to Save As.
            // ToLower makes ".XLSX" count too.
            string extension = Path.GetExtension(currentFile).ToLower();
            if (extension.Equals(".xlsx") || extension.Equals(".xls"))
            {
                SaveFile(currentFile);
            }
            else
            {
                saveAsToolStripMenuItem_Click(sender, e);
            }
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                SaveFile(saveFileDialog.FileName);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Converts a grid cell's text with the static Parse(string) of the cell's type: Mono's DataGridView
        /// neither looks for that method itself nor raises CellParsing, but it asks the type's converter
        /// </summary>
        private class ParseConverter : TypeConverter
        {
            /// <summary>
            /// The type whose converter this is, passed in by TypeDescriptor.
            /// </summary>
            private Type type;

            public ParseConverter(Type type)
            {
                this.type = type;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Text is accepted; other sources are left to the base class.
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                // Calls the static Parse(string) with no target instance. An exception thrown by
                // Parse comes out wrapped in a TargetInvocationException.
                return type.GetMethod("Parse", new Type[] { typeof(string) }).Invoke(null, new object[] { value });
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importCsvToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.amderGridView = new System.Windows.Forms.DataGridView();
            this.amderListBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.importFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.amderGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.amderListBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(884, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.importCsvToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.recentFilesToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // importCsvToolStripMenuItem
            // 
            this.importCsvToolStripMenuItem.Name = "importCsvToolStripMenuItem";
            this.importCsvToolStripMenuItem.Text = "&Import CSV...";
            this.importCsvToolStripMenuItem.Click += new System.EventHandler(this.importCsvToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Text = "Save &As...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // recentFilesToolStripMenuItem
            // 
            this.recentFilesToolStripMenuItem.Name = "recentFilesToolStripMenuItem";
            this.recentFilesToolStripMenuItem.Text = "&Recent files";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Text = "S&ettings...";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // amderGridView
            // 
            this.amderGridView.AllowUserToAddRows = false;
            this.amderGridView.DataSource = this.amderListBindingSource;
            this.amderGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.amderGridView.Location = new System.Drawing.Point(0, 24);
            this.amderGridView.Name = "amderGridView";
            this.amderGridView.Size = new System.Drawing.Size(884, 437);
            this.amderGridView.TabIndex = 1;
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "AMDER workbooks (*.xlsx;*.xls)|*.xlsx;*.xls";
            // 
            // importFileDialog
            // 
            this.importFileDialog.Filter = "CSV files (*.csv)|*.csv";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Excel workbook (*.xlsx)|*.xlsx|Excel 97-2003 workbook (*.xls)|*.xls";
            // 
            // AmderMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 461);
            this.Controls.Add(this.amderGridView);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "AmderMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AmderMain_FormClosing);
            this.Load += new System.EventHandler(this.AmderMain_Load);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.amderGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.amderListBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private IContainer components;
        private MenuStrip menuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem importCsvToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem recentFilesToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        /// <summary>
        /// Bound to amderListBindingSource; its Name keys the column widths saved on closing.
        /// </summary>
        private DataGridView amderGridView;
        private BindingSource amderListBindingSource;
        private OpenFileDialog openFileDialog;
        private OpenFileDialog importFileDialog;
        private SaveFileDialog saveFileDialog;
    }
}
