/*
 * Reads dialogue entries from an .xlsx, .xls or .csv file into an AmderList, picking a reader by
 * extension. Each branch checks the file with ReadableCurrentFile and then, unless noReset is set,
 * clears the caller's episode and actor collections, which fill again as rows are read. The
 * workbook readers accept only files whose document properties carry the application's author and
 * title. They find an episode title row and a DataHeaders header row in column C, then read each
 * following row as an entry until three empty rows. The CSV reader keeps only rows whose remark
 * column flags missing dialogue or, optionally, a song.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AMDER.Classes
{
    /// <summary>
    /// This class reads the XLS/XLSX/CSV contents.
    /// </summary>
    public static class ReadExcelFile
    {
        /// <summary>
        /// Shown whenever a supported file is read but yields no entry, including a workbook whose
        /// properties fail the header check.
        /// </summary>
        public static String INVALID_FILECONTENT = "Content of the selected file isn't recognized as valid data for AMDER.";
        /// <summary>
        /// Optional page marker appended to both patterns: any of the letters p, g, n, o in that
        /// order, then an optional dash, then digits, all of them optional. So "pg 12", "no-3",
        /// "12" and nothing at all each match.
        /// </summary>
        private static string PAGE_NO_REGEX = @"\s*((p?g?n?o?)\s*-?\s*(\d*))?";
        /// <summary>
        /// Matches a whole cell such as "missing dialogue", "Missed dialogs!" or "mis dialog pg 4".
        /// The Regex built from this pattern ignores case.
        /// </summary>
        public static string MISSING_DIALOG_REGEX = @"^\s*(miss?)((ing)|(ed))?\s*(dialog)(ue)?s?\s*\!*" + PAGE_NO_REGEX + @"\s*$";
        /// <summary>
        /// Matches a whole cell that is a bracketed song note, such as "(song)", "(Song...)" or
        /// "(song 12)".
        /// </summary>
        public static string SONG_REGEX = @"^\s*\(song\s*\.*" + PAGE_NO_REGEX + @"\s*\.*\)\s*$";

		/// <summary>
		/// This method reads XLS/XLSX/CSV contents of a file into the return list.
		/// </summary>
		/// <param name="filename">fully qualified filename, a XLS/XLSX/CSV file</param>
		/// <param name="episodeList">a list of encountered episodes, by number and name.</param>
		/// <param name="actorList">a list of encountered actors in the episode.</param>
		/// <param name="result">will contain true if successful, otherwise false</param>
		/// <param name="settings">application settings</param>
		/// <param name="noReset">if true, do not reset the episodeList and actorList data</param>
		/// <param name="aList">For cumulative reads, this list will already have data read</param>
		/// <returns>the resulting AmderList object, likely empty if no success or no suitable data</returns>
		public static AmderList ReadExcelData( string filename, IDictionary<int,string> episodeList, List<string> actorList, out bool result, AmderSettings settings, bool noReset=false, AmderList aList=null) {
			// Entries from an earlier read are copied into a new list, so a cumulative read
			// appends to them without changing aList itself.
			AmderList amderList = new AmderList();
			if (aList != null) {
				amderList.AddRange(aList);
			}
			// Set to true only when this file yields at least one entry; entries carried over from
			// aList do not count.
			result = false;
            // A null, empty or non-existent filename returns the copied list without any message.
            if (!String.IsNullOrEmpty(filename)) {
                System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                if (fi.Exists) {
                    // Zero-based position of the first cell scanned, C3. The NPOI branch uses it
                    // as is, and the EPPlus branch adds one for its one-based cells.
                    int ROW = 2;
                    int COL = 2;
                    if (fi.Extension.ToLower().Equals(".xlsx")) {
                        // XLSX file
                        bool readToContinue = ReadableCurrentFile(filename);
                        if (readToContinue) {
                            // Lists are cleared only after the file proved readable, so cancelling
                            // the retry dialog keeps the caller's data.
                            if (!noReset) {
                                // reset lists
                                episodeList.Clear();
                                actorList.Clear();
                            }
                            using( OfficeOpenXml.ExcelPackage xlsxPackage = new OfficeOpenXml.ExcelPackage(fi)) {
                                // check if correct AMDER xlsx file
                                if (ValidXLSXHeaderInfo(xlsxPackage)) {
                                    // read first worksheet
                                    OfficeOpenXml.ExcelWorksheet worksheet = xlsxPackage.Workbook.Worksheets[1];
                                    // excel row/column start at 1, not zero
                                    int row = ROW + 1;
                                    int column = COL + 1;
                                    int emptyRows = 0;
                                    string epName = "";
                                    bool dataSection = false;
                                    // Scanning stops after three consecutive rows with nothing in
                                    // column C, and any value resets the counter. An empty row
                                    // also closes the data section, so entries after it are read
                                    // only once another header row appears.
                                    while (emptyRows < 3) {
                                        object cellValue = worksheet.Cells[row, column].Value;
                                        if (cellValue != null) {
                                            emptyRows = 0;
                                            if (dataSection) {
                                                AmderEntry ae = new AmderEntry();
                                                int offsetColumn = 0;

                                                // Data rows hold twelve columns from C: episode,
                                                // page, name, timecode in, timecode out, MQ_VO,
                                                // MQ_Script, MQ_Mots, language, song, reaction and
                                                // fixed. Episode and page must be numeric cells,
                                                // because EPPlus hands numbers back as double and
                                                // the unboxing cast fails on text or blanks.
                                                ae.Episode = Convert.ToInt32((double)worksheet.Cells[row, column + offsetColumn].Value);
                                                // The episode name comes from the latest title row.
                                                // Only the first name seen for an episode number is
                                                // kept, and nothing is added before any title row
                                                // has been read.
                                                if (!episodeList.ContainsKey(ae.Episode) && !epName.Equals(String.Empty)) {
                                                    episodeList.Add(ae.Episode, epName);
                                                }
                                                offsetColumn++;
                                                ae.Page = Convert.ToInt32((double)worksheet.Cells[row, column + offsetColumn].Value);

                                                offsetColumn++;
                                                ae.Name = (string)worksheet.Cells[row, column + offsetColumn].Value;
                                                // Each actor name is added once, in order of first
                                                // appearance.
                                                if (!actorList.Contains(ae.Name)) {
                                                    actorList.Add(ae.Name);
                                                }

                                                offsetColumn++;
                                                // Timecode cells must hold text, which SetTimecode
                                                // splits into its comma-separated fields.
                                                ae.TimecodeIN = new AmderTimecode((string)worksheet.Cells[row, column + offsetColumn].Value);
                                                offsetColumn++;
                                                ae.TimecodeOUT = new AmderTimecode((string)worksheet.Cells[row, column + offsetColumn].Value);

                                                offsetColumn++;
                                                // Flag cells hold the letters "P" or "O". ParseBack
                                                // turns them into "Yes", "No" or "-", which the
                                                // constructor accepts as is.
                                                String tristateString = ((string)worksheet.Cells[row, column + offsetColumn].Value);
                                                ae.MQ_VO = new AmderTristate(AmderTristate.ParseBack(tristateString));
                                                offsetColumn++;
                                                tristateString = ((string)worksheet.Cells[row, column + offsetColumn].Value);
                                                ae.MQ_Script = new AmderTristate(AmderTristate.ParseBack(tristateString));
                                                offsetColumn++;
                                                tristateString = ((string)worksheet.Cells[row, column + offsetColumn].Value);
                                                ae.MQ_Mots = new AmderTristate(AmderTristate.ParseBack(tristateString));

                                                offsetColumn++;
                                                ae.Language = ((string)worksheet.Cells[row, column + offsetColumn].Value);

                                                offsetColumn++;
                                                tristateString = ((string)worksheet.Cells[row, column + offsetColumn].Value);
                                                ae.Song = new AmderTristate(AmderTristate.ParseBack(tristateString));
                                                offsetColumn++;
                                                tristateString = ((string)worksheet.Cells[row, column + offsetColumn].Value);
                                                ae.Reaction = new AmderTristate(AmderTristate.ParseBack(tristateString));

                                                offsetColumn++;
                                                tristateString = ((string)worksheet.Cells[row, column + offsetColumn].Value);
                                                // Fixed is true only for a "P" cell, because only
                                                // that letter makes ParseBack return "Yes".
                                                ae.Fixed = AmderTristate.ParseBack(tristateString).StartsWith("Y");

                                                amderList.Add( ae );
                                                result = true;
                                            } else {
                                                // Outside a data section, a row whose column C
                                                // equals EPISODE_TITLE supplies the episode name
                                                // from column D.
                                                if (cellValue.GetType() == typeof(string) && cellValue.Equals(WriteExcelFile.EPISODE_TITLE)) {
                                                    int offsetColumn = 1;
                                                    epName = (string)worksheet.Cells[row, column + offsetColumn].Value;
                                                }
                                                // A header row starts a data section only when every
                                                // cell across it matches DataHeaders in order. All
                                                // comparisons are made, even after one has failed.
                                                if (cellValue.GetType() == typeof(string) && cellValue.Equals(WriteExcelFile.DataHeaders[0])) {
                                                    bool sectionStart = true;
                                                    for (int count = 1; count < WriteExcelFile.DataHeaders.Count; count++) {
                                                        sectionStart &= ((string)worksheet.Cells[row, column + count].Value).Equals(WriteExcelFile.DataHeaders[count]);
                                                    }
                                                    if (sectionStart) {
                                                        dataSection = true;
                                                    }
                                                }
                                            }
                                        } else {
                                            emptyRows++;
                                            dataSection = false;
                                        }
                                        row++;
                                    }
                                }
                            }
                            // Also reached when the header check fails, so a workbook from
                            // elsewhere gets the same warning as one without data rows.
                            if (!result) {
                                MessageBox.Show(ReadExcelFile.INVALID_FILECONTENT, "Content error",
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning );
                            }
                        }
                    } else if (fi.Extension.ToLower().Equals(".xls")) {
                        // XLS file
                        bool readToContinue = ReadableCurrentFile(filename);
                        if (readToContinue) {
                            if (!noReset) {
                                // reset lists
                                episodeList.Clear();
                                actorList.Clear();
                            }
                            // The workbook is built from a read-only stream of the file.
                            using (NPOI.HSSF.UserModel.HSSFWorkbook xlsPackage = new NPOI.HSSF.UserModel.HSSFWorkbook(fi.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read), true)) {
                                // check if correct AMDER xls file
                                if (ValidXLSHeaderInfo(xlsPackage)) {
                                    // read first worksheet
                                    NPOI.SS.UserModel.ISheet worksheet = xlsPackage.GetSheetAt(0);
                                    // Same starting cell C3, used zero-based as NPOI expects.
                                    int row = ROW;
                                    int column = COL;
                                    int emptyRows = 0;
                                    string epName = "";
                                    bool dataSection = false;
                                    // GetRow gives null for rows that were never written, and
                                    // those rows count as empty below.
                                    NPOI.SS.UserModel.IRow excelRow = worksheet.GetRow(row);
                                    while (emptyRows < 3) {
                                        if (excelRow != null) {
                                            NPOI.SS.UserModel.ICell cell = excelRow.GetCell(column);
                                            double? cellValueDouble = null;
                                            string cellValueString = null;
                                            // Only numeric and text cells count as content. Blank,
                                            // formula and boolean cells count as empty, and so
                                            // does a missing cell, whose null CellType matches no
                                            // case.
                                            switch (cell?.CellType) {
                                                case NPOI.SS.UserModel.CellType.Numeric:
                                                    cellValueDouble = cell.NumericCellValue;
                                                    break;
                                                case NPOI.SS.UserModel.CellType.String:
                                                    cellValueString = cell.StringCellValue;
                                                    break;
                                            }

                                            if (cellValueDouble != null || cellValueString != null) {
                                                // ok
                                                emptyRows = 0;
                                                if (dataSection) {
                                                    AmderEntry ae = new AmderEntry();
                                                    int offsetColumn = 0;

                                                    // Uses the same twelve-column order as the XLSX
                                                    // reader, read through NPOI's typed accessors, so
                                                    // episode and page must be numeric cells and the
                                                    // rest text.
                                                    ae.Episode = Convert.ToInt32( excelRow.GetCell(column + offsetColumn).NumericCellValue);
                                                    if (!episodeList.ContainsKey(ae.Episode) && !epName.Equals(String.Empty)) {
                                                        episodeList.Add(ae.Episode, epName);
                                                    }
                                                    offsetColumn++;
                                                    ae.Page = Convert.ToInt32( excelRow.GetCell(column + offsetColumn).NumericCellValue);

                                                    offsetColumn++;
                                                    ae.Name = excelRow.GetCell(column + offsetColumn).StringCellValue;
                                                    if (!actorList.Contains(ae.Name)) {
                                                        actorList.Add(ae.Name);
                                                    }

                                                    offsetColumn++;
                                                    ae.TimecodeIN = new AmderTimecode(excelRow.GetCell(column + offsetColumn).StringCellValue);
                                                    offsetColumn++;
                                                    ae.TimecodeOUT = new AmderTimecode(excelRow.GetCell(column + offsetColumn).StringCellValue);

                                                    offsetColumn++;
                                                    string tristateString = excelRow.GetCell(column + offsetColumn).StringCellValue;
                                                    ae.MQ_VO = new AmderTristate(AmderTristate.ParseBack(tristateString));
                                                    offsetColumn++;
                                                    tristateString = excelRow.GetCell(column + offsetColumn).StringCellValue;
                                                    ae.MQ_Script = new AmderTristate(AmderTristate.ParseBack(tristateString));
                                                    offsetColumn++;
                                                    tristateString = excelRow.GetCell(column + offsetColumn).StringCellValue;
                                                    ae.MQ_Mots = new AmderTristate(AmderTristate.ParseBack(tristateString));

                                                    offsetColumn++;
                                                    ae.Language = (excelRow.GetCell(column + offsetColumn).StringCellValue);

                                                    offsetColumn++;
                                                    tristateString = excelRow.GetCell(column + offsetColumn).StringCellValue;
                                                    ae.Song = new AmderTristate(AmderTristate.ParseBack(tristateString));
                                                    offsetColumn++;
                                                    tristateString = excelRow.GetCell(column + offsetColumn).StringCellValue;
                                                    ae.Reaction = new AmderTristate(AmderTristate.ParseBack(tristateString));

                                                    offsetColumn++;
                                                    tristateString = (excelRow.GetCell(column + offsetColumn).StringCellValue);
                                                    ae.Fixed = AmderTristate.ParseBack(tristateString).StartsWith("Y");

                                                    amderList.Add( ae );
                                                    result = true;
                                                } else {
                                                    // Title and header rows are recognised exactly as in
                                                    // the XLSX reader.
                                                    if (cellValueString != null && cellValueString.Equals(WriteExcelFile.EPISODE_TITLE)) {
                                                        int offsetColumn = 1;
                                                        epName = (excelRow.GetCell(column + offsetColumn).StringCellValue);
                                                    }
                                                    if (cellValueString != null && cellValueString.Equals(WriteExcelFile.DataHeaders[0])) {
                                                        bool sectionStart = true;
                                                        for (int count = 1; count < WriteExcelFile.DataHeaders.Count; count++) {
                                                            sectionStart &= (excelRow.GetCell(column + count).StringCellValue).Equals(WriteExcelFile.DataHeaders[count]);
                                                        }
                                                        if (sectionStart) {
                                                            dataSection = true;
                                                        }
                                                    }
                                                }
                                            } else {
                                                emptyRows++;
                                                dataSection = false;
                                            }
                                        } else {
                                            // A row with no cells at all counts as empty and
                                            // closes the data section, just like a blank column C.
                                            emptyRows++;
                                            dataSection = false;
                                        }
                                        row++;
                                        excelRow = worksheet.GetRow(row);
                                    }
                                }
                            }
                            if (!result) {
                                MessageBox.Show(ReadExcelFile.INVALID_FILECONTENT, "Content error",
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning );
                            }
                        }
                    } else if (fi.Extension.ToLower().Equals(".csv")) {
                        // CSV file
                        bool readToContinue = ReadableCurrentFile(filename);
                        if (readToContinue) {
                            if (!noReset) {
                                // reset lists
                                episodeList.Clear();
                                actorList.Clear();
                            }
                            // load the CSV into an in-memory XLSX worksheet
                            using (OfficeOpenXml.ExcelPackage xlsxPackage = new OfficeOpenXml.ExcelPackage()) {
                                OfficeOpenXml.ExcelWorksheet xlsxWorksheet = xlsxPackage.Workbook.Worksheets.Add("csv");
                                OfficeOpenXml.ExcelTextFormat format = new OfficeOpenXml.ExcelTextFormat();
                                format.TextQualifier = '"';
                                format.SkipLinesBeginning = 1;
                                format.EOL = "\n"; // read first with most common, then reader catches the rest
                                try {
                                    xlsxWorksheet.Cells["A1"].LoadFromText(new System.IO.FileInfo(filename), format, OfficeOpenXml.Table.TableStyles.Medium27, false);
                                } catch ( Exception exe ) {
                                    // An error mentioning a delimiter is treated as bad quoting
                                    // and ends the read. Any other error is taken as a line-ending
                                    // mismatch, and the load is retried once with "\r\n".
                                    if( exe.Message.Contains("delimiter")) {       // quoted inside wrongly
                                        MessageBox.Show( "File contains too many quotes, wrongly edited?",
                                                         "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                                        readToContinue = false;
                                    } else {                                       // wrong line ending
                                        format.EOL = "\r\n";
                                        try {
                                            xlsxWorksheet.Cells["A1"].LoadFromText(new System.IO.FileInfo(filename), format, OfficeOpenXml.Table.TableStyles.Medium27, false);
                                        } catch( Exception ) {                     // both line endings failed
                                            readToContinue = false;
                                        }
                                    }
                                }
                                // Rows and columns are one-based here. The skipped first line is
                                // not in the worksheet, so row 1 is the first data line.
                                if( readToContinue ) {
                                    int row = 1; // starting row
                                    int column = 1;
                                    int emptyRowCount = 0;
                                    string epNoStr = "";
                                    int epNo = 0;

									// The whole CSV belongs to one episode, whose number
									// AmderMain.ParseEpisodeNr takes from the file name without
									// its extension; that name is stored as the episode title. If
									// no number parses, epNo stays 0, nothing is added to
									// episodeList, and every entry gets episode 0.
									if (!epNoStr.Equals(fi.Name)) {
										epNoStr = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
										string epn = AmderMain.ParseEpisodeNr(epNoStr);
										Int32.TryParse(epn, out epNo);
										if (epNo != 0 && !episodeList.ContainsKey(epNo)) {
											episodeList.Add(epNo, epNoStr);
										}
									}

									// Both patterns are compiled once per file and ignore case.
									Regex missDiagRegex = new Regex(MISSING_DIALOG_REGEX, RegexOptions.IgnoreCase);
                                    Regex songRegex = new Regex(SONG_REGEX, RegexOptions.IgnoreCase);

                                    // Column E holds the remark that decides whether a row becomes
                                    // an entry, and three consecutive rows with it empty end the
                                    // loop. Skipped rows still advance row, because continue runs
                                    // the for increment.
                                    for (; emptyRowCount < 3; row++) {
                                        // CSVs are always for specific actor, Name column is extra ( +4 for script page column )
										column = 5;
                                        string cellValue = (string)xlsxWorksheet.Cells[row, column].Value;
                                        if (cellValue != null) {
                                            emptyRowCount = 0;
                                            bool isSongLine = false;
											// A row is kept when its remark matches the
											// missing-dialogue pattern or, with settings.CountSong
											// on, the song pattern; the assignment in the inner
											// test records which case applied. Other non-empty
											// remarks still reset the empty-row count.
											if (!missDiagRegex.IsMatch(cellValue)) {
												if (!settings.CountSong) {
													continue;
												} else {
													if ( !(isSongLine = songRegex.IsMatch(cellValue))) {
														continue;
													}
												}
											}
											int scriptPage = 0;
											// The page number is read from the remark with the
											// same helper used for episode numbers. If it yields
											// no number, the page stays 0.
											string scNo = AmderMain.ParseEpisodeNr(cellValue);
											Int32.TryParse(scNo, out scriptPage);
											column = 1;
											AmderEntry ae = new AmderEntry();
											ae.Page = scriptPage;
											// Set as soon as one row passes the filter, before its
											// other cells are read.
											result = true;
											ae.Episode = epNo;

											// Columns B, C and D hold timecode in, timecode out
											// and name, and column A is not read. Colons become
											// commas so that SetTimecode can split the value:
											// "01:02:03" gives 1 minute, 2 seconds and 3
											// hundredths.
											column++;
											cellValue = (string)xlsxWorksheet.Cells[row, column].Value;
											ae.TimecodeIN = new AmderTimecode(cellValue.Replace(":", ","));
											column++;
											cellValue = (string)xlsxWorksheet.Cells[row, column].Value;
											ae.TimecodeOUT = new AmderTimecode(cellValue.Replace(":", ","));
											column++;
											cellValue = (string)xlsxWorksheet.Cells[row, column].Value;
											ae.Name = cellValue;
											if (!actorList.Contains(ae.Name)) {
												actorList.Add(ae.Name);
											}
											// Song lines get "Yes" and other lines "-". The
											// remaining flags keep their "-" defaults, Language
											// stays null and Fixed stays false.
											ae.Song = new AmderTristate(isSongLine ? "y" : "-");
											amderList.Add(ae);
                                        }
                                        else {
                                            emptyRowCount++;
                                        }
                                    }
                                }
                            }
                        }
                        // This warning sits outside the readability check, so it also appears
                        // after a cancelled retry or after the quoting-error dialog.
                        if (!result) {
                            MessageBox.Show(ReadExcelFile.INVALID_FILECONTENT, "Content error",
                                            MessageBoxButtons.OK, MessageBoxIcon.Warning );
                        }
                    } else {
                        // unknown file type
						MessageBox.Show("Unsupported filetype, MS Excel .xls (v'97..v2003) and .xlsx (v2007..v2010), and .csv files are supported.", 
							"File error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
					}
                }
            }
            // Always a list, holding at least the entries copied from aList.
            return amderList;
        }

        /// <summary>
        /// Check if the given XLSX was made by this application
        /// </summary>
        /// <param name="xlsxPackage">ExcelPackage from the EPPlus library</param>
        /// <returns>true if this is valid AMDER XLSX file</returns>
        private static bool ValidXLSXHeaderInfo( OfficeOpenXml.ExcelPackage xlsxPackage ) {
            // All three properties must match exactly, including case.
            return  xlsxPackage.Workbook.Properties.Author.Equals(AmderMain.APP_AUTHOR) &&
                    xlsxPackage.Workbook.Properties.Company.Equals(AmderMain.APP_AUTHOR) &&
                    xlsxPackage.Workbook.Properties.Subject.Equals(AmderMain.APP_TITLE);
        }

        /// <summary>
        /// Check if the given XLS was made by this application
        /// </summary>
        /// <param name="xlsPackage">HSSFWorkbook from the NPOI library</param>
        /// <returns>true if this is valid AMDER XLS file</returns>
        private static bool ValidXLSHeaderInfo(NPOI.HSSF.UserModel.HSSFWorkbook xlsPackage) {
            // The constants are the receivers, so a workbook without summary information compares
            // against null and fails the check instead of throwing.
            return  AmderMain.APP_AUTHOR.Equals(xlsPackage.SummaryInformation?.Author) &&
                    AmderMain.APP_AUTHOR.Equals(xlsPackage.DocumentSummaryInformation?.Company) &&
                    AmderMain.APP_TITLE.Equals(xlsPackage.SummaryInformation?.Subject);
        }

        /// <summary>
        /// Check if filename already open by some other application.
        /// </summary>
        /// <param name="filename">fully qualified filename, XLS/XLSX/CSV</param>
        /// <returns>true if no problems</returns>
		private static bool ReadableCurrentFile(String filename) {
			// Probes the file by opening it for reading. On an IOException, such as a lock held by
			// another program, the user picks Retry to try again or Cancel to make the method
			// return false. The loop also ends if the file no longer exists, and the method then
			// returns true.
			bool showQuestion = true;
			bool noError = true;
			System.IO.FileInfo fi;
			System.IO.FileStream fs = null;

			while ( (fi = new System.IO.FileInfo(filename)).Exists &&
					noError && showQuestion) {
				try {
					fs = fi.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read);
					showQuestion = false;
				} catch (System.IO.IOException) {
					noError = System.Windows.Forms.MessageBox.Show("File '" + filename + "' can not be opened for read.\nStill open in another application?", "Open error",
										MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry;
				}
			}
			// The stream only served as a probe, so it is closed straight away; each reader then
			// opens the file itself.
			if (fs != null) {
				fs.Close();
			}
			return noError;
		} // end bool ReadableCurrentFile(String)
	}
}
