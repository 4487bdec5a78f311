/*
 * Stores search conditions through SetSearch and exports them as HTML through an OutputDialog when
 * its button is clicked. SetSearch copies the camera list, dates, area, image path, SDK engine,
 * category and alarm choices from a SearchConditionRT into fields. The click handler passes those
 * fields, the GetSearchResult delegate and _sfdInitSetFlag, by reference, to a new dialog's
 * OutputThread. The dialog is shown only when OutputThread returns true, and it is disposed in
 * every case.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Lorvolin.FaceMatching.Pages;
using Genetec.Sdk;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCHTMLCreate.xaml の相互作用ロジック
    /// </summary>
    public partial class UCHTMLCreate : UserControl
    {
        /// <summary>
        /// This is a public field assigned directly by callers. The click handler copies whatever
        /// it holds at click time onto the new dialog.
        /// </summary>
        public DelegateGetSearchResultEvent GetSearchResult;                                                    //画面ポップアップ時のHTML出力

        public bool DialogOpenFlag { get { return this._dialogOpenFlag; } }
        private bool _dialogOpenFlag = false;                                                                   //出力ダイアログフラグ

        private bool _sfdInitSetFlag = false;
        public OutputDialog _dialog;

        /// <summary>
        /// These public flags start as true. SetSearch overwrites all three, so the defaults apply
        /// only before the first SetSearch call.
        /// </summary>
        public bool _deleteAlarm = true;
        public bool _blackListAlarm = true;
        public bool _unregisteredAlarm = true;

        private FMUnit _server;
        private ArrayList _cameraList;                                                                          //カメラリスト
        private string _areaName;                                                                               //エリア名
        private string _cameraName;                                                                             //カメラ名
        private string _startDate;
        private string _endDate;
        private string _targetFaceImagePath;

        private IEngine _sdk;                                                                                   //SDK情報

        private string _categoryid;                                                                             //対象者カテゴリー
        private string _categoryName;                                                                           //対象者カテゴリー名

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCHTMLCreate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 検索条件をセットする
        /// </summary>
        /// <param name="search"></param>
        public void SetSearch(SearchConditionRT search, string targetFaceImageURI,IEngine sdk)
        {
            // search is dereferenced without a check, so it must not be null.
            this._server = search.FMUnit;
            // Clone makes a shallow copy of the ArrayList. Later additions to or removals from
            // search.guidList do not change this list, but the elements themselves are shared.
            this._cameraList = (ArrayList)search.guidList.Clone();
            this._startDate = search.startDate;
            this._endDate = search.endDate;
            // Both branches store the argument unchanged, including null.
            if (targetFaceImageURI != null)
            {
                this._targetFaceImagePath = targetFaceImageURI;
            }
            else
            {
                this._targetFaceImagePath = null;
            }

            // This mirrors search.IsDelAlmContain.
            if (search.IsDelAlmContain)
            {
                this._deleteAlarm = true;
            }
            else
            {
                this._deleteAlarm = false;
            }
            
            this._areaName = search.area;

            //SDK情報
            this._sdk = sdk;

            //チェック情報
            this._blackListAlarm = true;
            // Both alarm flags are reset first so that a flag cleared by an earlier SetSearch does
            // not carry over. "0" clears only the black-list flag, "1" clears only the
            // unregistered flag, and any other value keeps both true.
            this._unregisteredAlarm = true;
            //赤枠
            if (search.detectStatus == "0")
            {
                this._blackListAlarm = false;
            }
            //黄枠
            else if (search.detectStatus == "1")
            {
                this._unregisteredAlarm = false;
            }

            // The category id and name are taken together only when the name is non-empty. A null
            // or empty name clears both, even if an id was selected.
            if (!String.IsNullOrEmpty(search.selCategoryName))
            {
                this._categoryid = search.selCategory;
                this._categoryName = search.selCategoryName;
            }
            else
            {
                this._categoryid = null;
                this._categoryName = null;
            }
        }

        /// <summary>
        /// HTML出力ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHTMLOutput_Click(object sender, RoutedEventArgs e)
        {
            //ダイアログを表示
            _dialog = new OutputDialog();
            // The delegate is copied onto the new dialog before OutputThread runs.
            _dialog.GetSearchResult = this.GetSearchResult;
            // 検索結果画面をHTMLに出力する
            if (_dialog.OutputThread(this._server, this._cameraList, this._cameraName,
                this._startDate, this._endDate, this._deleteAlarm, _targetFaceImagePath, this._areaName, this._sdk, this._blackListAlarm, this._unregisteredAlarm, ref _sfdInitSetFlag, this._categoryName))
            {
                // This is reached only when OutputThread returns true. Otherwise the dialog is
                // never shown and the flag is unchanged.
                this._dialogOpenFlag = true;

                _dialog.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_OUTPUT_TITLE, 0); 

                _dialog.ShowDialog();

                // If OutputFlag is still set after the modal dialog closes, the cancel handler is
                // called directly with null arguments and DialogOpenFlag stays true. Otherwise the
                // flag drops back to false.
                if (_dialog.OutputFlag)
                {
                    _dialog.buttonCancel_Click(null, null);
                }
                else
                {
                    this._dialogOpenFlag = false;
                }
            }
            // The dialog is disposed on both paths, but the public _dialog field still refers to
            // it afterward.
            _dialog.Dispose();
        }
    }
}
