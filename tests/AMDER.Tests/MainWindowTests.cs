/*
 * Tests that drive real AmderMain windows. WindowTest gives each test a temporary folder and
 * points XDG_CONFIG_HOME into it, so on Unix the form's settings file lands there. It disposes
 * every open form and resets the static settings afterwards. NewMain shows a window and pumps
 * messages, Rows reads the grid as text, and Answering closes message boxes that would otherwise
 * block a test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AMDER;
using AMDER.Classes;
using Xunit;

namespace AMDER.Tests
{
    /// <summary>
    /// a temporary folder, also for the settings file, and the forms that the tests open
    /// </summary>
    public abstract class WindowTest : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "amder-" + Guid.NewGuid().ToString("N"));

        protected WindowTest()
        {
            Directory.CreateDirectory(folder);
            // Must run before any AmderMain is built, because the form computes its settings path
            // in a field initialiser.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
        }

        public void Dispose()
        {
            // Copied with ToList, because disposing a form removes it from OpenForms while the
            // loop runs.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            Directory.Delete(folder, true);
            AmderMain.settings = new AmderSettings();
        }

        public static AmderMain NewMain()
        {
            AmderMain form = new AmderMain();
            form.Show();
            // Lets pending window messages be handled before the test reads the grid.
            Application.DoEvents();
            return form;
        }

        public static DataGridView Grid(Form form)
        {
            return form.Controls.OfType<DataGridView>().Single();
        }

        public static string[] Rows(Form form)
        {
            // One string per grid row: each cell's formatted value, in column order, joined by
            // "|". This is not the field order Row uses.
            return Grid(form).Rows.Cast<DataGridViewRow>()
                .Select(row => string.Join("|", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.FormattedValue))).ToArray();
        }

        /// <summary>
        /// runs action while a timer hands each open form whose type name holds typeName to answer
        /// </summary>
        public static void Answering(string typeName, Action<Form> answer, Action action)
        {
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped. A modal
            // message box pumps its own loop, so the tick fires while action is blocked inside it.
            // Each tick answers every matching open form.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains(typeName)).ToList())
                    {
                        answer(dialog);
                    }
                };
                timer.Start();
                action();
            }
        }
    }

    public class MainWindowTests : WindowTest
    {
        [Fact]
        public void ImportShowsTheMissingLinesOfAllChosenFiles()
        {
            AmderMain form = NewMain();
            // Set after NewMain, because the constructor reloads the settings.
            AmderMain.settings.CountSong = true;
            string anna = ExcelTests.WriteCsv(folder, "Show 05 Anna.csv", "missing dialogue pgno 3", "Hi");
            string bob = ExcelTests.WriteCsv(folder, "Show 05 Bob.csv", "nothing", "(song pgno 4)");

            form.ImportCsv(new[] { anna, bob });

            // "Hi" and "nothing" carry no marker, so each file gives one row: Actor0 page 3 and
            // Actor1's song page 4, both episode 5.
            Assert.Equal(new[] { "Actor0|3|5|01 , 00 , 03|01 , 00 , 20|-|-|-|-|-||False",
                "Actor1|4|5|01 , 01 , 03|01 , 01 , 20|-|-|-|Yes|-||False" }, Rows(form));
            // An import sets no current file.
            Assert.Equal("AMDER", form.Text);
        }

        [Fact]
        public void BatchImportTakesTheFolderFilesOfTheSameEpisode()
        {
            AmderMain form = NewMain();
            // Set after NewMain, because the constructor reloads the settings.
            AmderMain.settings.BatchProcessCsv = true;
            string anna = ExcelTests.WriteCsv(folder, "Show 05 Anna.csv", "missing dialogue pgno 1");
            ExcelTests.WriteCsv(folder, "Show 05 Bob.csv", "missing dialogue pgno 2");
            ExcelTests.WriteCsv(folder, "Show 06 Carl.csv", "missing dialogue pgno 3");

            form.ImportCsv(new[] { anna });

            // Skip(1).Take(2) keeps page and episode. Rows are sorted because the folder order of
            // Bob's file is not fixed. Carl's episode 06 is left out.
            Assert.Equal(new[] { "1|5", "2|5" }, Rows(form).Select(row => string.Join("|", row.Split('|').Skip(1).Take(2))).OrderBy(row => row));
        }

        [Fact]
        public void GridEditsParseTimecodesAndTristates()
        {
            AmderMain form = NewMain();
            form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 05.csv", "missing dialogue pgno 1") });
            DataGridView grid = Grid(form);
            AmderEntry entry = (AmderEntry)grid.Rows[0].DataBoundItem;

            // Each edit goes through the editing control; EndEdit returns true only if the text
            // was converted into the cell's type.
            foreach (var edit in new[] { Tuple.Create("TimecodeIN", "1 2 3"), Tuple.Create("MQ_Script", "y"), Tuple.Create("Language", "DE") })
            {
                grid.CurrentCell = grid.Rows[0].Cells[edit.Item1];
                grid.BeginEdit(true);
                grid.EditingControl.Text = edit.Item2;
                Assert.True(grid.EndEdit());
            }

            // "1 2 3" went through ParseConverter into AmderTimecode.Parse.
            Assert.Equal("01 , 02 , 03", entry.TimecodeIN.ToString());
            Assert.Equal("Yes", entry.MQ_Script.ToString());
            Assert.Equal("DE", entry.Language);
        }

        [Theory]
        [InlineData("saved.xlsx")]
        [InlineData("saved.xls")]
        public void SavedWorkbookOpensWithTheSameRows(string name)
        {
            AmderMain form = NewMain();
            AmderMain.settings.CountSong = true;
            // "(song)" has no page but is still taken, since CountSong is on; the assert below
            // expects two rows.
            form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 05.csv", "missing dialogue pgno 1", "(song)") });
            string file = Path.Combine(folder, name);

            Assert.True(form.SaveFile(file));
            Assert.Equal("AMDER - " + name, form.Text);

            AmderMain opened = NewMain();
            Assert.True(opened.OpenFile(file));
            Assert.Equal(Rows(form), Rows(opened));
            // Reopening in a second window must give the same two rows.
            Assert.Equal(2, Rows(opened).Length);
        }

        [Fact]
        public void FileOfAnotherProgramLeavesTheShownList()
        {
            AmderMain form = NewMain();
            form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 05.csv", "missing dialogue pgno 1") });
            string[] shown = Rows(form);
            string other = Path.Combine(folder, "other.xlsx");
            using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(new FileInfo(other)))
            {
                package.Workbook.Worksheets.Add("data").Cells["C3"].Value = "EPISODE";
                package.Save();
            }

            // other.xlsx holds only "EPISODE" in C3, so the open fails behind a message box.
            Answering("MessageBox", box => box.Close(), () => Assert.False(form.OpenFile(other)));

            Assert.Equal(shown, Rows(form));
            string saved = Path.Combine(folder, "saved.xlsx");
            // The kept list must still save and reopen unchanged.
            Assert.True(form.SaveFile(saved));
            Assert.True(form.OpenFile(saved));
            Assert.Equal(shown, Rows(form));
        }

        [Fact]
        public void FailedImportKeepsTheShownListAndANewImportReplacesItWhileARowIsCurrent()
        {
            AmderMain form = NewMain();
            form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 05.csv", "missing dialogue pgno 1", "missing dialogue pgno 2", "missing dialogue pgno 3") });
            string[] shown = Rows(form);
            DataGridView grid = Grid(form);
            // The current row is set to the last of three rows.
            grid.CurrentCell = grid.Rows[2].Cells[0];
            string saved = Path.Combine(folder, "saved.xlsx");

            Answering("MessageBox", box => box.Close(), () =>
            {
                // "Hello" has no marker, so nothing is read and the three rows stay.
                form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 06.csv", "Hello") });
                Assert.Equal(shown, Rows(form));
                Assert.True(form.SaveFile(saved));
                Assert.True(form.OpenFile(saved));
            });
            Assert.Equal(shown, Rows(form));

            grid.CurrentCell = grid.Rows[2].Cells[0];
            // Replaces three rows with one while row 2 is current; ShowList's position reset keeps
            // the grid valid.
            form.ImportCsv(new[] { ExcelTests.WriteCsv(folder, "Show 07.csv", "missing dialogue pgno 4") });
            Assert.Single(Rows(form));
        }
    
        /// <summary>
        /// the window's state once the window manager has carried out a change (at most 5 seconds)
        /// </summary>
        private static FormWindowState AfterWindowManager(Form form)
        {
            FormWindowState state = form.WindowState;
            // Stops as soon as the state changes from where it started, or after 50 waits of 100
            // ms.
            for (int wait = 0; wait < 50 && form.WindowState == state; wait++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            return form.WindowState;
        }

        [Fact]
        public void ShowMeMessageRestoresTheMinimisedWindow()
        {
            AmderMain form = NewMain();
            form.WindowState = FormWindowState.Minimized;
            Assert.Equal(FormWindowState.Minimized, AfterWindowManager(form));
            // The WM_SHOWME value and the protected WndProc are both reached through reflection.
            int showMe = (int)typeof(AmderMain).Assembly.GetType("AMDER.Classes.NativeMethods").GetField("WM_SHOWME").GetValue(null);

            typeof(AmderMain).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { Message.Create(form.Handle, showMe, IntPtr.Zero, IntPtr.Zero) });

            Assert.Equal(FormWindowState.Normal, AfterWindowManager(form));
        }
    }
}
