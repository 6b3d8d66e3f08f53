/*
 * Writes a list of entries to an Excel workbook, using EPPlus for .xlsx and NPOI HSSF for .xls,
 * chosen by the file extension. Both paths run the same steps: set document properties, register
 * the cell styles, add one sheet without gridlines, then walk the title dictionary. For each
 * episode that has entries they write a title row, a header row and one shaded-or-plain row per
 * entry, then size the columns from the text lengths they tracked. Style names are a base name
 * plus the suffix from GetAlt, so the names built while writing must match those registered by the
 * style builders. An existing file at the path is first deleted through RemoveCurrentFile, which
 * can ask the user to retry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using OfficeOpenXml;
using OfficeOpenXml.Table;
using OfficeOpenXml.Style;            
using OfficeOpenXml.Style.XmlAccess;

using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.SS.UserModel;

namespace AMDER.Classes
{
    /// <summary>
    /// Holds no instance state; the two public static fields below are read by both write paths.
    /// </summary>
    public static class WriteExcelFile
    {

        /// <summary>
        /// Label written in the first column of every episode title row; its length also seeds the
        /// width of that column.
        /// </summary>
        public static string EPISODE_TITLE = "SERIES:";
        /// <summary>
        /// Column headers in output order. Its Count (12) fixes the number of columns, the span of
        /// the merged title cell and the size of the width array. Both write paths place values in
        /// this same order, so adding or moving a header means changing both loops to match.
        /// </summary>
        public static List<string> DataHeaders = new List<string> { "EPISODE", "PAGE NUMBER",
                                "ACTOR NAME", "TC IN", "TC OUT", "MQ VO", "MQ SCRIPT", "MQ MOTS",
                                "OTHER LANGUAGES", "SONG", "REACTION", "FIXED" };

        #region General

        /// <summary>
        /// Returns true when the path could be cleared and the workbook was written. Returns false
        /// when the extension is neither .xlsx nor .xls or the user cancels the overwrite prompt.
        /// titles maps episode number to title text and sets the order of episode blocks. Entries
        /// whose Episode has no key in titles are never written, and keys with no matching entries
        /// produce no rows.
        /// </summary>
        public static bool WriteExcelData(AmderList amderList, string filename, IDictionary<int, string> titles)
        {
            bool hasWrittenFile = false;

            // Zero-based start used directly by NPOI. The .xlsx path adds one to each because
            // EPPlus rows and columns start at 1, so both formats put the first title at cell C3.
            const int STARTROW = 2;
            const int STARTCOLUMN = 2;

            int firstColumn = STARTCOLUMN;
            int firstRow = STARTROW;

            FileInfo outputfile = new FileInfo(filename);

            // The extension is lowercased before comparing, so a name ending in ".XLSX" also takes
            // this branch.
            if (outputfile.Extension.ToLower().Equals(".xlsx"))
            {
                // The old file is removed before the package is opened, so EPPlus starts a new
                // workbook at that path instead of loading the existing one. On Cancel nothing is
                // written and false is returned.
                hasWrittenFile = RemoveCurrentFile(filename);
                if (hasWrittenFile)
                {
                    using (ExcelPackage xlPackage = new ExcelPackage(outputfile))
                    {
                        // Named styles must exist before any cell's StyleName refers to them, so
                        // they are registered before the first cell is written.
                        InitializeXLSXHeaderInfo(xlPackage);
                        //
                        // Build cell styles
                        //
                        BuildCellStylesXLSX(xlPackage);
                        // set up the Excel workbook
                        ExcelWorksheet worksheet = xlPackage.Workbook.Worksheets.Add(AmderMain.SHEET_TITLE);
                        worksheet.View.ShowGridLines = false;

                        // Shift from the zero-based start to EPPlus's one-based indices: 2 becomes
                        // 3, which is row 3 and column C.
                        firstColumn++;
                        firstRow++;

                        // One maximum text length per output column, indexed from 0 relative to
                        // firstColumn. Only the label, the headers, the name, both timecodes and
                        // the language update it, so the episode, page and tick columns take their
                        // width from the header text alone.
                        int[] cellWidths = new int[DataHeaders.Count];

                        // rowNum carries across episode blocks and points at the last row written
                        // in the current block.
                        int rowNum = firstRow;
                        foreach (int episode in titles.Keys)
                        {
                            string title = titles[episode];
                            // isAlt and headerInserted start fresh for each episode, so every
                            // block begins with an unshaded title and header row.
                            int colNum = 0;

                            bool isAlt = false;
                            bool headerInserted = false;
                            // The whole entry list is scanned once per title key. Rows keep the
                            // list's order within an episode, and the work grows with titles times
                            // entries.
                            foreach (AmderEntry amder in amderList)
                            {
                                if (amder.Episode == episode)
                                {
                                    // The title and header rows are written only on the first
                                    // matching entry, so an episode with no entries leaves no
                                    // empty block.
                                    if (!headerInserted)
                                    {
                                        colNum = firstColumn;

                                        worksheet.Cells[rowNum, colNum].Value = EPISODE_TITLE;
                                        worksheet.Cells[rowNum, colNum].StyleName = "csTitle" + GetAlt(isAlt);
                                        // Index 0 of cellWidths is the first output column, which
                                        // holds the label here and EPISODE in the header row.
                                        cellWidths[0] = Math.Max(EPISODE_TITLE.Length, cellWidths[0]);
                                        colNum++;

                                        worksheet.Cells[rowNum, colNum].Value = title;
                                        // Merge from the second column to the last header column.
                                        // With firstColumn 3 and 12 headers the title starts at
                                        // column 4 and the range ends at 4 + 12 - 2 = 14, the
                                        // column of "FIXED".
                                        worksheet.Cells[rowNum, colNum, rowNum, colNum + DataHeaders.Count - 2].Merge = true;
                                        worksheet.Cells[rowNum, colNum, rowNum, colNum + DataHeaders.Count - 2].StyleName = "csTitle" + GetAlt(isAlt);

                                        rowNum++;

                                        for (int i = 0; i < DataHeaders.Count; i++)
                                        {
                                            worksheet.Cells[rowNum, i + firstColumn].Value = DataHeaders[i];
                                            worksheet.Cells[rowNum, i + firstColumn].StyleName = "csHeader" + GetAlt(isAlt);
                                            cellWidths[i] = Math.Max(DataHeaders[i].Length, cellWidths[i]);
                                        }

                                        headerInserted = true;
                                    }
                                    colNum = 0;
                                    // Toggled before the row is written, so the first data row of
                                    // a block is shaded (Alt), the second plain, and so on.
                                    isAlt = !isAlt;
                                    rowNum++;

                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = amder.Episode;
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = "csStandard" + GetAlt(isAlt);
                                    colNum++;

                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = amder.Page;
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = "csStandard" + GetAlt(isAlt);
                                    colNum++;

                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = amder.Name;
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = "csStandard" + GetAlt(isAlt);
                                    // A null name counts as length 0 for the width; the value is
                                    // still assigned as it is.
                                    cellWidths[colNum] = Math.Max((amder.Name == null ? 0 : amder.Name.Length), cellWidths[colNum]);
                                    colNum++;

                                    // A missing timecode is written as empty text, and its length
                                    // of 0 leaves the width unchanged.
                                    string strTimecode = (amder.TimecodeIN == null ? "" : amder.TimecodeIN.ToString());
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = strTimecode;
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = "csStandard" + GetAlt(isAlt);
                                    cellWidths[colNum] = Math.Max(strTimecode.Length, cellWidths[colNum]);
                                    colNum++;

                                    strTimecode = (amder.TimecodeOUT == null ? "" : amder.TimecodeOUT.ToString());
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = strTimecode;
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = "csStandard" + GetAlt(isAlt);
                                    cellWidths[colNum] = Math.Max(strTimecode.Length, cellWidths[colNum]);
                                    colNum++;

                                    // Each tick column writes the ToWingDings2 text of the status;
                                    // the csCheck styles show it in the Wingdings 2 font.
                                    AmderTristate status = amder.MQ_VO;
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = status.ToWingDings2();
                                    // The style follows the status text: "No" in any casing picks
                                    // the red csCheckOff style, and any other text picks
                                    // csCheckOn.
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = (status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt);
                                    colNum++;

                                    status = amder.MQ_Script;
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = status.ToWingDings2();
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = (status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt);
                                    colNum++;

                                    status = amder.MQ_Mots;
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = status.ToWingDings2();
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = (status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt);
                                    colNum++;

                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = amder.Language;
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = "csStandard" + GetAlt(isAlt);
                                    cellWidths[colNum] = Math.Max((amder.Language == null ? 0 : amder.Language.Length), cellWidths[colNum]);
                                    colNum++;

                                    status = amder.Song;
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = status.ToWingDings2();
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = (status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt);
                                    colNum++;

                                    status = amder.Reaction;
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = status.ToWingDings2();
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = (status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt);
                                    colNum++;

                                    // Fixed is a bool, so it is wrapped as a Yes/No AmderTristate
                                    // to reuse the symbol and style choice of the other tick
                                    // columns.
                                    status = new AmderTristate(amder.Fixed ? "Yes" : "No");
                                    worksheet.Cells[rowNum, colNum + firstColumn].Value = status.ToWingDings2();
                                    worksheet.Cells[rowNum, colNum + firstColumn].StyleName = (status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt);
                                    colNum++;
                                }
                            }
                            // Step past the last data row and one empty row: if the last data row
                            // is 10, the next title goes on row 12.
                            if (headerInserted) { rowNum += 2; }
                        }

                        // size the columns to the longest value written
                        for (int colnum = 0; colnum < cellWidths.Length; colnum++)
                        {
                            // EPPlus widths are in characters, and three are added as padding:
                            // "OTHER LANGUAGES" (15) gives a width of 18.
                            worksheet.Column(colnum + firstColumn).Width = cellWidths[colnum] + 3;
                        }

                        // Writes to the FileInfo path passed when the package was created.
                        xlPackage.Save();
                    }
                }
            }
            else if (outputfile.Extension.ToLower().Equals(".xls"))
            {
                // The .xls workbook is built fully in memory; the existing file is removed only
                // just before writing.
                HSSFWorkbook wb = new HSSFWorkbook();
                InitializeXLSHeaderInfo(wb);
                //
                // Build cell styles
                //
                Dictionary<string, ICellStyle> csDict = BuildCellStylesXLS(wb);
                // set up the Excel workbook
                ISheet sheet = wb.CreateSheet(AmderMain.SHEET_TITLE);
                sheet.DisplayGridlines = false;

                // NPOI indexes are zero-based, so firstRow and firstColumn are used unchanged and
                // the layout still starts at C3.
                int[] cellWidths = new int[DataHeaders.Count];

                int rowNum = firstRow;

                foreach (int episode in titles.Keys)
                {
                    bool isAlt = false;
                    bool headerInserted = false;

                    foreach (AmderEntry amder in amderList)
                    {
                        if (amder.Episode == episode)
                        {
                            int colNum = firstColumn;
                            if (!headerInserted)
                            {
                                string title = titles[episode];

                                // NPOI cells hang off a row object. Each row index is created once
                                // here because rowNum only moves forward.
                                IRow titleRow = sheet.CreateRow(rowNum);

                                ICell titleCell = titleRow.CreateCell(colNum);
                                titleCell.CellStyle = csDict["csTitle" + GetAlt(isAlt)];
                                titleCell.SetCellValue(EPISODE_TITLE);

                                cellWidths[0] = Math.Max(EPISODE_TITLE.Length, cellWidths[0]);

                                colNum++;

                                titleCell = titleRow.CreateCell(colNum);
                                titleCell.CellStyle = csDict["csTitle" + GetAlt(isAlt)];
                                titleCell.SetCellValue(title);

                                // CellRangeAddress takes first row, last row, first column, last
                                // column. The span matches the .xlsx merge, from firstColumn + 1
                                // to firstColumn + 11.
                                CellRangeAddress region = new CellRangeAddress(rowNum, rowNum, colNum, colNum + DataHeaders.Count - 2);
                                sheet.AddMergedRegion(region);

                                // Merging does not style the covered cells. Creating cells colNum
                                // + 1 through colNum + 10 with the title style gives the merged
                                // area its borders along its whole width.
                                for (int i = 1; i < DataHeaders.Count - 1; i++)
                                {
                                    titleCell = titleRow.CreateCell(colNum + i);
                                    titleCell.CellStyle = csDict["csTitle" + GetAlt(isAlt)];
                                }

                                rowNum++;

                                IRow headerRow = sheet.CreateRow(rowNum);
                                for (int i = 0; i < DataHeaders.Count; i++)
                                {
                                    ICell headerCell = headerRow.CreateCell(i + firstColumn);
                                    headerCell.CellStyle = csDict["csHeader" + GetAlt(isAlt)];
                                    headerCell.SetCellValue(DataHeaders[i]);
                                    cellWidths[i] = Math.Max(DataHeaders[i].Length, cellWidths[i]);
                                }

                                headerInserted = true;
                            }
                            // Back to an offset from firstColumn, the same indexing used by
                            // cellWidths and DataHeaders.
                            colNum = 0;
                            isAlt = !isAlt;

                            rowNum++;

                            IRow amderRow = sheet.CreateRow(rowNum);

                            ICell amderCell = amderRow.CreateCell(colNum + firstColumn);
                            amderCell.CellStyle = csDict["csStandard" + GetAlt(isAlt)];
                            amderCell.SetCellValue(amder.Episode);
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            amderCell.CellStyle = csDict["csStandard" + GetAlt(isAlt)];
                            amderCell.SetCellValue(amder.Page);
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            amderCell.CellStyle = csDict["csStandard" + GetAlt(isAlt)];
                            amderCell.SetCellValue(amder.Name);
                            cellWidths[colNum] = Math.Max((amder.Name == null ? 0 : amder.Name.Length), cellWidths[colNum]);
                            colNum++;

                            // A missing timecode becomes empty text, as in the .xlsx path.
                            string strTimecode = (amder.TimecodeIN == null ? "" : amder.TimecodeIN.ToString());
                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            amderCell.CellStyle = csDict["csStandard" + GetAlt(isAlt)];
                            amderCell.SetCellValue(strTimecode);
                            cellWidths[colNum] = Math.Max(strTimecode.Length, cellWidths[colNum]);
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            amderCell.CellStyle = csDict["csStandard" + GetAlt(isAlt)];
                            strTimecode = (amder.TimecodeOUT == null ? "" : amder.TimecodeOUT.ToString());
                            amderCell.SetCellValue(strTimecode);
                            cellWidths[colNum] = Math.Max(strTimecode.Length, cellWidths[colNum]);
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            AmderTristate status = amder.MQ_VO;
                            // The dictionary lookup throws KeyNotFoundException if the built name
                            // is not one of the ten keys from BuildCellStylesXLS.
                            amderCell.CellStyle = csDict[(status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt)];
                            amderCell.SetCellValue(status.ToWingDings2());
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            status = amder.MQ_Script;
                            amderCell.CellStyle = csDict[(status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt)];
                            amderCell.SetCellValue(status.ToWingDings2());
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            status = amder.MQ_Mots;
                            amderCell.CellStyle = csDict[(status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt)];
                            amderCell.SetCellValue(status.ToWingDings2());
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            amderCell.CellStyle = csDict["csStandard" + GetAlt(isAlt)];
                            amderCell.SetCellValue(amder.Language);
                            cellWidths[colNum] = Math.Max((amder.Language == null ? 0 : amder.Language.Length), cellWidths[colNum]);
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            status = amder.Song;
                            amderCell.CellStyle = csDict[(status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt)];
                            amderCell.SetCellValue(status.ToWingDings2());
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            status = amder.Reaction;
                            amderCell.CellStyle = csDict[(status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt)];
                            amderCell.SetCellValue(status.ToWingDings2());
                            colNum++;

                            amderCell = amderRow.CreateCell(colNum + firstColumn);
                            // Fixed goes through the same Yes/No wrapping as in the .xlsx path, so
                            // both formats show the same symbol for it.
                            status = new AmderTristate(amder.Fixed ? "Yes" : "No");
                            amderCell.CellStyle = csDict[(status.ToString().ToLower().Equals("no") ? "csCheckOff" : "csCheckOn") + GetAlt(isAlt)];
                            amderCell.SetCellValue(status.ToWingDings2());
                            colNum++;
                        }
                    }
                    // Same block spacing as the .xlsx path: one empty row between episode blocks.
                    if (headerInserted) { rowNum += 2; }
                }

                for (int colnum = 0; colnum < cellWidths.Length; colnum++)
                {
                    // NPOI widths are in 1/256ths of a character, so the padded count is
                    // multiplied by 256: "PAGE NUMBER" (11) becomes (11 + 3) × 256 = 3584.
                    sheet.SetColumnWidth(colnum + firstColumn, (cellWidths[colnum] + 3) * 256);
                }

                // If the user cancels the overwrite prompt, the built workbook is discarded and
                // false is returned.
                hasWrittenFile = RemoveCurrentFile(filename);
                if (hasWrittenFile)
                {
                    // FileMode.Create creates the file, or truncates it if it has reappeared since
                    // the delete.
                    FileStream outfile = new FileStream(filename, FileMode.Create);
                    wb.Write(outfile);
                    outfile.Close();
                }
            }
            else
            {
                // With any other extension no file is touched and hasWrittenFile stays false.
                MessageBox.Show("Filetype not supported for: " + filename, 
                                "Filetype error", 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);
            }

            // For .xlsx and .xls this holds the result of RemoveCurrentFile, because an exception
            // from saving leaves the method before reaching here.
            return hasWrittenFile;
        }
        
        #endregion

        #region Build .XLSX Sheet

        /// <summary>
        /// Company and Author come from APP_AUTHOR and Subject from APP_TITLE, the same values
        /// InitializeXLSHeaderInfo sets for .xls.
        /// </summary>
        private static void InitializeXLSXHeaderInfo(ExcelPackage xlPackage)
        {
            // Set Document properties
            xlPackage.Workbook.Properties.Company = AmderMain.APP_AUTHOR;
            xlPackage.Workbook.Properties.Subject = AmderMain.APP_TITLE;
            xlPackage.Workbook.Properties.Author = AmderMain.APP_AUTHOR;
        }
        
        /// <summary>
        /// Registers five named styles and a shaded "Alt" twin of each, all with thin borders on
        /// every side. The names must match the ones WriteExcelData builds from a base name and
        /// GetAlt.
        /// </summary>
        private static void BuildCellStylesXLSX(ExcelPackage xlPackage)
        {
            ExcelNamedStyleXml cellStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csStandard");
            AddCellBordersXLSX(cellStyle);
            cellStyle.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            // The twin is created with the base style as template, so it keeps borders and
            // alignment and only adds a solid light gray fill. The base must be fully set up
            // before this line.
            ExcelNamedStyleXml altStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csStandard" + GetAlt(true), cellStyle.Style);
            altStyle.Style.Fill.PatternType = ExcelFillStyle.Solid;
            altStyle.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);


            cellStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csTitle");
            AddCellBordersXLSX(cellStyle);
            cellStyle.Style.Font.Bold = true;

            altStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csTitle" + GetAlt(true), cellStyle.Style);
            altStyle.Style.Fill.PatternType = ExcelFillStyle.Solid;
            altStyle.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);


            cellStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csHeader");
            AddCellBordersXLSX(cellStyle);
            cellStyle.Style.Font.Bold = true;
            cellStyle.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            altStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csHeader" + GetAlt(true), cellStyle.Style);
            altStyle.Style.Fill.PatternType = ExcelFillStyle.Solid;
            altStyle.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);


            // Bold, 12-point, red Wingdings 2 for statuses whose text is "no".
            cellStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csCheckOff");
            AddCellBordersXLSX(cellStyle);
            cellStyle.Style.Font.Bold = true;
            cellStyle.Style.Font.Name = "Wingdings 2";
            cellStyle.Style.Font.Size = 12;
            cellStyle.Style.Font.Color.SetColor(System.Drawing.Color.Red);
            cellStyle.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            altStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csCheckOff" + GetAlt(true), cellStyle.Style);
            altStyle.Style.Fill.PatternType = ExcelFillStyle.Solid;
            altStyle.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);


            // Same as csCheckOff but without the red colour, used for every other status.
            cellStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csCheckOn");
            AddCellBordersXLSX(cellStyle);
            cellStyle.Style.Font.Bold = true;
            cellStyle.Style.Font.Name = "Wingdings 2";
            cellStyle.Style.Font.Size = 12;
            cellStyle.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            altStyle = xlPackage.Workbook.Styles.CreateNamedStyle("csCheckOn" + GetAlt(true), cellStyle.Style);
            altStyle.Style.Fill.PatternType = ExcelFillStyle.Solid;
            altStyle.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
        }
        
        /// <summary>
        /// Sets thin borders on all four sides and leaves the border colour at its default.
        /// </summary>
        private static void AddCellBordersXLSX(ExcelNamedStyleXml cellStyle)
        {
            cellStyle.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            cellStyle.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            cellStyle.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            cellStyle.Style.Border.Left.Style = ExcelBorderStyle.Thin;
        }

        #endregion

        #region General - both .XLS(X) Types

        /// <summary>
        /// Returns "Alt" for true and an empty string for false, so "csStandard" + GetAlt(true) is
        /// "csStandardAlt" and GetAlt(false) gives the base name.
        /// </summary>
        public static string GetAlt(bool isAlt)
        {
            return (isAlt ? "Alt" : "");
        }

        /// <summary>
        /// Deletes the file at filename if present and tells whether writing may go on. It returns
        /// true once no file is left and false when the user picks Cancel. A missing file returns
        /// true without any prompt.
        /// </summary>
        private static bool RemoveCurrentFile(string filename)
        {
            bool canContinue = true;

            FileInfo existingFile;
            // A new FileInfo is made on each pass so Exists shows the disk after the delete
            // attempt. The loop ends once the file is gone or the user cancels.
            while ((existingFile = new FileInfo(filename)).Exists && canContinue)
            {
                try
                {
                    existingFile.Delete();
                }
                catch (IOException) //Probably still open in another app
                {
                    // Retry keeps canContinue true and the loop tries the delete again; Cancel
                    // sets it false and ends the loop. Only IOException is caught; other exception
                    // types leave the method.
                    canContinue = 
                        MessageBox.Show("File '" + filename + "' can not be overwritten.\n" +
                                        "Still open in another application?", 
                                        "Overwrite error", 
                                        MessageBoxButtons.RetryCancel, 
                                        MessageBoxIcon.Warning) == DialogResult.Retry;
                }
            }

            return canContinue;
        }

        #endregion

        #region Build .XLS Sheet

        /// <summary>
        /// .xls properties live in two property sets: the company in the document summary, and the
        /// subject and author in the summary.
        /// </summary>
        private static void InitializeXLSHeaderInfo(HSSFWorkbook wb)
        {
            // info properties
            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = AmderMain.APP_AUTHOR;
            wb.DocumentSummaryInformation = dsi;

            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.Subject = AmderMain.APP_TITLE;
            si.Author = AmderMain.APP_AUTHOR;
            wb.SummaryInformation = si;
        }

        /// <summary>
        /// Builds the ten .xls styles under the same keys the .xlsx path registers as named styles.
        /// Each is a separate style object with borders, a font and, for the Alt twins, a 25% grey
        /// fill. The four fonts are shared among them.
        /// </summary>
        public static Dictionary<string, ICellStyle> BuildCellStylesXLS(IWorkbook workbook)
        {
            Dictionary<string, ICellStyle> csDict = new Dictionary<string, ICellStyle>();

            // Left at the workbook's default settings; it is still set on the standard styles so
            // those cells use an explicit font.
            IFont font_standard = workbook.CreateFont();

            IFont font_title = workbook.CreateFont();
            font_title.Boldweight = (short)FontBoldWeight.Bold;

            // Bold, 12-point, red Wingdings 2. The check-on font below is the same without the
            // colour.
            IFont font_checkOff = workbook.CreateFont();
            font_checkOff.FontName = "Wingdings 2";
            font_checkOff.FontHeightInPoints = 12;
            font_checkOff.Boldweight = (short)FontBoldWeight.Bold;
            font_checkOff.Color = HSSFColor.Red.Index;

            IFont font_checkOn = workbook.CreateFont();
            font_checkOn.FontName = "Wingdings 2";
            font_checkOn.FontHeightInPoints = 12;
            font_checkOn.Boldweight = (short)FontBoldWeight.Bold;

            // Base styles carry no fill; only the Alt twins get one.
            ICellStyle cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_standard);
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csStandard", cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_standard);
            // In HSSF a solid fill shows the foreground colour, so the grey is set there together
            // with the SolidForeground pattern.
            cellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csStandard" + GetAlt(true), cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_title);
            csDict.Add("csTitle", cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_title);
            cellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            csDict.Add("csTitle" + GetAlt(true), cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_title);
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csHeader", cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_title);
            cellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csHeader" + GetAlt(true), cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_checkOff);
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csCheckOff", cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_checkOff);
            cellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csCheckOff" + GetAlt(true), cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_checkOn);
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csCheckOn", cellStyle);

            cellStyle = workbook.CreateCellStyle();
            AddCellBordersXLS(cellStyle);
            cellStyle.SetFont(font_checkOn);
            cellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            csDict.Add("csCheckOn" + GetAlt(true), cellStyle);

            return csDict;
        }

        /// <summary>
        /// Applied to every .xls style, so each cell in a block is boxed.
        /// </summary>
        private static void AddCellBordersXLS(ICellStyle blackBorder)
        {
            blackBorder.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            blackBorder.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            blackBorder.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            blackBorder.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;

            // Border colours are set to black explicitly for all four sides.
            blackBorder.BottomBorderColor = HSSFColor.Black.Index;
            blackBorder.LeftBorderColor = HSSFColor.Black.Index;
            blackBorder.RightBorderColor = HSSFColor.Black.Index;
            blackBorder.TopBorderColor = HSSFColor.Black.Index;
        }

        #endregion
    }
}
