#pragma warning disable CS0105

using System;
using System.Collections.Concurrent;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Pages;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Windows.Interop;

using System.Diagnostics.Eventing;
using System.Diagnostics.Eventing.Reader;
using static Lorvolin.FaceMatching.Utilitys.CommonUtil;
using System.Windows.Resources;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Interaction logic for FaceDetectionSearchPageView.xaml
    /// </summary>
    public partial class FaceDetectionSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        /// <summary>
        /// デリゲート処理用
        /// </summary>
        public delegate void VoidDelegate(ThumbnailObjectClass[] ItemDataList, SimilarityCameraListObj[] CameraList, bool sortBySimilarity);

        /// <summary>
        /// デリゲート処理用
        /// </summary>
        public delegate void VoidDelegate2(ThumbnailObjectClass[] ItemDataList, int tabIdx, bool sortBySimilarity);

        /// <summary>
        /// デリゲート処理用
        /// </summary>
        public delegate void VoidDelegate3(ThumbnailObjectClass[] ItemDataList, SimilarityCameraListObj[] CameraList, bool flg);

        /// <summary>
        /// The data argument is typed only as object, so a handler has to cast it to whatever the
        /// caller passed alongside the ArrayList of cameras.
        /// </summary>
        public delegate void VoidDelegate4(object data, ArrayList cameraList);

        /// <summary>
        /// デリゲート(Boolean引数付きVoidデリゲート型)
        /// </summary>
        public delegate void VoidDelegateParaBool(Boolean value);

        /// <summary>
        /// デリゲート(String引数付きVoidデリゲート型)
        /// </summary>
        public delegate void VoidDelegateParaStr(String mstr);
        #region デリゲート定義

        // ObjectDelegateデリゲート
        private delegate object ObjectDelegate();

        // ArrayListデレゲート
        private delegate ArrayList ArrayListDelegate();

        //String型デレゲート
        private delegate String StringDelegate();

        //Button.Enabled設定デレゲート
        private delegate void SetButtonEnabledDelegate(Boolean enable);

        //BitmapImageデレゲート
        private delegate BitmapImage BitmapImageDelegate();

        /// <summary>
        /// Takes no arguments and returns nothing, so a handler can carry no warning details
        /// through it.
        /// </summary>
        private delegate void VoidWarningDelegate();
        #endregion
    }
}
