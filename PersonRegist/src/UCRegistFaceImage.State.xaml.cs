using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorvolin.FMGenetec.Sdk.Entities;
using Image = System.Windows.Controls.Image;

namespace PersonRegist
{
    /// <summary>
    /// 顔写真登録画面: the window's state, its start (the server's version and areas, a registered person's details,
    /// the faces of a shown image) and the filling of its fields.
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        private const string FileExt = "Images(*.jpg;*.png;*.bmp)|*.jpg;*.png;*.bmp";
        private const int MAX_FACE_REGIST = 10;
        private const int MCT_MAX_DETECT_NUM = 256;

        /// <summary>登録方法</summary>
        public REGIST_CLASS screenClass { get; set; }
        /// <summary>登録する人物 (for an addition, rt_alarm_matching_info_id names the registered person)</summary>
        public PersonData personData { get; set; }
        /// <summary>表示画像 (the image shown by the plug-in), null when the image is chosen from a file</summary>
        public ImageSource imgSrc { get; set; }
        /// <summary>1: registered, 0: closed without registering, -1: the person's details could not be read</summary>
        public int resOpe { get; set; }
        public ErrResult eResult { get; set; }

        private bool s_flg = false;
        private float _ver = 0;
        private bool _unreg = false;
        private bool _changeAreaFlag = false;
        private bool _defaultDispFlg = false;
        private string _ageTextBoxText = string.Empty;
        private List<SaveArea> setarea = new List<SaveArea>();
        private List<SaveArea> allarea = new List<SaveArea>();
        private string matchingListId = null;
        private string newRtAlarmMatchingInfoId = null;
        private int registFaces = 0;
        private int orgRegistFaces = 0;
        private bool isNewFaceAdd = false;
        private int mainFaceIndex = 0;
        private int orgMainFaceIndex = 0;
        private int registListSelectedIndex = -1;
        private int pictureListIndex = -1;
        private int dataCnt = 0;
        private int totalFaces = 0;
        private bool isDetectFace1stTime = false;

        // 登録顔: one slot per face of the person
        private string[] rtAlarmMatchingInfoId = new string[MAX_FACE_REGIST];
        private string[] orgRtAlarmMatchingInfoId = new string[MAX_FACE_REGIST];
        private Image[] registListImages = new Image[MAX_FACE_REGIST];
        private Border[] registListBorders = new Border[MAX_FACE_REGIST];
        private BitmapImage[] initRegImage = new BitmapImage[MAX_FACE_REGIST];
        private RegEye[] eye = new RegEye[MAX_FACE_REGIST];
        private RegEye[] orgEye = new RegEye[MAX_FACE_REGIST];

        // 検出顔: one per face found in the image
        private ImageSource[] images = null;
        private Border[] borders = null;
        private Rect[] detectFacePoses = null;

        private ContextMenu cmenu = null;
        private ContextMenu cmenuNewFace = null;

        public UCRegistFaceImage()
        {
            InitializeComponent();
            cmenu = (ContextMenu)FindResource("cmenu");
            cmenuNewFace = (ContextMenu)FindResource("cmenuNewFace");
            personData = new PersonData();
            for (int i = 0; i < MAX_FACE_REGIST; i++)
            {
                eye[i] = new RegEye();
                orgEye[i] = new RegEye();
                registListImages[i] = new Image { Width = 84, Height = 84, Stretch = Stretch.Uniform };
                registListBorders[i] = new Border { Width = 88, Height = 88, BorderBrush = Brushes.White, BorderThickness = new Thickness(2), Child = registListImages[i] };
                registList.Items.Add(registListBorders[i]);
            }
        }

        /// <summary>
        /// 画面表示: the broker's interface version and, where it tells unregistered detection, its areas; then a
        /// registered person's details (addition), the fields, and the faces of a shown image.
        /// </summary>
        private void ucDateTimeContainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                XmlConfig.ServerInfo broker = XmlConfig.GetBrokerNode();
                CommonUtil.SettingNotifyItem.FMUnitVersion = CommonUtil.GetServerVersion(broker.IpAddr, broker.Port, out _unreg);
                _ver = CommonUtil.SettingNotifyItem.FMUnitVersion / 100f;
                if (_unreg)
                {
                    foreach (Area area in CommonUtil.GetAreaList(broker.IpAddr, broker.Port))
                    {
                        allarea.Add(new SaveArea(area.LogicalId, area.Name, allarea.Count) { s_area_regist = area.RegFlag, s_area_unregist = area.UnregFlag });
                    }
                }
                if (screenClass == REGIST_CLASS.FILE_ADD || screenClass == REGIST_CLASS.DISP_ADD)
                {
                    initializesPersonDetail();
                    if (eResult != null)
                    {
                        CommonUtil.ShowErrorDialog(eResult, this);
                    }
                }
                initializesValues();
                if (imgSrc != null)
                {
                    setRegistFaceImage();
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// 値初期化: the fields from personData, the categories of CategoryList, the registered faces in their slots
        /// (the main face framed blue) and the main face as preview.
        /// </summary>
        private void initializesValues()
        {
            ComboCategory.ItemsSource = CommonUtil.CategoryList.Values;
            ComboCategory.SelectedItem = personData.category;
            firstNameTB.Text = personData.name;
            ageTB.Text = personData.age;
            genderRB1.IsChecked = personData.sex == Properties.Resources.STR_03_013;
            genderRB2.IsChecked = personData.sex == Properties.Resources.STR_03_014;
            remarksTB.Text = personData.remarks;
            _defaultDispFlg = personData.display_status == "0";
            chk_Disp.IsChecked = _defaultDispFlg;
            if (double.TryParse(personData.sensitivity, out double sensitivity))
            {
                uc_Sliderbar.SliderCurrentValue = sensitivity / 1000;
            }
            if (DateTime.TryParse(personData.expireDate, out DateTime expireDate))
            {
                checkboxExpireDate.IsChecked = true;
                calendorExpireDate.SetDateTime(DateTime.SpecifyKind(expireDate, DateTimeKind.Utc).ToLocalTime());
            }
            radioDeleteTypeDelete.IsChecked = personData.deleteType == "2";
            for (int i = 0; i < MAX_FACE_REGIST; i++)
            {
                registListImages[i].Source = i < registFaces ? initRegImage[i] : null;
                registListBorders[i].BorderBrush = i < registFaces && i == mainFaceIndex ? Brushes.Blue : Brushes.White;
                registListBorders[i].ContextMenu = i < registFaces ? cmenu : null;
            }
            previewImage.Source = registFaces > 0 ? initRegImage[mainFaceIndex] : null;
        }

        /// <summary>
        /// 状態初期化: once a face is taken (or the person registered), empties the image choice (the detected faces
        /// and the picture) and lets the registration go, whichever way the image came.
        /// </summary>
        private void initializesStatus(REGIST_CLASS regClass)
        {
            pictureList.Items.Clear();
            pictureListIndex = -1;
            if (picBox.Image != null)
            {
                picBox.Image.Dispose();
                picBox.Image = null;
            }
            faceAddButton.IsEnabled = false;
            okButton.IsEnabled = true;
        }
    }
}
