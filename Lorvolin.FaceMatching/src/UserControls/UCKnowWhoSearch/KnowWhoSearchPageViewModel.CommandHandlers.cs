/*
 * Supplies the command handlers and event-argument types for a search-result page's view model;
 * each handler turns a button or menu command into a raised event. Every Execute handler runs
 * inside a try block whose failures go to ExceptionAfterProc.AfterProc, and every CanExecute
 * handler returns false if its check throws. The detail-display and detail-HTML commands start a
 * background thread that fetches detail data with SendPersonDetails, then builds a
 * KnowWhoDetailsViewModel on the UI thread through UIDispatcher.Invoke before raising ShowDtlEvent
 * or OutPutHtmlEvent. The _isThreading flag is shared by those two commands and their CanExecute
 * checks: it is set before a thread starts and cleared in the thread's finally block, so only one
 * such run happens at a time. Work passed to the UI thread records its exception in
 * BetweenThreadVariable, and the calling code checks it with CheckException once Invoke returns.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Threading;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// 人照会検索結果用ビューモデルクラス
    /// </summary>
    public partial class KnowWhoSearchPageViewModel : NotifyPropertyChangedBase
    {
        #region メンバー変数
        /// <summary>
        /// 表示対象時間帯
        /// </summary>
        private int _intTimeType = 0;

        /// <summary>
        /// 表示対象平日/休日
        /// </summary>
        private int _intDayType = 0;

        /// <summary>
        /// 言語区分
        /// </summary>
        private int _intLangtype = 0;

        /// <summary>
        /// サマリータイム
        /// </summary>
        private int _intSummer = 0;

        /// <summary>
        /// 検索条件情報
        /// </summary>
        private KnowWhoSearchInfoPanel _objSearchPanel = new KnowWhoSearchInfoPanel();

        /// <summary>
        /// 検索結果情報
        /// </summary>
        private KnowWhoResultPanel _objResultPanel = new KnowWhoResultPanel();

        /// <summary>
        /// 人照会サーバー情報
        /// </summary>
        private ObservableCollection<FMUnit> _lstServerInfo = new ObservableCollection<FMUnit>();

        /// <summary>
        /// 人照会選択中のサーバー
        /// </summary>
        private FMUnit _objSelectedServer = null;

        /// <summary>
        /// 詳細html出力ボタン表示
        /// </summary>
        private System.Windows.Visibility _visHtmlOut = Visibility.Visible;

        /// <summary>
        /// 一覧html出力ボタン表示
        /// </summary>
        private System.Windows.Visibility _visListHtmlOut = Visibility.Visible;

        /// <summary>
        /// 人物登録ボタン表示
        /// </summary>
        private System.Windows.Visibility _visParsonRegist = Visibility.Visible;

        /// <summary>
        /// 別スレッド用
        /// </summary>
        private Thread _thdSending = null;

        /// <summary>
        /// 別スレッド処理中かどうか
        /// </summary>
        private bool _isThreading = false;
        #endregion

        /// <summary>
        /// 顔画像設定用イベント
        /// </summary>
        public class SetFaceImageEventArgs : EventArgs
        {
            /// <summary>
            /// These four values are copied from the view model's _intLangtype, _intDayType and
            /// _intTimeType fields and from the command parameter at the moment the event is
            /// raised, so a handler sees the state as it was at the click.
            /// </summary>
            public int LangType { get; private set; }
            public int DayType { get; private set; }
            public int TimeType { get; private set; }
            public int ImageNum { get; private set; }

            /// <summary>
            /// imgNum is the raw command parameter; it must be a string holding an integer, such as
            /// "2" giving ImageNum 2.
            /// </summary>
            public SetFaceImageEventArgs(int lang, int day, int time, object imgNum)
            {
                this.LangType = lang;
                this.DayType = day;
                this.TimeType = time;
                // A non-string parameter throws InvalidCastException, and a null or non-numeric
                // one makes int.Parse throw; the exception reaches the calling Execute handler's
                // catch block and no event is raised.
                this.ImageNum = int.Parse((string)imgNum);
            }
        }

        /// <summary>
        /// 人照会詳細情報表示用イベント
        /// </summary>
        public class KnowWhoDetailsEventArgs : EventArgs
        {
            /// <summary>
            /// データソース
            /// </summary>
            public KnowWhoDetailsViewModel DtlViewModel { get; private set; }

            /// <summary>
            /// エラーパス
            /// </summary>
            public ErrResult Error { get; private set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="vm">詳細情報</param>
            /// <param name="err">エラーパス</param>
            public KnowWhoDetailsEventArgs(KnowWhoDetailsViewModel vm, ErrResult err)
            {
                // vm is the built detail view model; err is the error from the data fetch and may
                // be null.
                this.DtlViewModel = vm;
                this.Error = err;
            }

        }

        /// <summary>
        /// フィルター関係のイベント引数を操作するクラス
        /// </summary>
        public class PersonImageEventArgs : EventArgs
        {
            /// <summary>
            /// メンバー：設定画像
            /// </summary>
            public System.Windows.Media.Imaging.BitmapImage Image { get; private set; }

            /// <summary>
            /// メンバー：設定画像URL
            /// </summary>
            public string Url { get; private set; }

            /// <summary>
            /// エラーパス
            /// </summary>
            public ErrResult Error { get; private set; }

            /// <summary>
            /// 設定順
            /// </summary>
            public string Num { get; private set; }

            /// <summary>
            /// 人照会パラメータ
            /// </summary>
            public KnowWhoData Data { get; private set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="img">画像</param>
            /// <param name="err">エラーパス</param>
            public PersonImageEventArgs(System.Windows.Media.Imaging.BitmapImage img, ErrResult err, string num, KnowWhoData data)
            {
                // This overload is used by the selected-result handlers; it sets Image, Error, Num
                // and Data and leaves Url null.
                Image = img;
                Error = err;
                Num = num;
                this.Data = data;
            }

            /// <summary>
            /// Takes the image and its URL from a timeline icon; Error stays null, and Data is
            /// supplied by the caller from the icon's face rectangle.
            /// </summary>
            public PersonImageEventArgs(UCTimeLineIcon icon, string num, KnowWhoData data)
            {
                Image = icon.Thumbnail;
                Url = icon.thumbnailUri;
                Num = num;
                this.Data = data;
            }

            /// <summary>
            /// Takes the image and URL from an alarm entry; Error and Data stay null, so receivers
            /// must allow a null Data.
            /// </summary>
            public PersonImageEventArgs(RTAlarmDataList alarm, string num)
            {
                Image = alarm.matchingFace;
                Url = alarm.matchingFaceUri;
                Num = num;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="img">画像</param>
            /// <param name="err">エラーパス</param>
            public PersonImageEventArgs(System.Windows.Media.Imaging.BitmapImage img, ErrResult err,KnowWhoData data)
            {
                // This overload sets no Num, so Num stays null for the registration events that
                // use it.
                Image = img;
                Error = err;
                this.Data = data;
            }
        }

        #region メソッド
        /// <summary>
        /// 詳細情報取得
        /// </summary>
        private KnowWhoDetailsViewModel GetDetailsViewModel(out ErrResult err)
        {
            // vm stays null unless the fetch succeeds and the UI-thread task runs, so callers test
            // it for null before raising an event.
            KnowWhoDetailsViewModel vm = null;
            err = null;
            try
            {
                // Prepares the shared exception state before the UI-thread task, whose catch block
                // sets IsException and Exception for the CheckException call below.
                BetweenThreadVariable.Initialize();

                //情報取得
                dynamic data = null;
                // data is dynamic; when err comes back non-null the UI-thread block is skipped and
                // null is returned together with err.
                SendPersonDetails(out data, out err);

                //情報取得成功
                if (err == null)
                {
                    // The lambda writes the captured local vm, which is returned after
                    // UIDispatcher.Invoke; the view model is built on the UI thread because this
                    // method runs on the background thread.
                    Action task = new Action(() =>
                    {
                        try
                        {
                            vm = new KnowWhoDetailsViewModel();

                            // The new view model takes its settings, search information, selected
                            // item and server information from the current result panel, so it
                            // reflects the selection at the time of the run.
                            vm.DataSetting = _objResultPanel.DataSetting;
                            vm.DtlSetting = _objResultPanel.DtlSetting;
                            vm.DtlSetting = _objResultPanel.DtlSetting;
                            vm.SearchInfo = _objResultPanel.SearchInfo;
                            vm.SearchSetting = _objResultPanel.SearchSetting;
                            vm.SelectedItem = _objResultPanel.SelectedItem;
                            vm.ServerInfo = _objResultPanel.ServerInfo;
                            // Font and image sizes are read as integers from the settings keys
                            // "KnowWhoDtlFontSize" and "KnowWhoDtlImageSize".
                            vm.DtlFontSize = CommonUtil.GetAsInt("KnowWhoDtlFontSize");
                            vm.ImageSize = CommonUtil.GetAsInt("KnowWhoDtlImageSize");

                            //出力ボタン表示設定
                            vm.HtmlOutVisibility = _visHtmlOut;

                            // KnowWhoDtlData is built from the dynamic data, so a missing or
                            // mistyped member surfaces here at run time and is caught below.
                            vm.DtlData = new KnowWhoDtlData(data);

                        }
                        catch (Exception ex)
                        {
                            // The exception is stored instead of being allowed to escape on the UI
                            // thread, so it can be thrown again on this background thread after
                            // Invoke.
                            BetweenThreadVariable.IsException = true;

                            BetweenThreadVariable.Exception = new Utilitys.FaceMatchingException(ex);
                        }
                    });

                    //UIスレッドで処理実行
                    UIDispatcher.Invoke(task);

                    //UIスレッドの例外を再スロー
                    BetweenThreadVariable.CheckException();
                }
            }
            catch (Exception ex)
            {
                // Catches both fetch failures and the exception that CheckException throws again,
                // so the caller gets a return value rather than an exception.
                ExceptionAfterProc.AfterProc(ex);
            }

            return vm;
        }

        /// <summary>
        /// 人照会詳細ウィンドウ表示
        /// </summary>
        private void ShowKnowWhoDetailsWindow()
        {
            // Runs on the background thread started by ShowDtlEventExecute, so ShowDtlEvent is
            // raised on that thread and not on the UI thread.
            try
            {
                ErrResult err = null;

                KnowWhoDetailsViewModel vm = GetDetailsViewModel(out err);

                // With no subscriber or a null vm, nothing is raised and err is not passed on.
                if (this.ShowDtlEvent != null && vm != null)
                {
                    //詳細情報表示イベント
                    this.ShowDtlEvent(this, new KnowWhoDetailsEventArgs(vm, err));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
            finally
            {
                // Clearing the flag in finally re-enables the detail and HTML commands; if it were
                // skipped, ShowDtlEventExecute and OutPutHtmlExecute would return early from then
                // on.
                _isThreading = false;
            }
        }

        /// <summary>
        /// 人照会検索結果Html出力実行
        /// </summary>
        private void OutPutHtmlThreadExec()
        {
            // Runs on the background thread started by OutPutHtmlExecute; it gathers the same
            // detail data as the detail window but raises OutPutHtmlEvent.
            try
            {
                ErrResult err = null;

                KnowWhoDetailsViewModel vm = GetDetailsViewModel(out err);

                if (this.OutPutHtmlEvent != null && vm != null)
                {
                    //Html出力イベント
                    this.OutPutHtmlEvent(this, new KnowWhoDetailsEventArgs(vm, err));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
            finally
            {
                // Shares the flag with the detail-window run, so finishing here also re-enables
                // the detail command.
                _isThreading = false;
            }
        }


        /// <summary>
        /// ステップ１画像設定
        /// </summary>
        /// <param name="parameter">画像番号</param>
        private void SetFaceImageFromListExecute(object parameter)
        {
            try
            {
                // parameter is the image-number string that SetFaceImageEventArgs parses.
                if (this.SetFaceImageFromList != null)
                {
                    //ステップ１画像設定イベント
                    this.SetFaceImageFromList(
                        this, new KnowWhoSearchPageViewModel.SetFaceImageEventArgs(_intLangtype, _intDayType, _intTimeType, parameter));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// ステップ１画像設定可否判定
        /// </summary>
        /// <param name="parameter">画像番号</param>
        private bool SetFaceImageFromListCanExecute(object parameter)
        {
            try
            {
                // Enabled only when a server is selected and the server list is not empty; for
                // example, a null selection with three listed servers returns false.
                int iCnt = 0;
                if(_objSelectedServer != null)
                {
                    iCnt = _lstServerInfo.Count;
                }

                return iCnt > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// スナップ顔１画像設定
        /// </summary>
        /// <param name="parameter">画像番号</param>
        private void SetFaceImageFromSnapExecute(object parameter)
        {
            try
            {
                // Same payload as the list variant, but raised through SetFaceImageFromSnap so the
                // receiver can tell the source apart.
                if (this.SetFaceImageFromSnap != null)
                {
                    //スナップ顔画像設定イベント
                    this.SetFaceImageFromSnap(
                        this, new KnowWhoSearchPageViewModel.SetFaceImageEventArgs(_intLangtype, _intDayType, _intTimeType, parameter));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// スナップ顔１画像設定可否判定
        /// </summary>
        /// <param name="parameter">画像番号</param>
        private bool SetFaceImageFromSnapCanExecute(object parameter)
        {
            try
            {
                // Same rule as SetFaceImageFromListCanExecute: a selected server and a non-empty
                // server list.
                int iCnt = 0;
                if (_objSelectedServer != null)
                {
                    iCnt = _lstServerInfo.Count;
                }

                return iCnt > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 詳細表示ボタンイベント
        /// </summary>
        /// <param name="parameter">未使用</param>
        private void ShowDtlEventExecute(object parameter)
        {
            try
            {
                // Returns early while an earlier detail or HTML run has not yet reached its
                // finally block.
                if (_isThreading)
                {
                    return;
                }
                //スレッドフラグ
                _isThreading = true;

                //スレッド
                this._thdSending = new Thread(new ThreadStart(this.ShowKnowWhoDetailsWindow));
                // As a background thread it does not keep the process alive at shutdown;
                // _thdSending is replaced by each new run.
                this._thdSending.IsBackground = true;
                this._thdSending.Start();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 詳細表示ボタン可否判定
        /// </summary>
        /// <param name="parameter">未使用</param>
        private bool ShowDtlEventCanExecute(object parameter)
        {
            try
            {
                // Disabled when no result is selected or while a background run is active.
                return this._objResultPanel.SelectedItem != null && !_isThreading;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 詳細出力ボタンイベント
        /// </summary>
        /// <param name="parameter">未使用</param>
        private void OutPutHtmlExecute(object parameter)
        {
            try
            {
                // Uses the same _isThreading guard as the detail command, so a detail run and an
                // HTML run cannot overlap.
                if (_isThreading)
                {
                    return;
                }
                //スレッドフラグ
                _isThreading = true;

                //スレッド
                this._thdSending = new Thread(new ThreadStart(this.OutPutHtmlThreadExec));
                this._thdSending.IsBackground = true;
                this._thdSending.Start();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 一覧画面html出力
        /// </summary>
        /// <param name="parameter">未使用</param>
        private void ListOutPutHtmlExecute(object parameter)
        {
            try
            {
                // Unlike the detail HTML output, this runs on the calling thread and passes empty
                // EventArgs, leaving all data gathering to the subscriber.
                if (this.ListOutPutHtmlEvent != null)
                {
                    this.ListOutPutHtmlEvent(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 詳細出力可否判定
        /// </summary>
        /// <param name="parameter">未使用</param>
        private bool OutPutHtmlCanExecute(object parameter)
        {
            try
            {
                // Same rule as the detail command: a selected item and no active background run.
                return this._objResultPanel.SelectedItem != null && !_isThreading;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 「顔フィルターに追加」イベント
        /// </summary>
        /// <param name="parameter">設定順</param>
        private void SetFaceFilterEventExecute(object parameter)
        {
            try
            {
                // Both locals are written by the UI-thread lambda and read after Invoke returns.
                Lorvolin.FaceMatching.Utilitys.ErrResult outError = null;
                System.Windows.Media.Imaging.BitmapImage objFixedSnap = null;
                Action task = new Action(() =>
                {
                    try
                    {
                        //補正済スナップ顔画像取得
                        this._objResultPanel.SelectedItem.GetOriginalSizeImage(out objFixedSnap, out outError);
                    }
                    catch (Exception ex)
                    {
                        BetweenThreadVariable.IsException = true;

                        BetweenThreadVariable.Exception = new Utilitys.FaceMatchingException(ex);
                    }
                });

                //UIスレッドで処理実行
                UIDispatcher.Invoke(task);

                //UIスレッドの例外を再スロー
                BetweenThreadVariable.CheckException();

                // parameter is cast to string to become Num; a non-string parameter throws before
                // the event and goes to AfterProc.
                if (this.SetFaceFilterEvent != null)
                {
                    //顔フィルターに追加イベント
                    this.SetFaceFilterEvent(this, new KnowWhoSearchPageViewModel.PersonImageEventArgs(objFixedSnap, outError, (string)parameter, this._objResultPanel.SelectedItem));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 新規登録
        /// </summary>
        /// <param name="parameter">未使用</param>
        private void NewRegistEventExecute(object parameter)
        {
            try
            {
                // Same UI-thread image fetch as SetFaceFilterEventExecute, but the three-argument
                // constructor leaves Num null.
                Lorvolin.FaceMatching.Utilitys.ErrResult outError = null;
                System.Windows.Media.Imaging.BitmapImage objFixedSnap = null;
                Action task = new Action(() =>
                {
                    try
                    {
                        //補正済スナップ顔画像取得
                        this._objResultPanel.SelectedItem.GetOriginalSizeImage(out objFixedSnap, out outError);
                    }
                    catch (Exception ex)
                    {
                        BetweenThreadVariable.IsException = true;

                        BetweenThreadVariable.Exception = new Utilitys.FaceMatchingException(ex);
                    }
                });

                //UIスレッドで処理実行
                UIDispatcher.Invoke(task);

                //UIスレッドの例外を再スロー
                BetweenThreadVariable.CheckException();

                // The event carries outError as returned by GetOriginalSizeImage, so the
                // subscriber must check Error as well as Image.
                if (this.NewRegistEvent != null)
                {
                    //新規登録イベント
                    this.NewRegistEvent(this, new KnowWhoSearchPageViewModel.PersonImageEventArgs(objFixedSnap, outError, this._objResultPanel.SelectedItem));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 追加登録
        /// </summary>
        /// <param name="parameter">未使用</param>
        private void AddRegistEventExecute(object parameter)
        {
            try
            {
                // Same flow as NewRegistEventExecute; only the raised event, AddRegistEvent,
                // differs.
                Lorvolin.FaceMatching.Utilitys.ErrResult outError = null;
                System.Windows.Media.Imaging.BitmapImage objFixedSnap = null;
                Action task = new Action(() =>
                {
                    try
                    {
                        //補正済スナップ顔画像取得
                        this._objResultPanel.SelectedItem.GetOriginalSizeImage(out objFixedSnap, out outError);
                    }
                    catch (Exception ex)
                    {
                        BetweenThreadVariable.IsException = true;

                        BetweenThreadVariable.Exception = new Utilitys.FaceMatchingException(ex);
                    }
                });

                //UIスレッドで処理実行
                UIDispatcher.Invoke(task);

                //UIスレッドの例外を再スロー
                BetweenThreadVariable.CheckException();

                if (this.AddRegistEvent != null)
                {
                    //追加登録イベント
                    this.AddRegistEvent(this, new KnowWhoSearchPageViewModel.PersonImageEventArgs(objFixedSnap, outError, this._objResultPanel.SelectedItem));
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 「顔フィルターに追加」可否判定
        /// </summary>
        /// <param name="parameter">未使用</param>
        private bool SetFaceFilterEventCanExecute(object parameter)
        {
            try
            {
                // Also gates the filter command; enabled only with a selected item and no active
                // background run.
                return this._objResultPanel.SelectedItem != null && !_isThreading;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 「顔フィルター１に設定」イベント
        /// </summary>
        /// <param name="parameter">タイムラインアイコン / アラームデータ</param>
        private void SetFilter1ByOtherTabEventExecute(object parameter)
        {
            try
            {
                // Stays null for any parameter that is neither a UCTimeLineIcon nor an
                // RTAlarmDataList, and then no event is raised.
                KnowWhoSearchPageViewModel.PersonImageEventArgs icon = null;

                if (parameter is UCTimeLineIcon)
                {
                    UCTimeLineIcon tmpIcon = (UCTimeLineIcon)parameter;
                    // Only the timeline-icon branch builds a KnowWhoData from the icon's face_x,
                    // face_y, face_w and face_h values.
                    KnowWhoData data = new KnowWhoData(tmpIcon.face_x, tmpIcon.face_y, tmpIcon.face_w, tmpIcon.face_h);
                    // Num "5" marks this handler; the sibling handlers pass "6" and "7" to the
                    // same KnowWhoTabSelectEvent, so the receiver tells them apart only by Num.
                    icon = new KnowWhoSearchPageViewModel.PersonImageEventArgs(tmpIcon, "5", data);
                }
                else if (parameter is RTAlarmDataList)
                {
                    RTAlarmDataList tmpIcon = (RTAlarmDataList)parameter;
                    // The alarm branch passes no KnowWhoData, so Data is null in the raised
                    // arguments.
                    icon = new KnowWhoSearchPageViewModel.PersonImageEventArgs(tmpIcon, "5");
                }

                if (this.KnowWhoTabSelectEvent != null && icon != null)
                {
                    //人照会タブ選択イベント
                    this.KnowWhoTabSelectEvent(this, icon);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 「顔フィルター２に設定」イベント
        /// </summary>
        /// <param name="parameter">タイムラインアイコン / アラームデータ</param>
        private void SetFilter2ByOtherTabEventExecute(object parameter)
        {
            try
            {
                // Same type dispatch as SetFilter1ByOtherTabEventExecute, with Num "6" instead of
                // "5".
                KnowWhoSearchPageViewModel.PersonImageEventArgs icon = null;

                if (parameter is UCTimeLineIcon)
                {
                    UCTimeLineIcon tmpIcon = (UCTimeLineIcon)parameter;
                    // Face rectangle taken from the icon, as in the other two dispatch handlers.
                    KnowWhoData data = new KnowWhoData(tmpIcon.face_x, tmpIcon.face_y, tmpIcon.face_w, tmpIcon.face_h);
                    icon = new KnowWhoSearchPageViewModel.PersonImageEventArgs(tmpIcon, "6", data);
                }
                else if (parameter is RTAlarmDataList)
                {
                    RTAlarmDataList tmpIcon = (RTAlarmDataList)parameter;
                    icon = new KnowWhoSearchPageViewModel.PersonImageEventArgs(tmpIcon, "6");
                }

                if (this.KnowWhoTabSelectEvent != null && icon != null)
                {
                    //人照会タブ選択イベント
                    this.KnowWhoTabSelectEvent(this, icon);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 「簡易検索」イベント
        /// </summary>
        /// <param name="parameter">タイムラインアイコン / アラームデータ</param>
        private void QuickSearchEventExecute(object parameter)
        {
            try
            {
                // Same type dispatch again, with Num "7"; the event raised is still
                // KnowWhoTabSelectEvent.
                KnowWhoSearchPageViewModel.PersonImageEventArgs icon = null;

                if (parameter is UCTimeLineIcon)
                {
                    UCTimeLineIcon tmpIcon = (UCTimeLineIcon)parameter;
                    KnowWhoData data = new KnowWhoData(tmpIcon.face_x, tmpIcon.face_y, tmpIcon.face_w, tmpIcon.face_h);
                    icon = new KnowWhoSearchPageViewModel.PersonImageEventArgs(tmpIcon, "7", data);
                }
                else if (parameter is RTAlarmDataList)
                {
                    RTAlarmDataList tmpIcon = (RTAlarmDataList)parameter;
                    icon = new KnowWhoSearchPageViewModel.PersonImageEventArgs(tmpIcon, "7");
                }

                // No event is raised for an unrecognised parameter or when nothing is subscribed.
                if (this.KnowWhoTabSelectEvent != null && icon != null)
                {
                    //人照会タブ選択イベント
                    this.KnowWhoTabSelectEvent(this, icon);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 「顔フィルター１,２に設定」可否判定
        /// </summary>
        /// <param name="parameter">未使用</param>
        private bool SetFilterByOtherTabEventCanExecute(object parameter)
        {
            try
            {
                // The enabled state ignores parameter and depends only on
                // CommonUtil.IsKnowWhoServerEnabled; any exception from reading it disables the
                // command.
                return CommonUtil.IsKnowWhoServerEnabled;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
