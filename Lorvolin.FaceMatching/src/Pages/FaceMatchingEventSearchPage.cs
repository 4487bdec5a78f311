#pragma warning disable CS0105

using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Interop;


namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceMatchingEventSearch page for plugin
    /// </summary>
    [Page(typeof(FaceMatchingEventSearchPageDescriptor))]  
    public class FaceMatchingEventSearchPage : Page
    {
        /// <summary>
        /// Created with the page object and reused, so the view and its state live as long as the
        /// page; OnPropertyChanged relies on it existing before Initialize.
        /// </summary>
        private FaceMatchingEventSearchPageView mainView = new FaceMatchingEventSearchPageView();
        
        // FaceMatching, ページ名
        private const string PAGE_NAME = "FaceMatchingEventSearchPageView";

        /// <summary>
        /// 逆シリアル化
        /// </summary>
        /// <param name="data">データ</param>
        protected override void Deserialize(byte[] data)
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                // 表示コンテンツの設定
                View = mainView;

                // View is assigned first so the view is attached to the page before it initialises
                // against the workspace.
                mainView.Initialize(Workspace);

                // page name
                string name = CommonUtil.getPageName(PAGE_NAME);

                // FaceMatching, SEVER検索Ⅱ画面設定
                CommonUtil.setFaceMatchingEventSearchPageView(name, mainView, Workspace);
            }
            catch (Exception ex)
            {
                // Any failure during setup is passed to the shared handler instead of propagating
                // to the host client; the page may then be left partly initialised.
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        // 2023/12/22 2.9.0 "FaceMatchingNEX"の影響範囲最小限にするため Add Start---------------------------------
        /// <summary>
        /// Called when Page.Property has changed.
        /// </summary>
        /// <param name="e">Provides information about the event.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // AD用の検索画面が再度選択されて場合にページのサイズを変更する
            mainView.pageTabChangeEvent();

        }
        // 2023/12/22 2.9.0 "FaceMatchingNEX"の影響範囲最小限にするため Add End------------------------------------


        /// <summary>
        /// シリアル化
        /// </summary>
        /// <returns>シリアル化されたデータ</returns>
        protected override byte[] Serialize()
        {
            // Returns nothing and Deserialize ignores its data, so no page state survives between
            // sessions.
            return null;
        }


    }
}
