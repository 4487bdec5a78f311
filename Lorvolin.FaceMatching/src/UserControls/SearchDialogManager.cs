/*
 * Runs an ISearchProcess on a background thread while a modal UCSearchDialog blocks the calling
 * thread, and lets the user cancel it through an ISearchCancel. ShowDialog starts the worker on
 * Exec, wires the dialog's cancel event to ChangeStateCancel, then waits in the modal dialog until
 * one of those two methods closes it. Both paths write the status field and the result, which the
 * caller reads afterwards through GetState and GetData. SetProcess and SetCancel have to be called
 * before ShowDialog, because the worker reads execProcess as soon as it starts. The worker's
 * progress updates go through the dialog's Dispatcher, and exceptions are stored in
 * BetweenThreadVariable instead of being thrown.
 */
using System;
using System.Threading;
using System.Windows;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 処理中ダイアログに関する外とのやり取りを行うクラスです。
    /// </summary>
    public class SearchDialogManager
    {
        /// <summary>プロセス処理を現在処理中であるか。</summary>
        private static volatile SearchDialogState state = SearchDialogState.INIT;
        /// <summary>処理中メソッド実行スレッド</summary>
        private Thread threadSearch = null;
        /// <summary>プロセス処理された結果の返却用</summary>
        private Object resData = null;
        /// <summary>キャンセル実行クラス</summary>
        private ISearchCancel execCancel = null;
        /// <summary>プロセス処理実行クラス</summary>
        private ISearchProcess execProcess = null;
        /// <summary>処理中ダイアログオブジェクト</summary>
        UCSearchDialog dialog = new UCSearchDialog();
        /// <summary>ダイアログクローズデリゲート</summary>
        private delegate void DialogCloseDelegate();

        /// <summary>
        /// コンストラクター
        /// </summary>
        public SearchDialogManager()
        {

        }

        #region プロパティ操作
        /// <summary>
        /// プロセス実行クラスへの参照を保持する
        /// </summary>
        /// <param name="execProcess"></param>
        public void SetProcess(ISearchProcess execProcess)
        {
            // Only stored here. Exec reads it on the worker thread, and when it is null Exec runs
            // no process and just closes the dialog.
            this.execProcess = execProcess;
        }
        /// <summary>
        /// キャンセル実行クラスへの参照を保持する
        /// </summary>
        /// <param name="execCancel"></param>
        public void SetCancel(ISearchCancel execCancel)
        {
            // Optional. When null, a cancel still aborts the worker and closes the dialog, but the
            // state is left unchanged and no completion method is called.
            this.execCancel = execCancel;
        }
        /// <summary>
        /// 処理中ダイアログの状態を返す
        /// </summary>
        /// <returns></returns>
        public SearchDialogState GetState()
        {
            // state is static, so every SearchDialogManager instance reads and writes the same
            // value. It is volatile because Exec sets it from the worker thread.
            return state;
        }

        /// <summary>
        /// プロセス処理された結果を返す
        /// </summary>
        /// <returns></returns>
        public Object GetData()
        {
            // Holds whatever ExecProcess returned, including an ErrResult or null. It stays null
            // if the process never ran or was aborted before returning.
            return resData;
        }
        #endregion

        /// <summary>
        /// この処理中ダイアログを表示する
        /// </summary>
        public void ShowDialog()
        {
            // Failures here are recorded in BetweenThreadVariable rather than propagated to the
            // caller.
            try
            {
                //スレッド起動
                threadSearch = new Thread(new ThreadStart(Exec));
                // A background thread does not keep the application alive if it exits while the
                // process is still running.
                threadSearch.IsBackground = true;
                threadSearch.Start();

                // Routes the dialog's cancel confirmation to ChangeStateCancel, which aborts the
                // worker.
                dialog.SearchCancelClick += new UCSearchDialog.CancelOKClick(ChangeStateCancel);

                //ダイアログ表示
                state = SearchDialogState.SHOW;
                // This call is modal and blocks until Exec or ChangeStateCancel closes the dialog.
                // Meanwhile the worker marshals its UI work onto this thread.
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 長時間警告文言表示
        /// </summary>
        public void SetWarnigText()
        {
            try
            {
                // The label is set with no Dispatcher check, so this must run on the dialog's
                // thread. From another thread WPF throws, and the catch below records the error.
                dialog.label2.Text = Resources.STR_SEARCH_LONGTIME;
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
        }

        #region プログレスバーの状態設定
        /// <summary>
        /// プログレスバーの表示を変更する
        /// </summary>
        /// <param name="fShow">true:表示, false:非表示</param>
        public void DispProgressBar(bool fShow)
        {

            // When called from the worker, the call is replayed synchronously on the dialog's
            // thread, where CheckAccess is true and the code below runs.
            if (!dialog.Dispatcher.CheckAccess())
            {
                dialog.Dispatcher.Invoke(new Action(
                    delegate()
                    {
                        DispProgressBar(fShow);
                    }
               ));
                return;
            }

            if (fShow)
            {
                dialog.progressSearch.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the bar's layout space, so the dialog does not
                // reflow when the bar is toggled.
                dialog.progressSearch.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// プログレスバーの値を変更する
        /// </summary>
        /// <param name="progvalue"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        public void SetProgValue(int progvalue, int max, int min)
        {

            // Same marshalling as in DispProgressBar. Invoke waits, so the worker continues only
            // after the bar has been updated.
            if (!dialog.Dispatcher.CheckAccess())
            {
                dialog.Dispatcher.Invoke(new Action(
                    delegate()
                    {
                        SetProgValue(progvalue, max, min);
                    }
               ));
                return;
            }

            // A bar that is still indeterminate is switched to a determinate one on the first
            // value, and DoEvents lets that change render before the value is set.
            if (dialog.progressSearch.IsIndeterminate)
            {
                dialog.progressSearch.IsIndeterminate = false;
                DoEvents();
            }

            //プログレス値を設定する

            if (min > max) max = min;
            // The line above makes min <= max, and the value is then held inside the range.
            // Example: progvalue 150 with min 0 and max 100 shows 100; min 10 with max 5 becomes a
            // 10 to 10 range showing 10.
            dialog.progressSearch.Minimum = min;
            dialog.progressSearch.Maximum = max;
            if (progvalue < min) progvalue = min;
            if (progvalue > max) progvalue = max;
            dialog.progressSearch.Value = progvalue;
            DoEvents();
        }
        #endregion

        #region DoEvent処理
        /// <summary>
        /// 待機中のイベントを処理する
        /// </summary>
        private void DoEvents()
        {
            try
            {
                // Pushes a nested message loop that runs until a Background-priority callback
                // executes. Because Background is below input and render priority, the pending
                // work with higher priority is processed first.
                System.Windows.Threading.DispatcherFrame df = new System.Windows.Threading.DispatcherFrame();

                System.Windows.Threading.DispatcherOperationCallback callback = delegate(object obj)
                {
                    ((System.Windows.Threading.DispatcherFrame)obj).Continue = false;
                    return null;
                };

                // CurrentDispatcher is the dialog's dispatcher here only because callers have
                // already moved onto the dialog's thread.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    callback,
                    df);

                // Blocks here, pumping messages, until the callback sets Continue to false.
                System.Windows.Threading.Dispatcher.PushFrame(df);
            }
            catch
            {
                //例外は握りつぶす
            }
        }
        #endregion

        #region キャンセル状態変更
        /// <summary>
        /// キャンセルボタン押下及びキャンセルダイアログのOKボタン押下でこのメソッドが実行される
        /// </summary>
        private void ChangeStateCancel()
        {
            // Called through the dialog's SearchCancelClick event. The worker is aborted first,
            // and its catch then returns without touching the state or the dialog.
            try
            {
                //実行スレッドをClose
                threadSearch.Abort();
                threadSearch = null;
                if (execCancel != null)
                {
                    //キャンセル実行時処理
                    bool ret = execCancel.ExecCancel();
                    // A true result from ExecCancel gives CLOSE and false gives ERROR. Without an
                    // execCancel the state keeps its previous value.
                    if (ret)
                    {
                        //正常にキャンセル処理ができた場合
                        state = SearchDialogState.CLOSE;
                    }
                    else
                    {
                        //キャンセル処理に失敗した場合
                        state = SearchDialogState.ERROR;
                    }
                }

                //ダイアログクローズ
                dialog.Close();

                //処理中画面結果返却用メソッド実行
                if (execCancel != null)
                {
                    //処理中画面結果返却用メソッド実行
                    execCancel.CompleteCancel();
                }
            }
            catch (System.Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
        }
        #endregion

        #region プロセス処理
        /// <summary>
        /// 処理中ダイアログ上でプロセスを実行する
        /// </summary>
        private void Exec()
        {
            // Runs on the worker thread started by ShowDialog, so changes to the dialog go through
            // its Dispatcher.
            try
            {
                if (execProcess != null)
                {
                    //プロセス処理
                    resData = execProcess.ExecProcess();
                    //プロセスの戻りデータがnull以外（成功）かつエラー結果でない場合
                    if (resData != null && !(resData is ErrResult))
                    {
                        // For a usable result (not null and not an ErrResult), any open cancel
                        // confirmation is closed and the cancel button is hidden before ResultDisp
                        // runs.
                        if (dialog.IsSearchCanceldialogShown)
                        {
                            //処理キャンセル確認ダイアログが開いていたら閉じる
                            dialog.Dispatcher.Invoke(new DialogCloseDelegate(dialog.Dialog.Close));
                        }
                        Action act = new Action(delegate()
                        {
                            try
                            {
                                //プロパティ値アップデート(ボタン表示設定)
                                dialog.cancel.Visibility = Visibility.Hidden;
                            }
                            catch
                            {
                            }
                        });
                        // Send is the highest dispatcher priority and Invoke waits, so the button
                        // is hidden before ResultDisp is called.
                        dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, act);
                        // ResultDisp runs on this worker thread, not on the dialog's thread.
                        execProcess.ResultDisp(resData);
                    }
                    // Only null counts as failure here. An ErrResult skips ResultDisp but still
                    // sets SUCCESS.
                    if (resData != null)
                    {
                        //戻りデータがnull以外（成功）の場合
                        state = SearchDialogState.SUCCESS;
                    }
                    else
                    {
                        //成功以外
                        state = SearchDialogState.ERROR;
                    }
                }


                //ダイアログクローズ
                if (!dialog.IsSearchCanceldialogShown)
                {
                    // Closing the main dialog ends the modal ShowDialog call on the caller's
                    // thread.
                    dialog.Dispatcher.Invoke(new DialogCloseDelegate(dialog.Close));
                }
                else
                {
                    // With the confirmation open, both dialogs are closed, the child first and
                    // then the main dialog.
                    dialog.Dispatcher.Invoke(new DialogCloseDelegate(dialog.Dialog.Close));
                    dialog.Dispatcher.Invoke(new DialogCloseDelegate(dialog.Close));
                }
                // CompleteProcess runs on the worker thread after the dialog has closed, including
                // when the result was null.
                if (execProcess != null)
                {
                    //処理中画面結果返却用メソッド実行
                    execProcess.CompleteProcess();
                }

            }
            catch (Exception ex)
            {
                //キャンセルによるスレッド中断はエラーとして扱わない
                // ExecProcess wraps the abort in FaceMatchingException, so the thread state is
                // checked rather than the exception type.
                if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0)
                {
                    // An abort from ChangeStateCancel leaves the state, the dialog and the
                    // completion to that method, so nothing is recorded here.
                    return;
                }
                // Any other failure is recorded, and the dialog is closed so that the caller's
                // ShowDialog returns. The state keeps whatever value it had.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
                //処理中ダイアログ閉じるように指定
                dialog.Dispatcher.Invoke(new DialogCloseDelegate(dialog.Close));
                //スレッドが残っていたらクローズする
                if (threadSearch != null)
                {
                    // threadSearch is the thread running this code, so this aborts the worker
                    // itself.
                    threadSearch.Abort();
                    threadSearch = null;
                }
            }
        }


        #endregion

    }

    /// <summary>
    /// 処理中ダイアログのステータスを表す
    /// </summary>
    public class SearchDialogState
    {
        /// <summary>初期化状態</summary>
        internal static readonly SearchDialogState INIT = new SearchDialogState("init");
        /// <summary>処理が正常に終了した場合</summary>
        internal static readonly SearchDialogState SUCCESS = new SearchDialogState("success");
        /// <summary>ダイアログが表示された場合</summary>
        internal static readonly SearchDialogState SHOW = new SearchDialogState("show");
        /// <summary>ダイアログが閉じられた場合</summary>
        internal static readonly SearchDialogState CLOSE = new SearchDialogState("close");
        /// <summary>処理中エラーが発生した場合</summary>
        internal static readonly SearchDialogState ERROR = new SearchDialogState("error");

        /// <summary>状態保持用</summary>
        private String state = null;

        /// <summary>
        /// 状態保持
        /// </summary>
        /// <param name="state"></param>
        private SearchDialogState(String state)
        {
            // The constructor is private, so the five static fields are the only instances.
            this.state = state;
        }

        /// <summary>
        /// 文字列表現
        /// </summary>
        /// <returns></returns>
        public string ToString()
        {
            // Returns the lowercase name given at construction, such as "success".
            return state;
        }

        /// <summary>
        /// 状態比較
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Equals(Object obj)
        {
            // Two states are equal when their names match. Anything that is not a
            // SearchDialogState, including null, is unequal.
            SearchDialogState objState = obj as SearchDialogState;
            if (objState == null)
            {
                return false;
            }
            return state.Equals(objState.ToString());
        }
    }
}
