/*
 * Gives the application two localizers that are created on first use, one filled from the
 * workbook's "Literal" sheet and one from its "Message" sheet. Each constructor reads the UI
 * culture, finds the workbook path and loads its table, so each sheet is read once, when its
 * property is first accessed.
 */
namespace CuttingLinkLocalizer
{
    /// <summary>
    /// 言語置換クラス
    /// </summary>
    public class LiteralLocalizer : AbStrLocalizer
    {
        private string SheetName = "Literal";
        /// <summary>
        /// Used only to compute the workbook path; the table itself lives in this object's
        /// inherited fields.
        /// </summary>
        private AbStrLocalizer Path = new AbStrLocalizer();

        //コンストラクタ
        public LiteralLocalizer()
        {
            //メソッド初期化からのイベントを担うのはAbStrを継承したLiteral側とする。
            //Localizeクラスをインスタンス化したところで何もならない。
            getLang();

            string filePath = Path.getFilePath();

            // The result is not checked, so keys that failed to load come back from getString as
            // the placeholder.
            setLocalizeID(filePath, this.SheetName);
        }
    }

    public class Localize
    {

        /// <summary>
        /// 隠蔽インスタンス
        /// </summary>
        private static LiteralLocalizer objLiteral = null;
        private static MsgLocalizer objMessage = null;

        /// <summary>
        /// 隠蔽されたインスタンスの取得プロパティ
        /// </summary>
        public static LiteralLocalizer LiteralLocalize
        {
            get
            {
                // Created on first access and reused afterwards.
                if (objLiteral == null)
                {
                    objLiteral = new LiteralLocalizer();
                }

                return objLiteral;
            }
        }

        /// <summary>
        /// 隠蔽されたインスタンスの取得プロパティ
        /// </summary>
        public static MsgLocalizer MessageLocalize
        {
            get
            {
                if (objMessage == null)
                {
                    objMessage = new MsgLocalizer();
                }

                return objMessage;
            }
        }
    }

    public class MsgLocalizer : AbStrLocalizer
    {
        private string SheetName = "Message";
        private AbStrLocalizer Path = new AbStrLocalizer();

        //コンストラクタ
        public MsgLocalizer()
        {
            //メソッド初期化からのイベントを担うのはAbStrを継承したLiteral側とする。
            //Localizeクラスをインスタンス化したところで何もならない。
            getLang();

            // getLang has run above, so setLocalizeID can match both culture names.
            string filePath = Path.getFilePath();

            setLocalizeID(filePath, this.SheetName);
        }
    }
}
