/*
 * Holds the state a KnowWho detail view binds to: the detail record, font and crop-image sizes,
 * the original-size cropped photo, the HTML button's visibility and a four-slot settings array.
 * Each setter declared here stores its value and then raises a change notification through the
 * inherited RaisePropertyChanged, so the view refreshes after every assignment. The HTML-output
 * and close buttons are exposed as lazily built commands whose handlers only raise OutPutHtmlEvent
 * or CloseEvent. Whoever subscribes to those events does the actual output or closing. Exceptions
 * thrown by those subscribers are handed to ExceptionAfterProc.AfterProc instead of escaping from
 * the command.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// KnowWhoSearch詳細結果ビューのModel
    /// </summary>
    /// <remarks></remarks>
    public class KnowWhoDetailsViewModel : KnowWhoResultBase
    {
        #region 変数

        /// <summary>
        /// HTML出力コマンド
        /// </summary>
        private ICommand _cmdOutPutHtml = null;

        /// <summary>
        /// Closeコマンド
        /// </summary>
        private ICommand _cmdClose = null;

        /// <summary>
        /// KnowWhoDetailデータ
        /// </summary>
        private KnowWhoDtlData _objDtlData = null;

        /// <summary>
        /// KnowWhoDetailのフォントサイズ
        /// </summary>
        private int _intFontSize = 15;

        /// <summary>
        /// KnowWhoDetail写真切取の表示サイズ
        /// </summary>
        private int _intImageSize = 300;

        /// <summary>
        /// 追加基本設定の値
        /// </summary>
        private int[] _intBaseSetting = new int[4];

        /// <summary>
        /// KnowWhoDetailの原寸表示(切出し)写真
        /// </summary>
        private BitmapImage _imgOriginal = null;

        /// <summary>
        /// HTML出力ボタンの表示状態
        /// </summary>
        private Visibility _visHtmlOut = Visibility.Visible;

        #endregion

        #region イベント

        /// <summary>
        /// HTMLファイル出力ボタンプレス時イベント
        /// </summary>
        public event EventHandler<EventArgs> OutPutHtmlEvent;

        /// <summary>
        /// ウィンドウクローズイベント
        /// </summary>
        public event EventHandler<EventArgs> CloseEvent;

        #endregion

        #region プロパティ

        /// <summary>
        /// KnowWhoDetailデータ
        /// </summary>
        public KnowWhoDtlData DtlData
        {
            // The whole detail record is one bound object, so replacing it raises DtlData once and
            // every field bound through it re-reads its value.
            get { return _objDtlData; }
            set
            {
                this._objDtlData = value;
                base.RaisePropertyChanged("DtlData");
            }
        }

        /// <summary>
        /// KnowWhoDetailのフォントサイズ
        /// </summary>
        public int DtlFontSize
        {
            // Font size for the detail text, 15 until set; the value is stored as given, with no
            // range check.
            get { return _intFontSize; }
            set
            {
                this._intFontSize = value;
                base.RaisePropertyChanged("DtlFontSize");
            }
        }

        /// <summary>
        /// KnowWhoDetail写真切取の表示サイズ
        /// </summary>
        public int ImageSize
        {
            // Display size for the cropped photo, 300 until set; like the font size it is passed
            // to the view unchecked.
            get { return _intImageSize; }
            set
            {
                this._intImageSize = value;
                base.RaisePropertyChanged("ImageSize");
            }
        }

        /// <summary>
        /// 追加基本設定の言語設定
        /// </summary>
        public int LangType
        {
            get { return _intBaseSetting[0]; }
            set
            {
                // LangType, DayType, TimeType and Summer read and write slots 0 to 3 of the
                // settings array. Each of their setters announces "BaseSetting" rather than its
                // own name, so bindings that read the array are told to refresh.
                _intBaseSetting[0] = value;
                base.RaisePropertyChanged("BaseSetting");
            }
        }

        /// <summary>
        /// 追加基本設定の日付形式設定
        /// </summary>
        public int DayType
        {
            get { return _intBaseSetting[1]; }
            set
            {
                _intBaseSetting[1] = value;
                base.RaisePropertyChanged("BaseSetting");
            }
        }

        /// <summary>
        /// 追加基本設定の時刻形式設定
        /// </summary>
        public int TimeType
        {
            get { return _intBaseSetting[2]; }
            set
            {
                _intBaseSetting[2] = value;
                base.RaisePropertyChanged("BaseSetting");
            }
        }

        /// <summary>
        /// 追加基本設定の曜日形式設定
        /// </summary>
        public int Summer
        {
            get { return _intBaseSetting[3]; }
            set
            {
                _intBaseSetting[3] = value;
                base.RaisePropertyChanged("BaseSetting");
            }
        }

        /// <summary>
        /// 追加基本設定
        /// </summary>
        public int[] BaseSetting
        {
            get { return _intBaseSetting; }
            set
            {
                // Replacing the array swaps the storage behind all four slot properties at once.
                // An array shorter than four elements makes their getters and setters throw
                // IndexOutOfRangeException.
                _intBaseSetting = value;
                base.RaisePropertyChanged("BaseSetting");
            }
        }
        /// <summary>
        /// HTML出力ボタンプロパティ
        /// </summary>
        /// <returns>true:押下可能、false:押下不可</returns>
        /// <remarks></remarks>
        public ICommand OutPutHtmlCommand
        {
            get
            {
                // The command is created on the first read and the same instance is returned
                // afterwards, so handlers the view attaches to it stay attached.
                if (this._cmdOutPutHtml == null)
                    this._cmdOutPutHtml = new DelegateCommand()
                    {
                        ExecuteHandler = OutPutHtmlExecute,
                        CanExecuteHandler = OutPutHtmlCanExecute
                    };
                return this._cmdOutPutHtml;
            }
        }
        /// <summary>
        /// 閉じるボタンプロパティ
        /// </summary>
        /// <returns>true:押下可能、false:押下不可</returns>
        /// <remarks></remarks>
        public ICommand CloseCommand
        {
            get
            {
                // Built lazily in the same way as the HTML command, so every read returns one
                // shared instance.
                if (this._cmdClose == null)
                    this._cmdClose = new DelegateCommand()
                    {
                        ExecuteHandler = CloseExecute,
                        CanExecuteHandler = CloseCanExecute
                    };
                return this._cmdClose;
            }
        }

        /// <summary>
        /// KnowWhoDetailの原寸表示(切出し)写真
        /// </summary>
        public BitmapImage OriginalSizeImage
        {
            get { return _imgOriginal; }
            set
            {
                this._imgOriginal = value;
                base.RaisePropertyChanged("OriginalSizeImage");
            }
        }
        /// <summary>
        /// HTML出力ボタンの表示状態
        /// </summary>
        public Visibility HtmlOutVisibility
        {
            get { return _visHtmlOut; }
            set
            {
                // Lets the owner hide the HTML button without touching the command, which stays
                // executable.
                this._visHtmlOut = value;
                base.RaisePropertyChanged("HtmlOutVisibility");
            }
        }
        #endregion

        #region HTML出力ボタン

        #region Executeメソッド
        private void OutPutHtmlExecute(object parameter)
        {
            try
            {
                // With no subscriber, pressing the button does nothing. An exception from a
                // subscriber is caught and passed to AfterProc, so executing the command does not
                // throw.
                if (this.OutPutHtmlEvent != null)
                {
                    this.OutPutHtmlEvent(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion

        #region CanExecuteメソッド
        private bool OutPutHtmlCanExecute(object parameter)
        {
            try
            {
                // The HTML button is always enabled; whether it appears is decided by
                // HtmlOutVisibility.
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #endregion

        #region 閉じるボタン

        #region Executeメソッド

        /// <summary>
        /// Closeコマンド実行イベント
        /// </summary>
        /// <param name="parameter"></param>
        private void CloseExecute(object parameter)
        {
            try
            {
                // As with HTML output, closing only notifies subscribers, and their exceptions go
                // to AfterProc.
                if (this.CloseEvent != null)
                {
                    this.CloseEvent(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion

        #region CanExecuteメソッド

        /// <summary>
        /// Close実行可能判定イベント
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CloseCanExecute(object parameter)
        {
            // Closing is available in every state.
            return true;
        }
        #endregion

        #endregion
    }
}
