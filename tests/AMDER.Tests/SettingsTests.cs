/*
 * Tests how AmderSettings persists: a save-and-load round trip through XML, dirty tracking when a
 * recent file is added again, and whole-window scenarios built on the WindowTest helpers. In the
 * window tests, state written when one AmderMain closes must show up in the next one through the
 * static AmderMain.settings.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AMDER;
using AMDER.Classes;
using Xunit;

namespace AMDER.Tests
{
    public class SettingsTests : WindowTest
    {
        /// <summary>
        /// Finds an item under the first top-level menu by its exact text, including the &amp;
        /// marker. Single throws on zero or several matches, so a renamed item fails the test here.
        /// </summary>
        private ToolStripMenuItem MenuItem(Form form, string text)
        {
            return ((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == text);
        }

        [Fact]
        public void SavedSettingsLoadWithTheSameValues()
        {
            // Every flag is set true so that losing any one of them on load fails the combined
            // check below.
            AmderSettings settings = new AmderSettings { CountSong = true, RestoreLastFile = true, RecentFileCount = 3, BatchProcessCsv = true, LastNumericEpisode = true, MultiSelectCsv = true };
            // Files are added oldest first, and the load is expected to list the newest first and
            // report it as LastFilename.
            settings.AddRecentFile("/a.xls");
            settings.AddRecentFile("/b.xlsx");
            Form window = new Form { Name = "Main", Left = 10, Top = 20, Width = 300, Height = 200 };
            settings.StoreWindow(window);
            // Column widths go into the window entry that StoreWindow just created, so nested
            // lists take part in the round trip too.
            settings.WindowCoordinates[0].Columns.Add(new AmderColumns("grid") { Widths = { 50, 60 } });
            // The file sits in a "sub" folder that this test never creates.
            string file = Path.Combine(folder, "sub", "AmderSettings.xml");

            AmderSettings.Save(settings, file);
            AmderSettings loaded = AmderSettings.Load(file);

            Assert.True(loaded.CountSong && loaded.RestoreLastFile && loaded.BatchProcessCsv && loaded.LastNumericEpisode && loaded.MultiSelectCsv);
            Assert.Equal(3, loaded.RecentFileCount);
            Assert.Equal(new[] { "/b.xlsx", "/a.xls" }, loaded.RecentFiles);
            Assert.Equal("/b.xlsx", loaded.LastFilename);
            AmderWindow stored = loaded.WindowCoordinates.Single();
            Assert.Equal(new[] { 10, 20, 300, 200 }, new[] { stored.Left, stored.Top, stored.Width, stored.Height });
            Assert.Equal(new[] { 50, 60 }, stored.Columns.Single(c => c.Name == "grid").Widths);
            // Loading a path that does not exist returns settings with RestoreLastFile false
            // instead of throwing.
            Assert.False(AmderSettings.Load(Path.Combine(folder, "none.xml")).RestoreLastFile);
        }

        [Fact]
        public void AddingTheFirstRecentFileAgainKeepsEarlierChangesUnsaved()
        {
            AmderSettings settings = new AmderSettings();
            settings.AddRecentFile("/a.xls");
            settings.Cleanup();
            // After Cleanup, adding the file that is already at the top returns true but leaves
            // IsDirty false.
            Assert.True(settings.AddRecentFile("/a.xls") && !settings.IsDirty);

            settings.CountSong = true;
            // A real change made before the repeat add stays dirty, because adding the same file
            // again does not clear the flag.
            settings.AddRecentFile("/a.xls");
            Assert.True(settings.IsDirty);
        }

        [Fact]
        public void RestartRestoresLastFileWindowAndColumns()
        {
            AmderMain form = NewMain();
            form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 05.csv", "missing dialogue pgno 1") });
            string file = Path.Combine(folder, "saved.xlsx");
            Assert.True(form.SaveFile(file));
            form.Close();

            form = NewMain();
            // The second window starts with no rows and shows data only after an explicit
            // OpenFile.
            Assert.Empty(Rows(form));
            Assert.True(form.OpenFile(file));
            string[] shown = Rows(form);
            // The flag, the size and the first column width are changed just before Close, so
            // closing must persist them for the third window to restore the file, title, recent
            // list, size and width.
            AmderMain.settings.RestoreLastFile = true;
            form.Size = new System.Drawing.Size(640, 480);
            Grid(form).Columns[0].Width = 150;
            form.Close();

            AmderMain restarted = NewMain();
            Assert.Equal(shown, Rows(restarted));
            Assert.Equal("AMDER - saved.xlsx", restarted.Text);
            Assert.Equal(file, MenuItem(restarted, "&Recent files").DropDownItems[0].Text);
            Assert.Equal(new System.Drawing.Size(640, 480), restarted.Size);
            Assert.Equal(150, Grid(restarted).Columns[0].Width);
        }

        [Fact]
        public void RecentFilesKeepTheNewestAndOpenOnClick()
        {
            AmderMain form = NewMain();
            // With a limit of 2, saving three files keeps only the two newest, newest first.
            AmderMain.settings.RecentFileCount = 2;
            form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 05.csv", "missing dialogue pgno 1") });
            foreach (string name in new[] { "a.xls", "b.xlsx", "c.xlsx" })
            {
                Assert.True(form.SaveFile(Path.Combine(folder, name)));
            }
            ToolStripItemCollection recent = MenuItem(form, "&Recent files").DropDownItems;
            Assert.Equal(new[] { "c.xlsx", "b.xlsx" }, recent.Cast<ToolStripItem>().Select(item => Path.GetFileName(item.Text)));

            // Clicking the older entry reopens that file and moves it to the front of the list.
            recent[1].PerformClick();

            Assert.Equal("AMDER - b.xlsx", form.Text);
            Assert.Equal(new[] { "b.xlsx", "c.xlsx" }, AmderMain.settings.RecentFiles.Select(Path.GetFileName));
        }

        [Fact]
        public void SettingsDialogKeepsChangesOnOkOnly()
        {
            AmderMain form = NewMain();
            string file = Path.Combine(folder, "config", "AMDER", "AmderSettings.xml");
            // Cancel runs first, so its tick must reach neither memory nor the file. OK then has
            // to update both.
            foreach (DialogResult result in new[] { DialogResult.Cancel, DialogResult.OK })
            {
                // The callback ticks cbImportSong on the SettingsForm dialog and closes it with
                // the current result while the menu click has it open.
                Answering("SettingsForm", dialog =>
                {
                    ((CheckBox)dialog.Controls.Find("cbImportSong", true).Single()).Checked = true;
                    dialog.DialogResult = result;
                }, () => MenuItem(form, "S&ettings...").PerformClick());
                Assert.Equal(result == DialogResult.OK, AmderMain.settings.CountSong);
                Assert.Equal(result == DialogResult.OK, AmderSettings.Load(file).CountSong);
            }
        }
    }
}
