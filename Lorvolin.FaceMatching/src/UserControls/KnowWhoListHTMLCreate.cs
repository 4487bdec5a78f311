/*
 * Exports a list of KnowWhoData records as HTML through a KnowWhoListOutputDialog. The constructor
 * reads the language, day, time and summer values from a KnowWhoSearchPageViewModel into
 * BaseSetting, builds the date/time format from the day and time types, and takes the record list,
 * search information, server and settings from its ResultPanel. HTMLOutput passes this stored
 * state to OutputThread, shows the dialog only when that call returns true, and disposes the
 * dialog afterward. _stdInitSetFlag goes to OutputThread by reference, so its value persists
 * between exports made by the same instance.
 */
using System.Collections.ObjectModel;
using Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    public class KnowWhoListHTMLCreate
    {
        #region クラス内変数
        /// <summary>
        /// A fresh dialog is created for each HTMLOutput call and disposed before that call
        /// returns.
        /// </summary>
        private KnowWhoListOutputDialog _dialog;

        /// <summary>
        /// 画面情報
        /// </summary>
        private ObservableCollection<KnowWhoData> _main;
        private KnowWhoSearchInfo _search;

        //サーバ
        private FMUnit _server;

        /// <summary>
        /// データ設定
        /// </summary>
        private KnowWhoDataSetting _mainSetting;
        private KnowWhoSearchSetting _searchSetting;

        //年月日フォーマット
        private string _strDayFormat = "yyyy/MM/dd HH:mm:ss";

        //出力ダイアログフラグ
        private bool _dialogOpenFlag = false;
        /// <summary>
        /// This turns true just before the dialog is shown. It goes back to false only if
        /// OutputFlag is false once the dialog closes.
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
        /// <param name="vm">vm</param>
        public KnowWhoListHTMLCreate(KnowWhoSearchPageViewModel vm)
        {
            // A null view model leaves BaseSetting and every data field null, so HTMLOutput would
            // pass nulls to OutputThread. Otherwise BaseSetting becomes a four-element array:
            // index 0 LangType, 1 DayType, 2 TimeType, 3 Summer.
            if (vm == null) return;

            //設定情報
            BaseSetting = new int[] { 
                vm.LangType,
                vm.DayType,
                vm.TimeType,
                vm.Summer 
            };

            //年月日フォーマット
            this.SetDayFormat(vm.DayType, vm.TimeType);

            //出力情報データ
            this.SetOutputInfo(vm.ResultPanel.KnowWhoDataList, vm.ResultPanel.SearchInfo, vm.ResultPanel.ServerInfo, vm.ResultPanel.DataSetting, vm.ResultPanel.SearchSetting);

        }

        /// <summary>
        /// 出力情報データのセット
        /// </summary>
        /// <param name="main">ObservableCollection<KnowWhoData></param>
        /// <param name="search">KnoWhoSearchInfo</param>
        /// <param name="server">FMUnit</param>
        /// <param name="mainSetting">KnoWhoDataSetting</param>
        /// <param name="searchSetting">KnoWhoSearchSetting</param>
        public void SetOutputInfo(ObservableCollection<KnowWhoData> main, KnowWhoSearchInfo search, FMUnit server,
                                KnowWhoDataSetting mainSetting, KnowWhoSearchSetting searchSetting)
        {
            //出力情報
            _main = main;
            // The collection reference itself is kept, not a copy, so items added or removed
            // before HTMLOutput are what OutputThread sees.
            _search = search;
            _server = server;
            //データ設定
            _mainSetting = mainSetting;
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

            // For example, dayType 4 with timeType 0 gives "yyyy/MM/dd HH:mm:ss", the same as the
            // field's default. A type outside either switch contributes "", leaving only the other
            // part beside the space.
            _strDayFormat = strDateFormat + " " + strTimeFormat;
        }
        /// <summary>
        /// 年月日のフォーマット
        /// </summary>
        /// <param name="dayType">年月日のフォーマットタイプ</param>
        protected string GetDateFormat(int dayType)
        {
            string strDateFormat = "";
            // There are five day layouts, 0 to 4, and the MMM forms print the abbreviated month
            // name. Any other value returns "".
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
            // 0 gives a 24-hour HH clock, and 1 gives a 12-hour hh clock plus the tt AM/PM
            // designator.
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
        /// 一覧画面 HTML出力
        /// </summary>
        public void HTMLOutput()
        {
            //ダイアログを表示
            _dialog = new KnowWhoListOutputDialog();

            //設定情報（KnowWhoアプリで使用）
            _dialog.BaseSetting = BaseSetting;

            // 検索結果画面をHTMLに出力する
            if (_dialog.OutputThread(this._main, this._search, this._server, this._mainSetting, this._searchSetting, _strDayFormat, ref this._stdInitSetFlag))
            {
                // This is set only after OutputThread returns true. A false return skips showing
                // the dialog and leaves this flag unchanged.
                this._dialogOpenFlag = true;

                _dialog.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_OUTPUT_TITLE, 0); //出力中...

                // Execution blocks here until the dialog closes.
                _dialog.ShowDialog();

                // If OutputFlag is still set after the dialog closes, the cancel handler is called
                // directly with null arguments and the open flag stays true.
                if (_dialog.OutputFlag)
                {
                    _dialog.buttonCancel_Click(null, null);
                }
                else
                {
                    this._dialogOpenFlag = false;
                }
            }
            // This is reached on both paths, so the dialog is disposed even when it was never
            // shown.
            _dialog.Dispose();
        }
    }
}
