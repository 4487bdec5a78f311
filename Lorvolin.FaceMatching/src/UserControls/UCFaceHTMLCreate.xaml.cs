/*
 * A WPF user control that keeps its own copy of face search conditions and, when its output button
 * is clicked, passes them to a FaceOutputDialog to produce search results with images. SetSearch
 * must run before the button is clicked, since the click handler reads only the fields SetSearch
 * fills. The search delegate is forwarded to each new dialog. _sfdInitSetFlag is passed by
 * reference, so whatever the dialog sets in it carries over to later clicks.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Genetec.Sdk;
using Lorvolin.FaceMatching.Pages;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Properties;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCFaceHTMLCreate.xaml の相互作用ロジック
    /// </summary>
    public partial class UCFaceHTMLCreate : UserControl
    {
        #region「デリゲートを使いとフォームの参照を渡す」
        // 検索処理デリゲートを使い、コードビハインドではFormの参照をわたして
        // VMに「検索処理を行って」とメソッド呼べるようにしました。
        public DelegateGetFaceSearchResultEvent GetFaceSearchResult;
        #endregion

        public FaceOutputDialog _dialog;

        /// 保存するダイアログ表示中かどうか
        /// <summary>
        /// 保存するダイアログ表示中かどうか
        /// </summary>
        public bool DialogOpenFlag => _dialogOpenFlag;

        /// <summary>
        /// 言語
        /// </summary>
        public int LangType 
        { 
            get { return _langType; }
            set { _langType = value; }
        }
        private int _langType;

        #region プライベート変数
        /// <summary>
        /// Date format string handed to the dialog with the other conditions.
        /// </summary>
        private string _strDayFormat = "yyyy/MM/dd HH:mm:ss";

        /// ユニット情報
        private FMUnit _server;
        /// SDKへの参照
        private IEngine _sdk;


        /// 検索条件
        private ArrayList _cameraList;
        private string _areaName;
        private string _cameraName;
        private string _startDate;
        private string _endDate;
        private string _targetFaceImagePath1;
        private string _targetFaceImagePath2;
        private string _similarity;


        /// 保存するダイアログ表示中かどうか
        public bool _dialogOpenFlag = false;

        /// <summary>
        /// Lives as long as the control and is updated through the ref argument of OutputThread.
        /// </summary>
        private bool _sfdInitSetFlag = false;
        #endregion


        #region 「コンストラクタ」
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCFaceHTMLCreate()
        {
            InitializeComponent();
        }
        #endregion


        #region 「検索条件セット」
        /// <summary>
        /// A null search or a null cameraList throws here, and the fields already assigned stay
        /// changed.
        /// </summary>
        public void SetSearch(SearchCondition search, IEngine sdk)
        {
            //Searchのセット
            _server = search.FMUnit;
            _sdk = sdk;

            // Clone is a shallow copy, so later edits to the caller's list don't reach this one,
            // but its elements are shared.
            _cameraList = (ArrayList)search.cameraList.Clone();
            _startDate = search.startDate;
            _endDate = search.endDate;
            _targetFaceImagePath1 = search.image1Uri;
            _targetFaceImagePath2 = search.image2Uri;
            _similarity = search.Sim;
            _areaName = search.area;
        }

        #endregion





        #region 「編集＞出力:画像付き検索結果出力」
        /// <summary>
        /// 出力メニュー＞画像付き検索結果出力
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHTMLOutput_Click(object sender, RoutedEventArgs e)
        {
            _dialog = new FaceOutputDialog();

            // Lets the dialog call the search without holding a reference to this control.
            _dialog.GetFaceSearchResult = GetFaceSearchResult;

            ///保存するダイアログ表示中の場合はMessageを追加
            if (_dialog.OutputThread(this._server, this._sdk, this._cameraList, this._cameraName, this._startDate,
                                     this._endDate, this._targetFaceImagePath1, this._targetFaceImagePath2, this._similarity, this._strDayFormat,
                                     this._langType, this._areaName, ref _sfdInitSetFlag))
            {
                // Set only when OutputThread returns true, so the dialog is not shown otherwise.
                _dialogOpenFlag = true;

                _dialog.AddMessage(Properties.Resources.STR_OUTPUT_TITLE, 0, false);

                // Modal, so the lines below run only after the dialog closes.
                _dialog.ShowDialog();

                // The flag is cleared only in the else branch.
                if (_dialog.OutputFlag)
                {
                    _dialog.buttonCancel_Click(null, null);
                }
                else
                {
                    _dialogOpenFlag = false;
                }
            }
            // Runs whether or not the dialog was shown.
            _dialog.Dispose();

        }
        #endregion

    }
}
