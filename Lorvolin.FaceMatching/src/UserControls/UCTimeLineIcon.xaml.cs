/*
 * A WPF timeline icon that shows one detected face (the matching face) next to the registered face
 * it was matched to, together with similarity, attributes, shooting date and time, and an optional
 * frame around the detected face. The caller fills the plain string fields (URIs, ids, face and
 * landmark coordinates) and then calls GetThumbnail, GetThumbnailAlarm or GetDropThumbnail. Failed
 * image loads are retried on dispatcher timers, up to ten times per image. CheckAndDispFaceFrame
 * scales the stored face rectangle from the original image size to the displayed thumbnail size
 * whenever the image or its size changes. Context menu items, clicks and drags mostly raise
 * events, open the face registration window, or start a drag that carries a DropInfo built from
 * the same fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using Size = System.Windows.Size;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;
using System.Diagnostics;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCTimeLineIcon.xaml の相互作用ロジック
    /// </summary>
    public partial class UCTimeLineIcon : UserControl, System.ComponentModel.INotifyPropertyChanged
    {

        #region "プロパティデフォ"
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed on another thread between the
        /// null check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void FirePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        }

        #region **** UCTimeLineIcon_ImageFailed ****
        /// <summary>
        /// イメージソースが読み込めない場合（nullの場合）の処理を呼ぶデリゲート
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void UCTimelineIconHandler(object sender, ExceptionRoutedEventArgs e);
        /// <summary>
        /// イメージソースが読み込めない場合（nullの場合）の処理を呼ぶイベント
        /// </summary>
        public event UCTimelineIconHandler UCTimeLineIcon_ThumbnailImage_ImageFailed;
        #endregion

        /// <summary>
        /// コンテキストメニュー選択を通知するデリゲート
        /// </summary>
        public delegate void ContextMenuSelection(object sender, TimelineIconContextMenuEventArgs e);
        /// <summary>
        /// 顔登録画面が閉じたことを通知するデリゲート
        /// </summary>
        public delegate void OnFaceRegistWindowClosedDelegate();

        #region **** 依存関係プロパティ ****
        /// <summary>
        /// The default image is a single BitmapImage created when the type is initialised, and
        /// every icon shares it as the default until Thumbnail is set.
        /// </summary>
        public static readonly DependencyProperty ThumbnailProperty =
                               DependencyProperty.Register("Thumbnail", typeof(BitmapImage), typeof(UCTimeLineIcon), new UIPropertyMetadata(new BitmapImage(new Uri("pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png"))));
        /// <summary>
        /// Backs DropThumbnail. It is registered under the name "Drop", which is also the name used
        /// in its change notification.
        /// </summary>
        public static readonly DependencyProperty DropProperty =
                               DependencyProperty.Register("Drop", typeof(BitmapImage), typeof(UCTimeLineIcon), new UIPropertyMetadata(new BitmapImage(new Uri("pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png"))));
        public static readonly DependencyProperty SimilarityProperty =
                               DependencyProperty.Register("Similarity", typeof(string), typeof(UCTimeLineIcon), new UIPropertyMetadata("0.0"));
        /// <summary>
        /// AgeProperty is registered under the name "Gender" with default "none", and the Gender
        /// wrapper reads and writes it. GenderProperty below is registered as "Age" with default
        /// "90" and backs Age. XAML bindings go by the registered names, so "Gender" and "Age" in
        /// bindings reach the wrappers with the same names.
        /// </summary>
        public static readonly DependencyProperty AgeProperty =
                               DependencyProperty.Register("Gender", typeof(string), typeof(UCTimeLineIcon), new UIPropertyMetadata("none"));
        public static readonly DependencyProperty GenderProperty =
                               DependencyProperty.Register("Age", typeof(string), typeof(UCTimeLineIcon), new UIPropertyMetadata("90"));
        public static readonly DependencyProperty EthnicityProperty =
                               DependencyProperty.Register("Ethnicity", typeof(string), typeof(UCTimeLineIcon), new UIPropertyMetadata("Unknown"));
        public static readonly DependencyProperty EthnicityCodeProperty =
                               DependencyProperty.Register("EthnicityCode", typeof(string), typeof(UCTimeLineIcon), new UIPropertyMetadata("0"));
        /// <summary>
        /// GetDate and GetTime are plain display strings with placeholder defaults; nothing in this
        /// class derives them from shotDate or d_shotDate.
        /// </summary>
        public static readonly DependencyProperty GetDateProperty =
                               DependencyProperty.Register("GetDate", typeof(string), typeof(UCTimeLineIcon), new UIPropertyMetadata("2012/11/11"));
        public static readonly DependencyProperty GetTimeProperty =
                               DependencyProperty.Register("GetTime", typeof(string), typeof(UCTimeLineIcon), new UIPropertyMetadata("00:00:00"));
        #endregion

        #region **** 呼び出し元から設定するプロパティ ****

        /// <summary>
        /// Guid
        /// </summary>
        public string guid { get; set; }
        /// <summary>
        /// 撮影日時
        /// </summary>
        public string shotDate { get; set; }
        /// <summary>
        /// 顔画像URI
        /// </summary>
        public string thumbnailUri { get; set; }
        /// <summary>
        /// ドロップ先URI
        /// </summary>
        public string dropUri { get; set; }
        /// <summary>
        /// ドロップ先がユーザーの場合は、人物ID、ブラックリストの場合はなし
        /// </summary>
        public string userID { get; set; }
        /// <summary>
        /// カテゴリー
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// 撮影日時をDateTime型で保持
        /// </summary>
        public DateTime d_shotDate { get; set; }
        /// <summary>
        /// サムネイル画像に使用するイメージソース
        /// </summary>
        public BitmapImage Thumbnail
        {
            get
            {
                return (BitmapImage)GetValue(ThumbnailProperty);
            }
            set
            {
                SetValue(ThumbnailProperty, value);
                // The image is also pushed straight into ThumbnailImage.Source. Bindings and
                // styles call SetValue directly and skip this CLR setter, so only assignments
                // through this property update the control and raise PropertyChanged.
                ThumbnailImage.Source = (BitmapImage)GetValue(ThumbnailProperty);
                FirePropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// ドロップ先の画像に使用するイメージソース
        /// </summary>
        public BitmapImage DropThumbnail
        {
            get
            {
                return (BitmapImage)GetValue(DropProperty);
            }
            set
            {
                SetValue(DropProperty, value);
                // As with Thumbnail, DropImage is updated only when the value is assigned through
                // this wrapper. The notification uses the registered name "Drop", not
                // "DropThumbnail".
                DropImage.Source = (BitmapImage)GetValue(DropProperty);
                FirePropertyChanged("Drop");
            }
        }

        /// <summary>
        /// 類似度
        /// </summary>
        public string Similarity
        {
            get
            {
                return (string)GetValue(SimilarityProperty);
            }
            set
            {
                // The placeholder "-" is stored as it is; any other value goes through
                // CommonUtil.GetSimilarityString first, so the getter returns the formatted text
                // rather than the raw input.
                if(value == "-")
                    SetValue(SimilarityProperty, value);
                else
                    SetValue(SimilarityProperty, CommonUtil.GetSimilarityString(value));
                FirePropertyChanged("Similarity");
            }
        }

        /// <summary>
        /// ドロップ先の性別表示文字列
        /// </summary>
        public string Gender
        {
            get
            {
                return (string)GetValue(AgeProperty);
            }
            set
            {
                SetValue(AgeProperty, value);
                FirePropertyChanged("Gender");
            }
        }

        /// <summary>
        /// ドロップ先の年齢表示文字列
        /// </summary>
        public string Age
        {
            get
            {
                return (string)GetValue(GenderProperty);
            }
            set
            {
                SetValue(GenderProperty, value);
                FirePropertyChanged("Age");
            }
        }
        /// <summary>
        /// ドロップ先の推定人種表示文字列
        /// </summary>
        public string Ethnicity
        {
            get
            {
                return (string)GetValue(EthnicityProperty);
            }
            set
            {
                SetValue(EthnicityProperty, value);
                FirePropertyChanged("Ethnicity");
            }
        }
        /// <summary>
        /// ドロップ先の推定人種コード値
        /// </summary>
        public string EthnicityCode
        {
            get
            {
                return (string)GetValue(EthnicityCodeProperty);
            }
            set
            {
                SetValue(EthnicityCodeProperty, value);
                FirePropertyChanged("EthnicityCode");
            }
        }

        /// <summary>
        /// 撮影日
        /// </summary>
        public string GetDate
        {
            get
            {
                return (string)GetValue(GetDateProperty);
            }
            set
            {
                SetValue(GetDateProperty, value);
                FirePropertyChanged("GetDate");
            }
        }

        /// <summary>
        /// 撮影時刻
        /// </summary>
        public string GetTime
        {
            get
            {
                return (string)GetValue(GetTimeProperty);
            }
            set
            {
                SetValue(GetTimeProperty, value);
                FirePropertyChanged("GetTime");
            }
        }
        /// <summary>
        /// 右目x位置
        /// </summary>
        public string right_x { get; set; }
        /// <summary>
        /// 右目y位置
        /// </summary>
        public string right_y { get; set; }
        /// <summary>
        /// 左目x位置
        /// </summary>
        public string left_x { get; set; }
        /// <summary>
        /// 左目y位置
        /// </summary>
        public string left_y { get; set; }
        /// <summary>
        /// 口x位置
        /// </summary>
        public string upper_lip_x { get; set; }
        /// <summary>
        /// 口y位置
        /// </summary>
        public string upper_lip_y { get; set; }

        /// <summary>
        /// 顔矩形x位置
        /// </summary>
        public string face_x { get; set; }

        /// <summary>
        /// 顔矩形y位置
        /// </summary>
        public string face_y { get; set; }

        /// <summary>
        /// 顔矩形幅
        /// </summary>
        public string face_w { get; set; }

        /// <summary>
        /// 顔矩形高さ
        /// </summary>
        public string face_h { get; set; }

        /// <summary>
        /// When true, the context menu item matching STR_01_074 is disabled as the menu opens; the
        /// flag is also copied into the dragged PersonDropInfo.
        /// </summary>
        public bool unregist { get; set; }

        private static readonly DependencyProperty DeletedAlarmVisibilityProperty =
                               DependencyProperty.Register("DeletedAlarmVisibility", typeof(Visibility), typeof(UCTimeLineIcon), new PropertyMetadata(Visibility.Hidden));
        public Visibility DeletedAlarmVisibility
        {
            get { return (Visibility)GetValue(DeletedAlarmVisibilityProperty); }
            set { SetValue(DeletedAlarmVisibilityProperty, value); }
        }
        /// <summary>
        /// Maps a flag string to the deleted-alarm marker: exactly "1" shows it, while null, empty
        /// or any other text, such as "0" or " 1", hides it.
        /// </summary>
        public void SetDeletedAlarmVisibility(String value){
            try
            {
                if (!String.IsNullOrEmpty(value) && value.Equals("1"))
                    DeletedAlarmVisibility = Visibility.Visible;
                else
                    DeletedAlarmVisibility = Visibility.Hidden;
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
            }
        }

        /// <summary>
        /// Pixel size of the original matching face image, filled from ConvUriToImage's out values
        /// in GetThumbnailAlarm and in the alarm retry path. CheckAndDispFaceFrame hides the frame
        /// while either value is zero or less.
        /// </summary>
        public int matching_face_org_size_w { get; set; }
        public int matching_face_org_size_h { get; set; }
        /// <summary>
        /// m_face_x through m_face_h hold the face rectangle already scaled to the displayed
        /// thumbnail; in this class only CheckAndDispFaceFrame writes them, and each setter raises
        /// PropertyChanged under its registered name.
        /// </summary>
        public static readonly DependencyProperty m_face_x_Property =
                               DependencyProperty.Register("m_face_x", typeof(int), typeof(UCTimeLineIcon), new UIPropertyMetadata(default(int)));

        /// <summary>
        /// 顔検出x位置値
        /// </summary>
        public int m_face_x
        {
            get { return (int)GetValue(m_face_x_Property); }
            set
            {
                SetValue(m_face_x_Property, value);
                FirePropertyChanged("m_face_x");
            }
        }

        public static readonly DependencyProperty m_face_y_Property =
                               DependencyProperty.Register("m_face_y", typeof(int), typeof(UCTimeLineIcon), new UIPropertyMetadata(default(int)));
        /// <summary>
        /// 顔検出y位置値
        /// </summary>
        public int m_face_y
        {
            get { return (int)GetValue(m_face_y_Property); }
            set
            {
                SetValue(m_face_y_Property, value);
                FirePropertyChanged("m_face_y");
            }
        }

        public static readonly DependencyProperty m_face_w_Property =
                               DependencyProperty.Register("m_face_w", typeof(int), typeof(UCTimeLineIcon), new UIPropertyMetadata(default(int)));
        /// <summary>
        /// 顔検出幅値
        /// </summary>
        public int m_face_w
        {
            get { return (int)GetValue(m_face_w_Property); }
            set
            {
                SetValue(m_face_w_Property, value);
                FirePropertyChanged("m_face_w");
            }
        }

        public static readonly DependencyProperty m_face_h_Property =
                               DependencyProperty.Register("m_face_h", typeof(int), typeof(UCTimeLineIcon), new UIPropertyMetadata(default(int)));
        /// <summary>
        /// 顔検出高さ値
        /// </summary>
        public int m_face_h
        {
            get { return (int)GetValue(m_face_h_Property); }
            set
            {
                SetValue(m_face_h_Property, value);
                FirePropertyChanged("m_face_h");
            }
        }

        /// <summary>
        /// Hidden by default; CheckAndDispFaceFrame makes it Visible only after computing a
        /// rectangle with positive width and height.
        /// </summary>
        private static readonly DependencyProperty FaceRectVisibilityProperty =
                           DependencyProperty.Register("FaceRectVisibility", typeof(Visibility), typeof(UCTimeLineIcon), new PropertyMetadata(Visibility.Hidden));
        /// <summary>
        /// 検出顔枠表示の有無
        /// </summary>
        public Visibility FaceRectVisibility
        {
            get { return (Visibility)GetValue(FaceRectVisibilityProperty); }
            set { SetValue(FaceRectVisibilityProperty, value); }
        }

        /// <summary>
        /// 人物画像検索によるタイムライン表示かどうか
        /// </summary>
        public bool IsCalledByAlarmSearch
        {
            // Reflects the last value passed to SetFaceToAlamEnable, and is false until that
            // method is called.
            get { return isAlarmSearch; }
        }
        #endregion
        #endregion

        #region **** 定義領域 ****
        //顔検出枠表示
        DispatcherTimer m_tmrMatchingFace = null;
        /// <summary>
        /// One retry timer per image. Each is created on the first load error and discarded at its
        /// tick, so the next error creates a new one.
        /// </summary>
        DispatcherTimer m_tmrRegisteredFace = null;
        /// <summary>
        /// The URI being loaded for each image. It is re-read from thumbnailUri or dropUri before
        /// every retry and appears in the trace messages.
        /// </summary>
        string m_strMatchingFaceUri = "";
        string m_strRegisteredFaceUri = "";
        /// <summary>
        /// Retry counters, reset to 0 by the Get methods and incremented at each timer tick; a tick
        /// that pushes a counter past 10 stops retrying.
        /// </summary>
        int _retryCount_M = 0;
        int _retryCount_R = 0;

        //人物画像検索によるタイムライン表示かどうか
        private bool isAlarmSearch = false;
        #endregion
        #region **** 初期化関数 ****
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="obj">親ウィンドウ</param>
        public UCTimeLineIcon(object obj)
        {
            InitializeComponent();

            //ControlTemplateを変更してもサイズが変わらないので、ここで明示的に指定
            this.Height = 110;

            // Only this constructor shows DateLabel and fixes the height; the parameterless
            // constructor below leaves both as the XAML defines them.
            DateLabel.Visibility = Visibility.Visible;
            this.ContextMenuOpening += new ContextMenuEventHandler(UCTimeLineIcon_ContextMenuOpening);
        }

        /// <summary>
        /// Shares only the context menu hook with the other constructor.
        /// </summary>
        public UCTimeLineIcon()
        {
            InitializeComponent();
            this.ContextMenuOpening += new ContextMenuEventHandler(UCTimeLineIcon_ContextMenuOpening);
        }

        /// <summary>
        /// Runs just before the context menu opens. It records the screen cursor position through
        /// CommonUtil, then sets IsEnabled on items identified by comparing their Header text with
        /// resource strings, so changing a resource or a header changes which item is matched.
        /// Items whose header matches none of the four strings are left unchanged.
        /// </summary>
        private void UCTimeLineIcon_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Any exception is swallowed, including an InvalidCastException from a header that is
            // not a string, and items after that point keep their previous IsEnabled.
            try
            {
                UserControl owner = sender as UserControl;
                if (owner != null)
                {
                    //マウス位置取得
                    int cursor_x = System.Windows.Forms.Cursor.Position.X;
                    int cursor_y = System.Windows.Forms.Cursor.Position.Y;
                    // The position comes from Windows Forms in screen pixels, not WPF units, and
                    // is stored before any item can be chosen.
                    CommonUtil.SetMousePosition(cursor_x, cursor_y);

                    ContextMenu menu = owner.ContextMenu;
                    if (menu != null)
                    {
                        foreach (object item in menu.Items)
                        {
                            if (item is MenuItem)
                            {
                                MenuItem menu_item = (MenuItem)item;
                                if ((string)(menu_item.Header) == Properties.Resources.STR_01_051 ||
                                   (string)menu_item.Header == Properties.Resources.STR_01_052)
                                {
                                    menu_item.IsEnabled = true;
                                }
                                else if ((string)menu_item.Header == Properties.Resources.STR_01_074)
                                {
                                    // This is the only item whose state depends on the icon: it is
                                    // disabled when unregist is set.
                                    menu_item.IsEnabled = !unregist;
                                }
                                else if ((string)menu_item.Header == Properties.Resources.STR_01_053)
                                {
                                    menu_item.IsEnabled = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region **** イベント ****
        /// <summary>
        /// イメージソース読み込み失敗のイベントを通知する
        /// </summary>
        /// <param name="sender">操作するオブジェクト</param>
        /// <param name="e">操作するイベント</param>
        private void UserControl_PreviewMouseDown(object sender, ExceptionRoutedEventArgs e)
        {
            // Passes the sender and arguments unchanged to subscribers of
            // UCTimeLineIcon_ThumbnailImage_ImageFailed.
            UCTimeLineIcon_ThumbnailImage_ImageFailed(sender, e);
        }
        /// <summary>
        /// 右クリック「↑へ」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection ThisFaceClickEvent;
        /// <summary>
        /// 右クリック「↑←へ」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection ThisFaceTo1ClickEvent;
        /// <summary>
        /// 右クリック「↑→へ」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection ThisFaceTo2ClickEvent;
        /// <summary>
        /// 右クリック「ココから再生」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection ThisTimePlayClickEvent;

        /// <summary>
        /// 右クリック「人物画像マッチング検索の特徴量取得へ」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection ThisFaceToAlarmSearchEvent;

        /// <summary>
        /// 右クリックの「登録モード切り替え」により、呼び出し元の登録モードを変更する通知用
        /// </summary>
        public event OnFaceRegistWindowClosedDelegate OnFaceRegistWindowClosed;

        /// <summary>
        /// Nothing in this class assigns this; the caller sets it, and it becomes the Owner of the
        /// registration and error dialogs opened from the menu.
        /// </summary>
        public Window Owner { get; set; }

        #region ★日本語リソースのコンテキストメニュー

        /// <summary>
        /// Menu1, 2, 3 and 5 and the people-search handlers share one pattern. Each raises its
        /// event with this icon as the payload if anyone has subscribed. On an exception it reports
        /// through ExceptionAfterProc and marks the routed event handled so it stops propagating.
        /// </summary>
        private void Menu1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ThisFaceClickEvent)
                {
                    ThisFaceClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        private void Menu2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ThisFaceTo1ClickEvent)
                {
                    ThisFaceTo1ClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        private void Menu3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ThisFaceTo2ClickEvent)
                {
                    ThisFaceTo2ClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        private void Menu4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registration is refused up front when CommonUtil reports the registration limit:
                // any result other than REG_MAX_CHK_INRANGE is shown in an error dialog, and no
                // window opens.
                string over_check_result = Utilitys.CommonUtil.IsRegistMaxOver();
                if (over_check_result != FaceMatchingConst.REG_MAX_CHK_INRANGE)
                {
                    Utilitys.CommonUtil.ShowErrorDialog(new ErrResult(over_check_result), Owner);
                    return;
                }

                //顔登録画面
                UCRegistFaceImage ucrfi = new UCRegistFaceImage();
                // The window uses screenClass 0 with evaluation set. imgSrc is assigned before
                // initializeWindow is called, and the remaining values after it.
                ucrfi.screenClass = 0;
                ucrfi.imgSrc = Thumbnail;
                ucrfi.initializeWindow();
                ucrfi.evaluation = true;
                ucrfi.uri = thumbnailUri;
                ucrfi.Owner = Owner;
                ucrfi.right_x = right_x;
                ucrfi.right_y = right_y;
                ucrfi.left_x = left_x;
                ucrfi.left_y = left_y;
                ucrfi.upper_lip_x = upper_lip_x;
                ucrfi.upper_lip_y = upper_lip_y;

                // The rectangle is parsed only when face_x has text. face_y, face_w and face_h are
                // then parsed with Int32.Parse; a non-numeric or empty one throws and lands in the
                // catch, so the window is not shown.
                if (!String.IsNullOrEmpty(face_x))
                {

                    ucrfi.facePos_x = Int32.Parse(face_x);
                    ucrfi.facePos_y = Int32.Parse(face_y);
                    ucrfi.facePos_w = Int32.Parse(face_w);
                    ucrfi.facePos_h = Int32.Parse(face_h);

                }

                // ShowDialog blocks until the registration window closes.
                ucrfi.ShowDialog();
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        private void Menu5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ThisTimePlayClickEvent)
                {
                    ThisTimePlayClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }
        private void Menu6_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ThisFaceToAlarmSearchEvent)
                {
                    // Unlike the other menu events, these arguments carry the registered face
                    // image, userID, Category, dropUri and shotDate instead of this icon.
                    ThisFaceToAlarmSearchEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, (BitmapImage)DropImage.Source, userID, Category, dropUri, shotDate));
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }
        private void Menu7_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //顔登録画面
                UCRegistFaceImage ucrfi = new UCRegistFaceImage();
                ucrfi.screenClass = 3;// 絞込み画面の場合は3
                // A new empty PersonData is passed. Like the URI and image, bFaceSelectList is set
                // before initializeWindow.
                PersonData personData = new PersonData();
                ucrfi.uri = thumbnailUri;
                ucrfi.bFaceSelectList = true;
                ucrfi.personData = personData;
                ucrfi.imgSrc = Thumbnail;
                ucrfi.initializeWindow();
                // registFaces is read after initializeWindow. Once it has reached MAX_FACE_REGIST,
                // a two-line message dialog with a close button appears instead of the
                // registration window.
                if (ucrfi.registFaces < UCRegistFaceImage.MAX_FACE_REGIST)
                {
                    ucrfi.Owner = Owner;
                    ucrfi.right_x = right_x;
                    ucrfi.right_y = right_y;
                    ucrfi.left_x = left_x;
                    ucrfi.left_y = left_y;
                    ucrfi.upper_lip_x = upper_lip_x;
                    ucrfi.upper_lip_y = upper_lip_y;

                    if (!String.IsNullOrEmpty(face_x))
                    {

                        ucrfi.facePos_x = Int32.Parse(face_x);
                        ucrfi.facePos_y = Int32.Parse(face_y);
                        ucrfi.facePos_w = Int32.Parse(face_w);
                        ucrfi.facePos_h = Int32.Parse(face_h);
                    }

                    ucrfi.ShowDialog();
                }
                else
                {
                    UCDialog dlg = new UCDialog();
                    dlg.AddMessage(Properties.Resources.STR_03_035, false);
                    dlg.AddMessage(Properties.Resources.STR_03_036, false);
                    dlg.SetBtnName(Properties.Resources.STR_CLOSE_BUTTON);
                    dlg.Owner = this.Owner;
                    dlg.ShowDialog();
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }

        }
        #endregion
        /// <summary>
        /// アラーム検索画面から呼び出されたときは、コンテキストメニュー「人物画像マッチング検索へ」を表示する
        /// </summary>
        /// <param name="useAlarmSearch"></param>
        public void SetFaceToAlamEnable(bool useAlarmSearch)
        {
            // Stores the flag for IsCalledByAlarmSearch and shows Menu6_FaceToAlm only in that
            // mode; Collapsed also removes the item from the menu layout.
            isAlarmSearch = useAlarmSearch;
            if (useAlarmSearch)
                Menu6_FaceToAlm.Visibility = System.Windows.Visibility.Visible;
            else
                Menu6_FaceToAlm.Visibility = System.Windows.Visibility.Collapsed;
        }
        #region タイムラインからのドラッグ＆ドロップ
        /// <summary>
        /// Set for the whole of DoDragDrop, so mouse moves raised while a drag is in progress
        /// cannot start a second one. m_lastMouseDown is the press point recorded by the preview
        /// handler.
        /// </summary>
        private bool m_isDragging;
        private Point m_lastMouseDown;

        /// <summary>
        /// Starts a drag once the left button is held and the pointer has moved at least the system
        /// minimum drag distance on either axis from the press point. Example: with both minimums
        /// at 4, a press at (10,10) and a move to (13,15) starts a drag, because the vertical
        /// distance 5 reaches 4 even though the horizontal 3 does not.
        /// </summary>
        private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // マウスボタンが押下中で、ドラッグ実施中でない場合
                if (!m_isDragging && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    // 前回の左ボタン押下位置から、現在位置までの距離を算出
                    Point pos = e.GetPosition(sender as UIElement);
                    // 押下を最初に検出した場所と現在位置を比較して、規定の距離以上 離れていれば、ドラッグ＆ドロップ実施。
                    bool dragging = Math.Abs(pos.X - m_lastMouseDown.X) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(pos.Y - m_lastMouseDown.Y) >= SystemParameters.MinimumVerticalDragDistance;

                    if (dragging)
                    {
                        // ドラッグ＆ドロップ開始
                        try
                        {
                            // ドラッグ実施中フラグON
                            m_isDragging = true;

                            // ドラッグ＆ドロップ情報
                            DropInfo d = new DropInfo();

                            // トラッキングID
                            VideoDropInfo info = new VideoDropInfo();
                            info.guid = guid;
                            // DateTime.Parse throws on an empty or unparsable shotDate. The
                            // exception leaves the inner try, whose finally still clears
                            // m_isDragging, and the outer catch reports it, so no drag starts.
                            info.playDateTime = DateTime.Parse(shotDate);
                            // 人物画像
                            PersonDropInfo img = new PersonDropInfo();
                            img.faceImage = (BitmapImage)DropImage.Source;
                            img.imagePath = dropUri;

                            img.userId = userID;
                            // Name, age, sex and remarks are sent empty; the receiver gets only
                            // ids, category, face image, path, the rectangle strings and the
                            // unregist flag.
                            img.name = "";
                            img.age = "";
                            img.sex = "";
                            img.remarks = "";

                            img.Category = Category;
                            img.face_x = face_x;
                            img.face_y = face_y;
                            img.face_w = face_w;
                            img.face_h = face_h;
                            img.unregist = unregist;
                            
                            d.V_info = info;
                            d.P_info = img;

                            // ドラッグ&ドロップ開始
                            DragDrop.DoDragDrop(this, d, System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Link);
                        }
                        finally
                        {
                            // ドラッグ実施中フラグOFF
                            m_isDragging = false;
                        }
                    }

                    // Marked handled whenever the left button is down and no drag is running, even
                    // below the drag threshold.
                    e.Handled = true;
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Recorded relative to the sender, which must be the element that raises MouseMove
                // for the distance check to compare like with like.
                m_lastMouseDown = e.GetPosition(sender as UIElement);
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A press of any mouse button on the element wired to this handler raises
        /// ThisTimePlayClickEvent, the same event as the Menu5 item. The event is not marked
        /// handled unless an exception occurs.
        /// </summary>
        private void control_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (null != ThisTimePlayClickEvent)
                {
                    ThisTimePlayClickEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }

            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        #endregion
        #endregion

        public string keyYMDHMS
        {
            get
            {
                // Throws if shotDate is null or unparsable, since there is no catch here. Example:
                // "2012/11/11 09:05:03" gives "20121111090503".
                var dt = DateTime.Parse(shotDate);
                return dt.ToString("yyyyMMddHHmmss");

            }
        }
        /// <summary>
        /// タイムライン上の照会顔
        /// </summary>
        public void GetThumbnail()
        {
            // Resets the retry count, remembers the URI, then loads the matching face. If this
            // JsonUtil raises ImageLoadError, MatchingFace_ImageLoadError schedules a retry; the
            // handler stays attached to that instance.
            _retryCount_M = 0;
            m_strMatchingFaceUri = thumbnailUri;
            JsonUtil jsu = new JsonUtil();
            jsu.ImageLoadError += new EventHandler(MatchingFace_ImageLoadError);
            Thumbnail = jsu.ConvUriToImage(m_strMatchingFaceUri);
        }

        /// <summary>
        /// Alarm variant: it also takes the original pixel size from ConvUriToImage so that
        /// CheckAndDispFaceFrame can scale the face rectangle straight away.
        /// </summary>
        public void GetThumbnailAlarm()
        {
            _retryCount_M = 0;
            m_strMatchingFaceUri = thumbnailUri;
            JsonUtil jsu = new JsonUtil();
            jsu.ImageLoadError += new EventHandler(MatchingFace_ImageLoadError);

            int size_w;
            int size_h;
            Thumbnail = jsu.ConvUriToImage(m_strMatchingFaceUri, out size_w, out size_h);
            matching_face_org_size_w = size_w;
            matching_face_org_size_h = size_h;
            CheckAndDispFaceFrame();
            // Because the handler is detached once the load returns, an ImageLoadError raised by
            // this JsonUtil after the method ends no longer starts a retry.
            jsu.ImageLoadError -= new EventHandler(MatchingFace_ImageLoadError);
        }

        /// <summary>
        /// タイムライン上の登録顔
        /// </summary>
        public void GetDropThumbnail()
        {
            // Loads the small-image variant of dropUri, as returned by GetSmallImageUri; retries
            // go through RegisteredFace_ImageLoadError on a 50 ms timer.
            _retryCount_R = 0;
            m_strRegisteredFaceUri = dropUri;
            JsonUtil jsu = new JsonUtil();
            jsu.ImageLoadError += new EventHandler(RegisteredFace_ImageLoadError);
            DropThumbnail = jsu.ConvUriToImage(jsu.GetSmallImageUri(m_strRegisteredFaceUri));
        }
        /// <summary>
        /// ドロップ先顔画像が読み込み失敗したときの処理
        /// ネットワーク混雑のため、読込失敗する場合あるので、一定時間後に再読込を行い、
        /// 確実に画像を表示させる。
        /// タイムライン上はちらつきがあるかもしれない。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegisteredFace_ImageLoadError(object sender, EventArgs e)
        {
            // If a retry timer is already pending it is restarted rather than duplicated, so
            // several errors before its tick lead to a single retry.
            if (null == m_tmrRegisteredFace)
            {
                // 50 ms delay for the registered face; the matching face uses 80 ms.
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, 50);
                m_tmrRegisteredFace = new DispatcherTimer();
                m_tmrRegisteredFace.Interval = ts;
                m_tmrRegisteredFace.Tick += new EventHandler(m_tmrRegisteredFace_Tick);
            }
            m_tmrRegisteredFace.Start();
        }

        private void m_tmrRegisteredFace_Tick(object sender, EventArgs e)
        {
            // The timer is stopped and dropped before reloading, so an error from this reload
            // creates a fresh timer for the next attempt. Counting: GetDropThumbnail sets 0; ticks
            // raise the count to 1 through 10 and reload. The eleventh tick reaches 11, writes a
            // trace line and gives up, so at most 10 retries follow the first load.
            m_tmrRegisteredFace.Stop();
            m_tmrRegisteredFace = null;

            if (++_retryCount_R > 10)
            {
                Trace.WriteLine("##### UCTimeLineIcon: Retry out. (registered face) " + m_strRegisteredFaceUri);
                return;
            }

            // dropUri is re-read on every attempt, so if it changes between attempts the new value
            // is the one retried.
            m_strRegisteredFaceUri = dropUri;
            Trace.WriteLine("##### UCTimeLineIcon: Retry to get registered face. " + m_strRegisteredFaceUri);

            JsonUtil jsu = new JsonUtil();
            jsu.ImageLoadError += new EventHandler(RegisteredFace_ImageLoadError);
            DropThumbnail = jsu.ConvUriToImage(jsu.GetSmallImageUri(m_strRegisteredFaceUri));
        }

        /// <summary>
        /// 照会顔画像が読み込み失敗したときの処理
        /// ネットワーク混雑のため、読込失敗する場合あるので、一定時間後に再読込を行い、
        /// 確実に画像を表示させる。
        /// タイムライン上はちらつきがあるかもしれない。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MatchingFace_ImageLoadError(object sender, EventArgs e)
        {
            // Same scheme as the registered face, but with an 80 ms delay; a pending timer is
            // restarted rather than duplicated.
            if (null == m_tmrMatchingFace)
            {
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, 80);
                m_tmrMatchingFace = new System.Windows.Threading.DispatcherTimer();
                m_tmrMatchingFace.Interval = ts;
                m_tmrMatchingFace.Tick += new EventHandler(m_tmrMatchingFace_Tick);
            }
            m_tmrMatchingFace.Start();
        }

        private void m_tmrMatchingFace_Tick(object sender, EventArgs e)
        {
            // Same counting as the registered face: at most 10 reloads after the first, then one
            // trace line and no further attempts.
            m_tmrMatchingFace.Stop();
            m_tmrMatchingFace = null;

            if (++_retryCount_M > 10)
            {
                Trace.WriteLine("##### UCTimeLineIcon: Retry out. (matching face) " + m_strMatchingFaceUri);
                return;
            }

            m_strMatchingFaceUri = thumbnailUri;
            Trace.WriteLine("##### UCTimeLineIcon: Retry to get matching face. " + m_strMatchingFaceUri);

            JsonUtil jsu = new JsonUtil();
            // The retry picks the load variant from the current IsDispFaceFrameOnAlarm setting,
            // not from which Get method started the load. With the frame enabled, it refreshes the
            // original size and recomputes the rectangle.
            if (!CommonUtil.SettingNotifyItem.IsDispFaceFrameOnAlarm)
            {
                jsu.ImageLoadError += new EventHandler(MatchingFace_ImageLoadError);
                Thumbnail = jsu.ConvUriToImage(m_strMatchingFaceUri);

            }
            else
            {
                int size_w;
                int size_h;
                jsu.ImageLoadError += new EventHandler(MatchingFace_ImageLoadError);
                Thumbnail = jsu.ConvUriToImage(m_strMatchingFaceUri, out size_w, out size_h);
                matching_face_org_size_w = size_w;
                matching_face_org_size_h = size_h;
                CheckAndDispFaceFrame();
            }
            // Detached after the reload, as in GetThumbnailAlarm.
            jsu.ImageLoadError -= new EventHandler(MatchingFace_ImageLoadError);
        }
        #region Lupe関連
        private void img_Lupe_MouseEnter(object sender, MouseEventArgs e)
        {
            // img_Lupe is shown while the pointer is over it and hidden again when the pointer
            // leaves.
            img_Lupe.Visibility = Visibility.Visible;
        }

        private void img_Lupe_MouseLeave(object sender, MouseEventArgs e)
        {
            img_Lupe.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Marking the tunnelling press and move events handled keeps ordinary handlers of the
        /// bubbling MouseLeftButtonDown and MouseMove events on ancestors from running for input
        /// over the magnifier, so such a press does not start a drag.
        /// </summary>
        private void img_Lupe_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                e.Handled = true;
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }
        private void img_Lupe_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                e.Handled = true;
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        private void img_Lupe_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stores the screen cursor position before opening the popup, as the context menu
                // handler does, and passes the window containing this icon as the popup's parent.
                int x = System.Windows.Forms.Cursor.Position.X;
                int y = System.Windows.Forms.Cursor.Position.Y;
                CommonUtil.SetMousePosition(x, y);
                CommonUtil.ShowThumbPopUpWindow(Window.GetWindow(this), this);

                e.Handled = true;
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }
        #endregion

        private void ThumbOrgSize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the same popup as the magnifier click, but without updating the stored
                // cursor position first.
                CommonUtil.ShowThumbPopUpWindow(Window.GetWindow(this), this);
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }

        #region 右クリック「人物検索のキー顔画像」に対する、呼び出し先コンポーネントへのイベント通知用
        /// <summary>
        /// 右クリック「人物検索のキー顔画像」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection PeopleSearchByThisFaceEvent;
        /// <summary>
        /// 右クリック「人物検索の比較１顔画像」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection ThisFaceToPeople1Event;
        /// <summary>
        /// 右クリック「人物検索の比較２顔画像」に対する、呼び出し先コンポーネントへのイベント通知用
        /// </summary>
        public event ContextMenuSelection ThisFaceToPeople2Event;

        #endregion

        #region 右クリック「人物検索に関する項目」に対するコンポーネントへのイベント
        /// <summary>
        /// The key-face, compare-1 and compare-2 handlers differ only in which event they raise
        /// with this icon as the payload.
        /// </summary>
        private void mnu_ExecPeopleSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != PeopleSearchByThisFaceEvent)
                {
                    PeopleSearchByThisFaceEvent(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }
            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }
        }
        private void mnu_SetToPeopleSearch1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ThisFaceToPeople1Event)
                {
                    ThisFaceToPeople1Event(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }

            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }

        }
        private void mnu_SetToPeopleSearch2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != ThisFaceToPeople2Event)
                {
                    ThisFaceToPeople2Event(sender, new TimelineIconContextMenuEventArgs(e.RoutedEvent, this));
                }

            }
            catch (Exception except)
            {
                ExceptionAfterProc.AfterProc(except);
                e.Handled = true;
            }

        }

        #endregion

        #region **** 照会枠表示 ****
        /// <summary>
        /// Rescales the face frame whenever the displayed thumbnail is resized, because the scaled
        /// rectangle depends on ActualWidth and ActualHeight.
        /// </summary>
        private void ThumbnailImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CheckAndDispFaceFrame();
        }

        /// <summary>
        /// Converts the stored face rectangle into displayed-thumbnail pixels and sets
        /// FaceRectVisibility. The frame stays hidden when the setting is off, any rectangle string
        /// is empty, Thumbnail is null, or the original size is unknown.
        /// </summary>
        public void CheckAndDispFaceFrame()
        {
            try
            {
                if (CommonUtil.SettingNotifyItem.IsDispFaceFrameOnAlarm)
                {
                    if (string.IsNullOrEmpty(face_x)
                        || string.IsNullOrEmpty(face_y)
                        || string.IsNullOrEmpty(face_w)
                        || string.IsNullOrEmpty(face_h)
                        || Thumbnail == null
                        || matching_face_org_size_w <= 0
                        || matching_face_org_size_h <= 0)
                    {
                        FaceRectVisibility = System.Windows.Visibility.Hidden;
                        return;
                    }

                    double mag_x, mag_y;
                    // Scale factors per axis, from original to displayed size. Example: a 200x160
                    // original shown at 100x80 gives 0.5 on both axes, and the face (60,40,80,60)
                    // becomes (30,20,40,30).
                    mag_x = ThumbnailImage.ActualWidth / matching_face_org_size_w;
                    mag_y = ThumbnailImage.ActualHeight / matching_face_org_size_h;
                    // Uses CommonUtil.GetInt with default 0 instead of Int32.Parse; each scaled
                    // value is truncated toward zero by the int cast.
                    m_face_x = (int)((int)CommonUtil.GetInt(face_x, 0) * mag_x);
                    m_face_y = (int)((int)CommonUtil.GetInt(face_y, 0) * mag_y);
                    m_face_w = (int)((int)CommonUtil.GetInt(face_w, 0) * mag_x);
                    m_face_h = (int)((int)CommonUtil.GetInt(face_h, 0) * mag_y);

                    // A rectangle that scales to zero width or height is hidden; for example,
                    // face_w 1 at scale 0.5 gives 0.
                    if (m_face_w <= 0 || m_face_h <= 0)
                    {
                        FaceRectVisibility = System.Windows.Visibility.Hidden;
                        return;
                    }

                    //現在のアイコン画像領域から画像が飛び出た場合は、その分のサイズを顔枠から引く
                    if (m_face_x + m_face_w > ThumbnailImage.ActualWidth)
                        m_face_w = (int)ThumbnailImage.ActualWidth - m_face_x;
                    // Clipping example: with a display width of 100, a scaled x of 80 and width of
                    // 40 reach 120, so the width becomes 100 - 80 = 20. Height is clipped the same
                    // way.
                    if (m_face_y + m_face_h > ThumbnailImage.ActualHeight)
                        m_face_h = (int)ThumbnailImage.ActualHeight - m_face_y;

                    FaceRectVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    FaceRectVisibility = System.Windows.Visibility.Hidden;
                }

            }
            catch
            {
                // Any exception hides the frame and is not reported.
                FaceRectVisibility = System.Windows.Visibility.Hidden;
            }
        }
        #endregion
    }
}
