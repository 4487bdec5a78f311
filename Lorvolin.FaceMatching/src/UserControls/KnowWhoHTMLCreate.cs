/*
 * Builds and runs the HTML export of one KnowWho detail record through a KnowWhoOutputDialog. The
 * constructor reads the settings, the date and time choice and the record data from a
 * KnowWhoDetailsViewModel. SetDayFormat and SetOutputInfo can also be called directly to replace
 * those values. HTMLOutput passes everything stored so far, plus the combined format string, to
 * the dialog's OutputThread, and shows the dialog only when that call returns true.
 * _stdInitSetFlag goes to OutputThread by reference, so whatever the dialog writes to it carries
 * over to later exports from the same instance.
 */
using Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    public class KnowWhoHTMLCreate
    {
        #region クラス内変数
        /// <summary>
        /// A new dialog is created on every HTMLOutput call and disposed at the end of that call,
        /// so this field holds a live dialog only while the call runs.
        /// </summary>
        private KnowWhoOutputDialog _dialog;

        /// <summary>
        /// 画面情報
        /// </summary>
        private KnowWhoData _main;      
        private KnowWhoDtlData _detail;
        private KnowWhoSearchInfo _search;

        //サーバ
        private FMUnit _server;

        /// <summary>
        /// データ設定
        /// </summary>
        private KnowWhoDataSetting _mainSetting;
        private KnowWhoDtlDataSetting _detailSetting;
        private KnowWhoSearchSetting _searchSetting;

        //年月日フォーマット
        private string _strDayFormat = "yyyy/MM/dd HH:mm:ss";

        //出力ダイアログフラグ
        private bool _dialogOpenFlag = false;
        /// <summary>
        /// This becomes true just before the dialog is shown. It returns to false only when the
        /// dialog closes with OutputFlag false, so it stays true after an export whose OutputFlag
        /// is still set.
        /// </summary>
        public bool DialogOpenFlag { get { return this._dialogOpenFlag; } }

        //出力ダイアログフラグ
        private bool _stdInitSetFlag = false;

        //設定情報（KnowWhoアプリで使用）
        public int[] BaseSetting { get; set; }

        #endregion

        /// <summary>
        /// KnowWhoクラス作成
        /// </summary>
        /// <param name="vm">KnowWhoViewModel</param>
        public KnowWhoHTMLCreate(KnowWhoDetailsViewModel vm)
        {
            // With a null view model every field keeps its default: BaseSetting and all data
            // fields stay null, and the format stays "yyyy/MM/dd HH:mm:ss".
            if (vm == null) return;

            //設定情報
            BaseSetting = vm.BaseSetting;

            //年月日フォーマット
            this.SetDayFormat(vm.DayType, vm.TimeType);

            //出力情報データ
            this.SetOutputInfo(vm.SelectedItem, vm.DtlData, vm.SearchInfo, vm.ServerInfo, vm.DataSetting, vm.DtlSetting, vm.SearchSetting);

        }

        /// <summary>
        /// 出力情報データのセット
        /// </summary>
        /// <param name="main">KnoWhoData</param>
        /// <param name="detail">KnoWhoDtlData</param>
        /// <param name="search">KnoWhoSearchInfo</param>
        /// <param name="server">FMUnit</param>
        /// <param name="mainSetting">KnoWhoDataSetting</param>
        /// <param name="dtlSetting">KnoWhoDtlDataSetting</param>
        /// <param name="searchSetting">KnoWhoSearchSetting</param>
        public void SetOutputInfo(KnowWhoData main, KnowWhoDtlData detail, KnowWhoSearchInfo search, FMUnit server,
                                KnowWhoDataSetting mainSetting, KnowWhoDtlDataSetting dtlSetting, KnowWhoSearchSetting searchSetting)
        {
            //出力情報
            _main = main;
            // Only references are stored, so changes made to these objects before HTMLOutput runs
            // are what OutputThread receives.
            _detail = detail;
            _search = search;
            _server = server;
            //データ設定
            _mainSetting = mainSetting;
            _detailSetting = dtlSetting;
            _searchSetting = searchSetting;
        }

        /// <summary>
        /// 年月日フォーマットセット
        /// </summary>
        /// <param name="dayType">年月日のフォーマットタイプ</param>
        /// <param name="timeType">時の12時間/24時間形式設定</param>
        public void SetDayFormat(int dayType, int timeType)
        {
            //年月日
            string strDateFormat = this.GetDateFormat(dayType);
            //時分秒
            string strTimeFormat = this.GetTimeFormat(timeType);

            // The two parts are joined with a space. For example, dayType 1 and timeType 1 give
            // "dd/MMM/yyyy hh:mm:ss tt". An unmatched type yields an empty part, so dayType 9 with
            // timeType 0 gives " HH:mm:ss".
            _strDayFormat = strDateFormat + " " + strTimeFormat;
        }
        /// <summary>
        /// 年月日のフォーマット
        /// </summary>
        /// <param name="dayType">年月日のフォーマットタイプ</param>
        protected string GetDateFormat(int dayType)
        {
            string strDateFormat = "";
            // Types 0 to 4 select day-first, day-first with abbreviated month, month-first,
            // abbreviated-month-first and year-first layouts. MMM is the culture's abbreviated
            // month name, and any other value returns "".
            switch (dayType)
            {
                case 0:
                    strDateFormat = "dd/MM/yyyy";
                    break;
                case 1:
                    strDateFormat = "dd/MMM/yyyy";
                    break;
                case 2:
                    strDateFormat = "MM/dd/yyyy";
                    break;
                case 3:
                    strDateFormat = "MMM/dd/yyyy";
                    break;
                case 4:
                    strDateFormat = "yyyy/MM/dd";
                    break;
            }

            return strDateFormat;
        }

        /// <summary>
        /// 12時間/24時間形式フォーマット
        /// </summary>
        /// <param name="timeType">12時間/24時間形式設定</param>
        protected string GetTimeFormat(int timeType)
        {
            string strTimeFormat = "";
            // 0 selects a 24-hour clock, and 1 selects a 12-hour clock with the AM/PM designator
            // (tt). Any other value returns "".
            switch (timeType)
            {
                case 0:
                    strTimeFormat = "HH:mm:ss";
                    break;
                case 1:
                    strTimeFormat = "hh:mm:ss tt";
                    break;
            }
            return strTimeFormat;
        }

        /// <summary>
        /// 詳細画面 HTML出力
        /// </summary>
        public void HTMLOutput()
        {
            //ダイアログを表示
            _dialog = new KnowWhoOutputDialog();

            //設定情報（KnowWhoアプリで使用）
            _dialog.BaseSetting = BaseSetting;

            // 検索結果画面をHTMLに出力する
            if (_dialog.OutputThread(this._main, this._detail, this._search, this._server, this._mainSetting, this._detailSetting, this._searchSetting, _strDayFormat, ref this._stdInitSetFlag))
            {
                // This is reached only when OutputThread returns true. Otherwise the dialog is
                // never shown and the flag keeps its earlier value.
                this._dialogOpenFlag = true;

                _dialog.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_OUTPUT_TITLE, 0); 

                // The dialog is modal, so execution waits here until it closes.
                _dialog.ShowDialog();

                // If OutputFlag is still set after the dialog has closed, the cancel handler is
                // called directly with a null sender and null arguments.
                if (_dialog.OutputFlag)
                {
                    _dialog.buttonCancel_Click(null, null);
                }
                else
                {
                    this._dialogOpenFlag = false;
                }
            }
            // This runs whether or not the dialog was shown, and releases the dialog created at
            // the start of this call.
            _dialog.Dispose();
        }
    }
}
