/*
 * xUnit tests that write workbooks with WriteExcelFile and read workbooks and CSV files back with
 * ReadExcelFile, each in its own temporary folder. Dispose deletes the folder and resets
 * AmderMain.settings, which the reader consults through ParseEpisodeNr. Test parallelisation is
 * switched off because that setting is static and shared with the window tests. Row, Entry and
 * WriteCsv are also used by MainWindowTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AMDER;
using AMDER.Classes;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AMDER.Tests
{
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets a new folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "amder-" + Guid.NewGuid().ToString("N"));

        public ExcelTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
            // One test sets LastNumericEpisode on the static settings; this keeps it from leaking
            // into the next test.
            AmderMain.settings = new AmderSettings();
        }

        public static string Row(AmderEntry e)
        {
            // One line per entry, twelve fields joined by "|". An empty Language shows as "||", as
            // in the CSV expectations below.
            return string.Join("|", e.Episode, e.Page, e.Name, e.TimecodeIN, e.TimecodeOUT, e.MQ_VO, e.MQ_Script, e.MQ_Mots,
                e.Language, e.Song, e.Reaction, e.Fixed);
        }

        public static AmderEntry Entry(int episode, int page, string name, string tcIn, string vo, bool isFixed)
        {
            // Only episode, page, name, TC IN, MQ VO and Fixed vary between entries. The rest is
            // fixed: TC OUT "1 2 3", MQ Script "n", Song "y", Language "EN".
            return new AmderEntry
            {
                Episode = episode, Page = page, Name = name, TimecodeIN = new AmderTimecode(tcIn), TimecodeOUT = new AmderTimecode("1 2 3"),
                MQ_VO = new AmderTristate(vo), MQ_Script = new AmderTristate("n"), Song = new AmderTristate("y"), Language = "EN", Fixed = isFixed
            };
        }

        public static string WriteCsv(string folder, string name, params string[] texts)
        {
            string file = Path.Combine(folder, name);
            // After the header, text i becomes row ID i+1 with TC IN "00:01:0i:03", TC OUT
            // "00:01:0i:20" and character "Actori". For i = 1 that is
            // 2,"00:01:01:03","00:01:01:20","Actor1". From i = 10 on the minutes field grows to
            // three digits.
            File.WriteAllLines(file, new[] { "\"ID\",\"TC IN\",\"TC OUT\",\"CHARACTER\",\"DIALOGUE\"" }
                .Concat(texts.Select((text, i) => (i + 1) + ",\"00:01:0" + i + ":03\",\"00:01:0" + i + ":20\",\"Actor" + i + "\",\"" + text + "\"")));
            return file;
        }

        [Theory]
        [InlineData(".xlsx")]
        [InlineData(".xls")]
        public void WrittenWorkbookReadsBackTheSameEntries(string extension)
        {
            AmderList list = new AmderList
            {
                Entry(101, 4, "Anna", "1 2 3 4", "y", true),
                Entry(102, 7, "Bob", "12 , 30 , 05", "n", false),
                Entry(101, 5, "Bob", "2 3 4", "-", false),
            };
            var titles = new Dictionary<int, string> { { 101, "Show 101" }, { 102, "Show 102" } };
            string file = Path.Combine(folder, "episodes" + extension);

            Assert.True(WriteExcelFile.WriteExcelData(list, file, titles));

            // Prefilled with stale values; the asserts expect only what the file holds to remain.
            var episodes = new Dictionary<int, string> { { 9, "old" } };
            var actors = new List<string> { "old" };
            bool ok;
            AmderList read = ReadExcelFile.ReadExcelData(file, episodes, actors, out ok, new AmderSettings());

            Assert.True(ok);
            // Read back as episode 101 page 4, 101 page 5, then 102 page 7, not in the order
            // written.
            Assert.Equal(new[] { list[0], list[2], list[1] }.Select(Row), read.Select(Row));
            Assert.Equal(titles, episodes);
            // Bob has two entries but is listed once.
            Assert.Equal(new[] { "Anna", "Bob" }, actors);
        }

        private static HSSFWorkbook OpenXls(string file)
        {
            // The stream is closed once the workbook is loaded, so the same file can be
            // overwritten below.
            using (FileStream stream = File.OpenRead(file))
            {
                return new HSSFWorkbook(stream);
            }
        }

        [Fact]
        public void XlsReadPassesRowsWithoutTheFirstColumnAndRefusesWorkbooksWithoutSummary()
        {
            AmderList list = new AmderList { Entry(5, 1, "Anna", "1 2 3", "y", false) };
            string file = Path.Combine(folder, "noted.xls");
            Assert.True(WriteExcelFile.WriteExcelData(list, file, new Dictionary<int, string> { { 5, "Show 05" } }));
            HSSFWorkbook workbook = OpenXls(file);
            ISheet sheet = workbook.GetSheetAt(0);
            // Adds a row with only a note in its first cell after the last entry row; the read
            // must still yield exactly the written entry.
            sheet.CreateRow(sheet.LastRowNum + 1).CreateCell(0).SetCellValue("note");
            using (FileStream stream = File.Create(file))
            {
                workbook.Write(stream);
            }
            bool ok;

            AmderList read = ReadExcelFile.ReadExcelData(file, new Dictionary<int, string>(), new List<string>(), out ok, new AmderSettings());
            Assert.True(ok);
            Assert.Equal(list.Select(Row), read.Select(Row));

            workbook = new HSSFWorkbook();
            // Holds only "EPISODE" at zero-based row 2, column 2 (C3). The read must fail, showing
            // a message box that Answering closes.
            workbook.CreateSheet("data").CreateRow(2).CreateCell(2).SetCellValue("EPISODE");
            using (FileStream stream = File.Create(file))
            {
                workbook.Write(stream);
            }
            WindowTest.Answering("MessageBox", box => box.Close(),
                () => ReadExcelFile.ReadExcelData(file, new Dictionary<int, string>(), new List<string>(), out ok, new AmderSettings()));
            Assert.False(ok);
        }

        [Fact]
        public void XlsMarksOnlyNegativeChecksRedAsXlsxDoes()
        {
            string file = Path.Combine(folder, "marks.xls");
            Assert.True(WriteExcelFile.WriteExcelData(new AmderList { Entry(5, 1, "Anna", "1 2 3", "y", true), Entry(5, 2, "Bob", "1 2 3", "n", false) },
                file, new Dictionary<int, string> { { 5, "Show 05" } }));
            HSSFWorkbook workbook = OpenXls(file);

            // rows 4 and 5: MQ VO, MQ SCRIPT, MQ MOTS and FIXED
            var marks = new[] { 4, 5 }.SelectMany(row => new[] { 7, 8, 9, 13 }.Select(column => workbook.GetSheetAt(0).GetRow(row).GetCell(column)))
                .Select(cell => cell.StringCellValue + (cell.CellStyle.GetFont(workbook).Color == HSSFColor.Red.Index ? " red" : ""));
            // Anna (VO y, Script n, Fixed true) gives P, red O, empty Mots, P. Bob (VO n, Script
            // n, Fixed false) gives red O three times with an empty Mots. Only the O marks are
            // red.
            Assert.Equal(new[] { "P", "O red", "", "P", "O red", "O red", "", "O red" }, marks);
        }

        [Fact]
        public void CsvImportTakesMissingDialogueLinesAndSongsWhenCounted()
        {
            // Text 0 has no marker. Texts 1 and 3 are missing-dialogue lines with pages 12 and 7.
            // Text 2 is a song line with page 4.
            string file = WriteCsv(folder, "Show_S01E23.csv", "Hello there", "missing dialogue pgno 12", "(song pgno 4)", "Missed dialog! pgno-7");
            var episodes = new Dictionary<int, string>();
            var actors = new List<string>();
            bool ok;

            AmderList read = ReadExcelFile.ReadExcelData(file, episodes, actors, out ok, new AmderSettings());
            Assert.True(ok);
            // Episode 1 comes from the first digit run "01" of "Show_S01E23"; the song line is
            // left out under default settings.
            Assert.Equal(new[] { "1|12|Actor1|01 , 01 , 03|01 , 01 , 20|-|-|-||-|-|False", "1|7|Actor3|01 , 03 , 03|01 , 03 , 20|-|-|-||-|-|False" },
                read.Select(Row));

            // The episode number follows the static settings read by ParseEpisodeNr, while
            // CountSong follows the object passed to the reader.
            AmderMain.settings.LastNumericEpisode = true;
            AmderSettings settings = new AmderSettings { CountSong = true };
            read = ReadExcelFile.ReadExcelData(file, episodes, actors, out ok, settings);
            Assert.Equal(new[] { 12, 4, 7 }, read.Select(e => e.Page));
            Assert.Equal(new[] { "-", "Yes", "-" }, read.Select(e => e.Song.ToString()));
            Assert.Equal(new[] { 23, 23, 23 }, read.Select(e => e.Episode));
            // The title stored for the episode is the file name without its extension.
            Assert.Equal(new Dictionary<int, string> { { 23, "Show_S01E23" } }, episodes);
            // Actor0 has no taken line and is not listed; Actor2 is listed now that its song
            // counts.
            Assert.Equal(new[] { "Actor1", "Actor2", "Actor3" }, actors);
        }
    }
}
