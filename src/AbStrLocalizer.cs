/*
 * Builds a key-to-text table for the current UI language from one sheet of an xlsx workbook.
 * getLang records the UI culture's full and two-letter names. getFilePath locates Localize.xlsx in
 * a Localize folder next to the working directory. setLocalizeID picks the sheet column that
 * matches the culture, then copies keys from column D and texts from that column into a Hashtable.
 * getLang must run before setLocalizeID because the column match reads both names; getString and
 * getAllString then read from the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CuttingLinkLocalizer
{
    public class AbStrLocalizer
    {
        private string langID;          //フルネーム言語ID
        private string twoLangID;       //ファーストネーム言語ID
        /// <summary>
        /// Filled only by setLocalizeID; keys are column D texts, and a value is null when its text
        /// cell is missing.
        /// </summary>
        private Hashtable msgKey;       //Key,Valueを格納するハッシュテーブル

        //コンストラクタ
        //初期化
        public AbStrLocalizer()
        {
            langID = "";
            twoLangID = "";
            msgKey = new Hashtable();
        }

        /// <summary>
        /// Stores the culture's Name, for example "ja-JP", and its two-letter code, "ja";
        /// setLocalizeID matches both against rows 2 and 3 of the sheet.
        /// </summary>
        public void getLang()
        {
            //カレント言語情報オブジェクトを取得
            CultureInfo newCul = System.Globalization.CultureInfo.CurrentUICulture;
            //フルネーム言語IDを取得
            this.langID = newCul.Name;
            //ファーストネーム言語IDを取得
            this.twoLangID = newCul.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Localize フォルダーまでのパスを得る
        /// </summary>
        /// <returns></returns>
        public string getLocalizeFolderPath()
        {
            string localizePath = null;

            try
            {
                //実行パスを得る！
                localizePath = System.IO.Directory.GetCurrentDirectory();
                // The folder is resolved relative to the working directory, so "C:\App\bin" gives
                // "C:\App\bin\..\Localize", and the result changes if the process starts
                // elsewhere.
                localizePath += "\\..\\Localize";
            }

            catch (Exception e)
            {
                System.Console.WriteLine("Message:[" + e.Message + "]");
            }

            return localizePath;
        }

        /// <summary>
        /// xlsxファイルバス取得
        /// </summary>
        /// <returns></returns>
        public string getFilePath()
        {

            string filePath = null;
            string rtnStr = null;
            string xlsPath = getLocalizeFolderPath();
            string fileName = "Localize.xlsx";

            try
            {
                filePath = xlsPath + "\\" + fileName;

                //ファイルの存在チェック
                if (!System.IO.File.Exists(filePath))
                {
                    // A missing workbook yields null; Excelsheet.Load then fails to open it and
                    // only prints the error.
                    filePath = null;
                }

                rtnStr = filePath;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Message:[" + e.Message + "]");
                rtnStr = null;
            }

            return rtnStr;
        }

        /// <summary>
        /// SYSTEM言語にしたがって文字列取得のためのIdを決定する。
        /// </summary>
        /// <returns></returns>
        public bool setLocalizeID(string filePath, string SheetName)
        {

            bool retFlag = false;


            // serchNum is the 1-based column index, starting at 5 (column E); langChk is the
            // fallback column, 6 (column F) unless an "en" column is seen; cnt is the first data
            // row.
            int serchNum = 5;
            int cnt = 5;
            int langChk = 6;
            string getAlphabetText = null;
            string getRangeText = null;
            string checkLangText = null;
            string checkLangAddress = null;
            string getKeyText = null;
            string getValueText = null;

            //"日本語"か"英語"か判定
            Excelsheet obj = new Excelsheet();

            //（ブック名,シート名）をロードする
            obj.Load(filePath, SheetName);

            try
            {
                //志向言語なし
                for (; serchNum <= 16384; serchNum++)
                {
                    //Excel:フォーマットの変更
                    getAlphabetText = serchNum.ToAlphabet();
                    checkLangAddress = getAlphabetText + "2";
                    getRangeText = getAlphabetText + "3";

                    //英語あり列をイニシャライズ
                    if (obj.MultiLoad(checkLangAddress) == "en")
                    {
                        //Locakizeフォーマットで”言語ID”“国ID”で宣言されてる場合はここが実行される
                        langChk = serchNum;
                    }

                    //指定言語あり
                    if (obj.MultiLoad(checkLangAddress) == twoLangID &&
                        (obj.MultiLoad(getRangeText) == "" ||
                        obj.MultiLoad(getRangeText) == null ||
                        obj.MultiLoad(checkLangAddress) + "-" + obj.MultiLoad(getRangeText) == propLang))
                    {
                        //さっさ終われ
                        break;
                    }

                    //サーチ終え
                    if (obj.MultiLoad(checkLangAddress) == null)
                    {
                        // A missing row-2 cell marks the end of the language columns, so the scan
                        // falls back to langChk.
                        serchNum = langChk;
                        getAlphabetText = serchNum.ToAlphabet();

                        //サーチした言語がなくて終わっただけです。
                        break;
                    }
                }


            }
            catch
            {
                // Any exception during the scan also falls back to langChk; this includes one from
                // a sheet that failed to load.
                serchNum = langChk;

                getAlphabetText = serchNum.ToAlphabet();
            }

            try
            {
                getKeyText = "D" + cnt.ToString();
                getValueText = getAlphabetText + cnt.ToString();

                // The reader is chosen by the row-2 cell the scan last looked at; after a
                // fallback, that is the cell where scanning stopped, not the fallback column's.
                if (obj.MultiLoad(checkLangAddress) == "ja")
                {
                    // From row 5 down, column D gives the key and the chosen column gives the text
                    // on the same row. The first empty or missing key cell ends the table, so a
                    // blank in column D hides every row below it.
                    for (cnt = 5; ;)
                    {
                        getKeyText = "D" + cnt.ToString();
                        // JPLoad keeps only the first child of a shared string, unlike MultiLoad
                        // in the other branch.
                        getRangeText = obj.JPLoad(getKeyText);

                        //D＊が途切れるまで実行
                        if (getRangeText == null || getRangeText == "")
                        {
                            break;
                        }

                        //リテラルになっていない値を取得
                        getValueText = getAlphabetText + cnt.ToString();
                        // A missing text cell stores null, and a key that repeats is overwritten
                        // by the later row.
                        checkLangText = obj.JPLoad(getValueText);

                        //ハッシュテーブルにValueをセットしていく
                        msgKey[getRangeText] = checkLangText;
                        cnt++;
                    }

                    // Set once the key column has been read to its end, even when no rows were
                    // found.
                    retFlag = true;
                }
                else
                {
                    for (cnt = 5; ;)
                    {
                        getKeyText = "D" + cnt.ToString();
                        getRangeText = obj.MultiLoad(getKeyText);

                        //D＊が途切れるまで実行
                        if (getRangeText == null || getRangeText == "")
                        {
                            break;
                        }

                        //リテラルになっていない値を取得
                        getValueText = getAlphabetText + cnt.ToString();
                        checkLangText = obj.MultiLoad(getValueText);

                        //ハッシュテーブルにValueをセットしていく
                        msgKey[getRangeText] = checkLangText;
                        cnt++;
                    }

                    retFlag = true;
                }
            }
            catch (Exception e)
            {
                // An error leaves retFlag false but keeps any entries already stored.
                System.Console.WriteLine("Message:[" + e.Message + "]");
            }
            finally
            {
                //ワークブックをクローズ
                obj.ExcelClose();
            }

            return retFlag;
        }

        /// <summary>
        /// 文字列を返却する。
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public string getString(string keyName)
        {
            // A key that is absent and a key stored with a null text both yield the placeholder.
            return (msgKey[keyName] == null ? "[Undefined character]" : (string)msgKey[keyName]);
        }

        /// <summary>
        /// ハッシュテーブル一括返却
        /// </summary>
        /// <param name="msgTable"></param>
        public void getAllString(Dictionary<string, string> msgTable)
        {
            // Existing entries in the caller's dictionary are discarded. A key whose value cell
            // was empty is passed on with a null value.
            msgTable.Clear();

            // Entries are copied in the Hashtable's own enumeration order, which is unspecified.
            foreach (DictionaryEntry entry in this.msgKey)
            {
                msgTable.Add(entry.Key.ToString(), entry.Value?.ToString());
            }
        }

        /// <summary>
        /// フルネーム言語ID
        /// </summary>
        /// <returns></returns>
        public string propLang
        {
            // Empty until getLang has run.
            get
            {
                return this.langID;
            }
        }

        /// <summary>
        /// ファーストネーム言語ID
        /// </summary>
        /// <returns></returns>
        public string propTwoLang
        {
            get
            {
                return this.twoLangID;
            }
        }
    }
}
