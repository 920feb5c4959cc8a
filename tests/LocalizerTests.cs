/*
 * Tests the localizer library against .xlsx workbooks: the shipped one under ..\Localize and small
 * ones that Book writes with the Open XML SDK into a temporary folder for each instance. xUnit
 * creates a new instance for each test, and the field initializers record the UI culture and
 * current directory before a test changes them. Dispose restores both and removes the folder.
 * Localizer sets the culture before getLang, so each test controls which language column is read.
 * The tests cover column choice, phonetic text, getAllString, failed loads, cell reading, column
 * letters and the folder lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

// The tests set the UI culture and the current directory, which the library reads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CuttingLinkLocalizer.Tests
{
    public class LocalizerTests : IDisposable
    {
        /// <summary>
        /// The tests expect getString to return this for any key it cannot find, including after a
        /// failed setLocalizeID.
        /// </summary>
        const string Undefined = "[Undefined character]";

        // tests/, so that ..\Localize is the shipped folder, as example/ is for the example.
        static readonly string TestsFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
        /// <summary>
        /// Tests that call setLocalizeID directly use this path, so they do not depend on the
        /// current directory.
        /// </summary>
        static readonly string ShippedWorkbook = Path.Combine(TestsFolder, "..", "Localize", "Localize.xlsx");

        readonly CultureInfo savedCulture = Thread.CurrentThread.CurrentUICulture;
        readonly string savedDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// The random name gives each instance its own folder, and Dispose deletes it with
        /// everything in it.
        /// </summary>
        readonly string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = savedCulture;
            Directory.SetCurrentDirectory(savedDirectory);
            // The recursive delete also removes the run and Localize folders that the lookup test
            // creates.
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// The culture must be set before getLang, because the tests expect it to decide the
        /// column. The returned localizer has no workbook yet.
        /// </summary>
        static AbStrLocalizer Localizer(string culture)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            AbStrLocalizer localizer = new AbStrLocalizer();
            localizer.getLang();
            return localizer;
        }

        // Writes a one-sheet workbook as Excel stores it: text in the shared string table,
        // booleans as 0 or 1, numbers as they are.
        string Book(Dictionary<string, object> cells, string sheetName = "Literal")
        {
            // Random names keep the workbooks in one test from colliding.
            string path = Path.Combine(temp, Path.GetRandomFileName() + ".xlsx");
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart book = document.AddWorkbookPart();
                SharedStringTable strings = book.AddNewPart<SharedStringTablePart>().SharedStringTable = new SharedStringTable();
                SheetData data = new SheetData();
                // Groups the cells by row number, parsed after the column letters are stripped
                // ("F12" gives 12). Rows are ordered because sheet data lists rows in ascending
                // order.
                foreach (var row in cells.GroupBy(c => uint.Parse(c.Key.TrimStart("ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray()))).OrderBy(g => g.Key))
                {
                    Row line = data.AppendChild(new Row { RowIndex = row.Key });
                    foreach (KeyValuePair<string, object> cell in row)
                    {
                        Cell added = line.AppendChild(new Cell { CellReference = cell.Key });
                        // Booleans carry the Boolean data type and are stored as 1 or 0, as Excel
                        // stores them.
                        if (cell.Value is bool)
                        {
                            added.DataType = CellValues.Boolean;
                            added.CellValue = new CellValue((bool)cell.Value ? "1" : "0");
                        }
                        else if (cell.Value is int)
                        {
                            // Integers get no data type, so they read back as plain numbers.
                            added.CellValue = new CellValue(cell.Value.ToString());
                        }
                        else
                        {
                            // Any other value is text or a prebuilt item such as one with a
                            // phonetic run. It is appended to the shared string table, and the
                            // cell stores its index: the third text cell gets Count - 1 = 2.
                            // Duplicate texts get separate entries.
                            strings.AppendChild(cell.Value as SharedStringItem ?? new SharedStringItem(new Text((string)cell.Value)));
                            added.DataType = CellValues.SharedString;
                            added.CellValue = new CellValue((strings.ChildElements.Count - 1).ToString());
                        }
                    }
                }
                WorksheetPart sheet = book.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new Worksheet(data);
                // One sheet named sheetName is tied to the worksheet part by its relationship id.
                // Leaving the using block saves the package.
                book.Workbook = new Workbook(new Sheets(new Sheet { Name = sheetName, SheetId = 1, Id = book.GetIdOfPart(sheet) }));
            }
            return path;
        }

        [Fact]
        public void LiteralAndMessageStringsComeFromTheShippedWorkbook()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
            // The static localizers find the workbook relative to the current directory, and from
            // tests/ that is the shipped ..\Localize folder.
            Directory.SetCurrentDirectory(TestsFolder);

            Assert.Equal("保存", Localize.LiteralLocalize.getString("Save"));
            Assert.Equal(Undefined, Localize.LiteralLocalize.getString("NoSuchKey"));
            Assert.Equal("ファイルが見つかりません。", Localize.MessageLocalize.getString("FileNotFound"));
            // Save is a Literal key, so the Message sheet does not have it: the sheets are looked
            // up separately.
            Assert.Equal(Undefined, Localize.MessageLocalize.getString("Save"));
        }

        [Theory]
        [InlineData("de-DE", true, "de")]       // language code with no country
        [InlineData("zh-TW", true, "zh-TW")]    // the country completes the culture name; zh-CN is passed over
        [InlineData("fr-FR", true, "en")]       // no such language: the en column
        [InlineData("fr-FR", false, "de")]      // no en column either: column F
        public void ColumnFollowsTheUICulture(string culture, bool withEnglish, string expected)
        {
            // Row 2 holds the language, row 3 the country and row 5 the key in D. Each value cell
            // holds its own column's culture name, so the result names the column that was chosen.
            // Without en, four columns remain, E through H.
            string[] columns = new[] { "ja", "de", "zh-CN", "zh-TW", "en" }.Take(withEnglish ? 5 : 4).ToArray();
            Dictionary<string, object> cells = new Dictionary<string, object> { ["D5"] = "key" };
            for (int i = 0; i < columns.Length; i++)
            {
                string[] code = columns[i].Split('-');
                // For i = 0, 5 gives column E.
                string column = (5 + i).ToAlphabet();
                cells[column + "2"] = code[0];
                if (code.Length > 1)
                    cells[column + "3"] = code[1];
                cells[column + "5"] = columns[i];
            }
            AbStrLocalizer localizer = Localizer(culture);

            Assert.True(localizer.setLocalizeID(Book(cells), "Literal"));
            Assert.Equal(expected, localizer.getString("key"));
        }

        [Fact]
        public void JapaneseColumnLeavesOutThePhoneticReading()
        {
            // The base text carries a phonetic run over its characters 0 to 2.
            SharedStringItem kanji = new SharedStringItem(new Text("漢字"), new PhoneticRun(new Text("かんじ")) { BaseTextStartIndex = 0, EndingBaseIndex = 2 });
            string path = Book(new Dictionary<string, object> { ["E2"] = "ja", ["F2"] = "en", ["D5"] = "key", ["E5"] = kanji, ["F5"] = "kanji" });
            AbStrLocalizer localizer = Localizer("ja-JP");
            localizer.setLocalizeID(path, "Literal");
            Excelsheet sheet = new Excelsheet();
            sheet.Load(path, "Literal");

            Assert.Equal("漢字", localizer.getString("key"));
            // MultiLoad returns the reading as well, while getString above leaves it out.
            Assert.Equal("漢字かんじ", sheet.MultiLoad("E5"));
            sheet.ExcelClose();
        }

        [Fact]
        public void AllStringsReplaceWhatTheDictionaryHeld()
        {
            AbStrLocalizer localizer = Localizer("en-US");
            localizer.setLocalizeID(ShippedWorkbook, "Message");
            // The stale entry checks that getAllString clears the dictionary before filling it.
            Dictionary<string, string> all = new Dictionary<string, string> { ["stale"] = "old" };

            localizer.getAllString(all);

            Assert.Equal(new[] { "ConfirmExit", "FileNotFound", "Saved" }, all.Keys.OrderBy(k => k));
            Assert.Equal("Do you want to exit?", all["ConfirmExit"]);

            // A key whose value cell is empty comes with no value, and the rows after it still come.
            localizer = Localizer("en-US");
            // F5 is absent, so D5's key has no value. D6 and F6 form the next row.
            localizer.setLocalizeID(Book(new Dictionary<string, object> { ["F2"] = "en", ["D5"] = "empty", ["D6"] = "key", ["F6"] = "value" }), "Literal");
            localizer.getAllString(all);
            // Both earlier entries, stale and the shipped message keys, must be gone.
            Assert.Equal(new Dictionary<string, string> { ["empty"] = null, ["key"] = "value" }, all);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MissingWorkbookOrSheetReturnsFalse(bool workbookExists)
        {
            // getFilePath answers null for a missing workbook; the other has no Message sheet.
            string path = workbookExists ? Book(new Dictionary<string, object> { ["F2"] = "en", ["D5"] = "Saved", ["F5"] = "Saved." }) : null;
            AbStrLocalizer localizer = Localizer("en-US");

            Assert.False(localizer.setLocalizeID(path, "Message"));
            // After the failed load there are no strings, so the lookup falls back to the
            // undefined text.
            Assert.Equal(Undefined, localizer.getString("Saved"));
        }

        [Fact]
        public void CellsReadAsText()
        {
            Excelsheet sheet = new Excelsheet();
            sheet.Load(Book(new Dictionary<string, object> { ["A1"] = "text", ["A2"] = false, ["A3"] = true, ["A4"] = 42 }), "Literal");

            // Both readers must agree: booleans become FALSE or TRUE, numbers read as written, and
            // the empty A5 gives null.
            foreach (Func<string, string> read in new Func<string, string>[] { sheet.MultiLoad, sheet.JPLoad })
            {
                Assert.Equal(new[] { "text", "FALSE", "TRUE", "42", null }, new[] { "A1", "A2", "A3", "A4", "A5" }.Select(read));
            }
            sheet.ExcelClose();
        }

        [Theory]
        [InlineData(26, "Z")]
        [InlineData(27, "AA")]
        [InlineData(52, "AZ")]
        [InlineData(16384, "XFD")]
        [InlineData(0, "")]
        public void ColumnNumbersBecomeLetters(int column, string letters)
        {
            // 16384 is XFD, Excel's last column, and 0 yields an empty string.
            Assert.Equal(letters, column.ToAlphabet());
        }

        [Fact]
        public void WorkbookIsLookedForInTheParentsLocalizeFolder()
        {
            // The current directory becomes temp\run, so its parent is the temporary folder.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(temp, "run")).FullName);
            // The expected path is built by concatenation, so the ".." segment stays unnormalized.
            string folder = Directory.GetCurrentDirectory() + "\\..\\Localize";
            AbStrLocalizer localizer = new AbStrLocalizer();

            Assert.Equal(folder, localizer.getLocalizeFolderPath());
            // temp\Localize does not exist yet, so no workbook is found.
            Assert.Null(localizer.getFilePath());

            Directory.CreateDirectory(Path.Combine(temp, "Localize"));
            File.Copy(ShippedWorkbook, Path.Combine(temp, "Localize", "Localize.xlsx"));
            // Once the workbook is copied in, the same unnormalized folder plus the file name is
            // returned.
            Assert.Equal(folder + "\\Localize.xlsx", localizer.getFilePath());
        }
    }
}
