/*
 * Reads cell text from one worksheet of an xlsx workbook through the Open XML SDK. Load opens the
 * file read-only and keeps the workbook and sheet parts in fields. MultiLoad and JPLoad then look
 * up single cells by references such as "E2", and ExcelClose releases the file. Both readers use
 * the stored sheet part before their try blocks, so Load must have found the sheet first.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace CuttingLinkLocalizer
{
    public class Excelsheet
    {
        /// <summary>
        /// Set by Load; wsPart stays null if the file failed to open or the sheet was not found.
        /// </summary>
        WorkbookPart wbPart;
        WorksheetPart wsPart;

        //エクセル操作
        private SpreadsheetDocument document;

        public void Load(string fileName, string sheetName)
        {
            try
            {
                //ブックの読み込み専用オープン
                this.document = SpreadsheetDocument.Open(fileName, false);
                //ブック名を取得
                wbPart = document.WorkbookPart;
                //シートを取得
                var sheet = wbPart.Workbook.Descendants<Sheet>().Where(s => s.Name == sheetName).FirstOrDefault();

                // A missing sheet is thrown so that the catch below reports it and closes the
                // document.
                if (sheet == null)
                    throw new ArgumentException("sheetName");

                //シートを取得
                wsPart = (WorksheetPart)wbPart.GetPartById(sheet.Id);

                return;
            }
            catch (Exception e)
            {
                // Failure is only printed; a caller finds out when a reader later throws on the
                // null sheet part.
                System.Console.WriteLine("Message:[" + e.Message + "]");
                if (document != null)
                    document.Close();
            }

        }

        public string MultiLoad(string addressName)
        {
            // Stays null when no cell has this reference, which setLocalizeID treats as the end of
            // a row or column; a cell present without a value gives an empty string.
            string retStr = null;

            //ブック名に対応するシートから、指定した座標範囲（"A1"）のセルを得る
            Cell theCell = wsPart.Worksheet.Descendants<Cell>().Where(c => c.CellReference == addressName).FirstOrDefault();

            // The lookup above walks every cell of the sheet on each call and sits outside this
            // try, so its exceptions reach the caller.
            try
            {
                if (theCell != null)
                {
                    //値を取得
                    retStr = theCell.InnerText;

                    if (theCell.DataType != null)
                    {
                        // Types other than these two, including plain numbers, keep the raw stored
                        // text.
                        switch (theCell.DataType.Value)
                        {
                            case CellValues.SharedString: //文字の場合
                                                    //SharedStringTablePartの取得
                                var stringTablePart = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                                if (stringTablePart != null)
                                {
                                    // For a shared string, the cell holds an index into the
                                    // workbook's string table, so "3" picks the fourth item; the
                                    // item's full text, with all its runs joined, is returned.
                                    retStr = stringTablePart.SharedStringTable.ElementAt(int.Parse(retStr)).InnerText;
                                }
                                break;
                            case CellValues.Boolean: //Booleanの場合
                                // Boolean cells store "0" or "1"; any value other than "0" reads
                                // as TRUE.
                                if (retStr == "0")
                                {
                                    retStr = "FALSE";
                                }
                                else
                                {
                                    retStr = "TRUE";
                                }
                                break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("Message:[" + e.Message + "]");
                // A read error, such as an index that does not parse or is out of range, closes
                // the document and returns whatever retStr held, which is the raw cell text.
                document.Close();
            }

            return retStr;
        }

        /// <summary>
        /// Same as MultiLoad except that a shared string yields only its item's first child, so
        /// text in further runs or phonetic-reading elements is left out.
        /// </summary>
        public string JPLoad(string addressName)
        {
            string retStr = null;

            //ブック名に対応するシートから、指定した座標範囲（"A1"）のセルを得る
            Cell theCell = wsPart.Worksheet.Descendants<Cell>().Where(c => c.CellReference == addressName).FirstOrDefault();

            try
            {
                if (theCell != null)
                {
                    //値を取得
                    retStr = theCell.InnerText;

                    if (theCell.DataType != null)
                    {
                        switch (theCell.DataType.Value)
                        {
                            case CellValues.SharedString: //文字の場合
                                                    //SharedStringTablePartの取得
                                var stringTablePart = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                                if (stringTablePart != null)
                                {
                                    retStr = stringTablePart.SharedStringTable.ElementAt(int.Parse(retStr)).FirstChild.InnerText;
                                }
                                break;
                            case CellValues.Boolean: //Booleanの場合
                                if (retStr == "0")
                                {
                                    retStr = "FALSE";
                                }
                                else
                                {
                                    retStr = "TRUE";
                                }
                                break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("Message:[" + e.Message + "]");
                document.Close();
            }

            return retStr;
        }


        /// <summary>
        /// エクセルファイルのクローズは責任を持って実施してくだされ
        /// </summary>
        public void ExcelClose()
        {
            // Dispose, unlike Close, does nothing to a document that a catch above already closed.
            if (this.document != null)
                this.document.Dispose();
        }
    }

}
