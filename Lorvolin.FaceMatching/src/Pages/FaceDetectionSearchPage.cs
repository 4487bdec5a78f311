/*
 * Registers a workspace page through its descriptor and backs it with a single
 * FaceDetectionSearchPageView. Initialize sets that view, initializes it with the workspace and
 * registers it under a name derived from PAGE_NAME. No state is saved: Serialize returns null and
 * Deserialize ignores its data.
 */
using System.Windows;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Defines your page content and logic.
    /// </summary>
    [Page(typeof(FaceDetectionSearchPageDescriptor))]
    public class FaceDetectionSearchPage : Genetec.Sdk.Workspace.Pages.Page
    {
        private FaceDetectionSearchPageView mainView = new FaceDetectionSearchPageView();
        private const string PAGE_NAME = "FaceDetectionSearchPageView";

        #region Life Cycle Methods
        /// <summary>
        /// デシリアライズ処理
        /// </summary>
        protected override void Deserialize(byte[] data)
        {
        }
        /// <summary>
        /// 設定初期化
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                View = mainView;
                mainView.Initialize(Workspace);
                //タブハックを設定
                string guidNm = CommonUtil.getPageName(PAGE_NAME);
                CommonUtil.setFaceDetectionSearchPageView(guidNm, mainView, Workspace);
            }
            catch (System.Exception ex)
            {
                // A failure is handled by ExceptionAfterProc and not rethrown, so the page still
                // loads.
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        /// <summary>
        /// シリアライズ処理
        /// </summary>
        protected override byte[] Serialize()
        {
            return null;
        }
        /// <summary>
        /// プロパティ変更時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Every property change on the page, after base handling, is forwarded to the view's
            // pageTabChangeEvent.
            mainView.pageTabChangeEvent();
        }

        #endregion Life Cycle Methods
    }
}
