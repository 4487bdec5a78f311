using System.Drawing;
using Lorvolin.Bus.Asx.FW.Equipments;
namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    public class IconManager : System.Windows.Forms.UserControl {
        public const int ONE_SCREEN_IMAGE_INDEX = 0;
        public const int FOUR_SCREEN_IMAGE_INDEX = 1;
        public const int NINE_SCREEN_IMAGE_INDEX = 2;
        public const int SIXTEEN_SCREEN_IMAGE_INDEX = 3;
        public const int TWENTYFIVE_SCREEN_IMAGE_INDEX = 4;
        public const int THRTYSIX_SCREEN_IMAGE_INDEX = 5;
        public const int FORTYNINE_SCREEN_IMAGE_INDEX = 6;
        public const int SIXTYFOUR_SCREEN_IMAGE_INDEX = 7;
        public const int SIX_SCREEN_IMAGE_INDEX = 8;

        public const int REPLAY_IMAGE_INDEX = 0;
        public const int TRANSPARENT_IMAGE_INDEX = 1;

        private const int DOME_CAMERA_01 = 1;
        private const int DOME_CAMERA_02 = 9;
        private const int DOME_CAMERA_03 = 10;
        private const int DOME_CAMERA_04 = 11;
        private const int DOME_CAMERA_05 = 6;
        private const int DOME_CAMERA_06 = 8;
        private const int DOME_CAMERA_07 = 13;
        private const int DOME_CAMERA_08 = 12;
        private const int DOME_CAMERA_09 = 17;
        private const int DOME_CAMERA_10 = 18;
        private const int DOME_CAMERA_11 = 24;
        private const int BOX_CAMERA_01 = 2;
        private const int BOX_CAMERA_02 = 4;
        private const int BOX_CAMERA_03 = 5;
        private const int BOX_CAMERA_04 = 19;
        private const int FISHEYE_CAMERA_01 = 20;
        private const int FISHEYE_CAMERA_02 = 200;
        private const int FISHEYE_CAMERA_03 = 201;
        private const int NETWORK_MIC = 23;

        public const string ICON_TYPE = "IconType";
        public const string HD300 = "HD300";
        public const string ND300 = "ND300";
        public const string ND200 = "ND200";
        public const string NT304 = "NT304";
        public const string ND400 = "ND400";
        public const string HD600 = "HD600";
        public const string NV200 = "NV200";
        public const string GXD400 = "GXD400";
        public const string FISHEYE_CAMERA = "FishEyeCamera";
        public const string GXE100 = "GXE100";
        public const string SANYO_DVR = "SANYODVR";
        public const string ASR500 = "ASR500";
        public const string ASF900 = "ASF900";

        private const int HD300_IMAGE_INDEX = 0;
        private const int HD300_X_IMAGE_INDEX = 1;
        private const int ND300_IMAGE_INDEX = 2;
        private const int ND300_X_IMAGE_INDEX = 3;
        private const int ND200_IMAGE_INDEX = 4;
        private const int ND200_X_IMAGE_INDEX = 5;
        private const int DOME_CAMERA_01_INDEX = 6;
        private const int DOME_X_CAMERA_01_INDEX = 7;
        private const int BOX_CAMERA_01_INDEX = 8;
        private const int BOX_X_CAMERA_01_INDEX = 9;
        private const int NT304_IMAGE_INDEX = 10;
        private const int NT304_X_IMAGE_INDEX = 11;
        private const int ND400_IMAGE_INDEX = 12;
        private const int ND400_X_IMAGE_INDEX = 13;
        private const int HD600_IMAGE_INDEX = 14;
        private const int HD600_X_IMAGE_INDEX = 15;
        private const int NV200_IMAGE_INDEX = 16;
        private const int NV200_X_IMAGE_INDEX = 17;
        private const int DOME_CAMERA_02_INDEX = 18;
        private const int DOME_X_CAMERA_02_INDEX = 19;
        private const int DOME_CAMERA_03_INDEX = 20;
        private const int DOME_X_CAMERA_03_INDEX = 21;
        private const int DOME_CAMERA_04_INDEX = 22;
        private const int DOME_X_CAMERA_04_INDEX = 23;
        private const int DOME_CAMERA_05_INDEX = 24;
        private const int DOME_X_CAMERA_05_INDEX = 25;
        private const int DOME_CAMERA_06_INDEX = 26;
        private const int DOME_X_CAMERA_06_INDEX = 27;
        private const int DOME_CAMERA_07_INDEX = 28;
        private const int DOME_X_CAMERA_07_INDEX = 29;
        private const int DOME_CAMERA_08_INDEX = 30;
        private const int DOME_X_CAMERA_08_INDEX = 31;
        private const int DOME_CAMERA_09_INDEX = 32;
        private const int DOME_X_CAMERA_09_INDEX = 33;
        private const int BOX_CAMERA_02_INDEX = 34;
        private const int BOX_X_CAMERA_02_INDEX = 35;
        private const int BOX_CAMERA_03_INDEX = 36;
        private const int BOX_X_CAMERA_03_INDEX = 37;
        private const int GXD400_IMAGE_INDEX = 38;
        private const int GXD400_X_IMAGE_INDEX = 39;
        private const int FISHEYE_CAMERA_01_INDEX = 40;
        private const int FISHEYE_X_CAMERA_01_INDEX = 41;
        private const int FISHEYE_CAMERA_02_INDEX = 42;
        private const int FISHEYE_X_CAMERA_02_INDEX = 43;
        private const int BOX_CAMERA_04_INDEX = 44;
        private const int BOX_X_CAMERA_04_INDEX = 45;
        private const int DOME_CAMERA_10_INDEX = 46;
        private const int DOME_X_CAMERA_10_INDEX = 47;
        private const int GXE100_IMAGE_INDEX = 48;
        private const int GXE100_X_IMAGE_INDEX = 49;
        private const int SANYODVR_IMAGE_INDEX = 50;
        private const int SANYODVR_X_IMAGE_INDEX = 51;
        private const int ASR500_IMAGE_INDEX = 52;
        private const int ASR500_X_IMAGE_INDEX = 53;
        private const int ASF900_IMAGE_INDEX = 54;
        private const int ASF900_X_IMAGE_INDEX = 55;
        private const int DOME_CAMERA_11_INDEX = 56;
        private const int DOME_X_CAMERA_11_INDEX = 57;
        private const int FISHEYE_CAMERA_03_INDEX = 58;
        private const int FISHEYE_X_CAMERA_03_INDEX = 59;

        // カメラ方向
        public const int ICON_CAMERA_UP = 0;
        public const int ICON_CAMERA_DOWN = 1;
        public const int ICON_CAMERA_LEFT = 2;
        public const int ICON_CAMERA_RIGHT = 3;
        public const int ICON_CAMERA_UPPER_LEFT = 4;
        public const int ICON_CAMERA_UPPER_RIGHT = 5;
        public const int ICON_CAMERA_LOWER_LEFT = 6;
        public const int ICON_CAMERA_LOWER_RIGHT = 7;

        private static IconManager _iconManager;
        private static object _syncRoot = new object();

        private System.Windows.Forms.ImageList imageListEquipmentTree;
        private System.Windows.Forms.ImageList imageListGroupList;
        private System.Windows.Forms.ImageList imageListAlarmNotice;
        private System.Windows.Forms.ImageList imageListDecoderState;
        private System.Windows.Forms.ImageList imageListAlarmNoticeReport;
        private System.ComponentModel.IContainer components = null;

        private IconManager() {
            InitializeComponent();
        }

        public static IconManager Instance {
            get {
                if (_iconManager == null) {
                    lock (_syncRoot) {
                        if (_iconManager == null) {
                            _iconManager = new IconManager();
                        }
                    }
                }
                return _iconManager;
            }
        }

        public System.Windows.Forms.ImageList EquipmentImageList {
            get {
                return imageListEquipmentTree;
            }
        }

        public System.Windows.Forms.ImageList AlarmNoticeImageList {
            get {
                return imageListAlarmNotice;
            }
        }

        public System.Windows.Forms.ImageList AlarmNoticeImageListReport {
            get {
                return imageListAlarmNoticeReport;
            }
        }

        public System.Windows.Forms.ImageList GroupImageList {
            get {
                return imageListGroupList;
            }
        }

        public System.Windows.Forms.ImageList DecoderStateImageList {
            get {
                return imageListDecoderState;
            }
        }

        public static int SerchEquipmentIconType(int equipmentId) {
            int iconType = -1;
            string equipmentType = (string) EquipmentManager.Instance.GetInfo(equipmentId, ICON_TYPE, (object) null);
            switch (equipmentType) {
                case HD300:
                    iconType = HD300_IMAGE_INDEX;
                    break;
                case ND300:
                    iconType = ND300_IMAGE_INDEX;
                    break;
                case ND200:
                    iconType = ND200_IMAGE_INDEX;
                    break;
                case NT304:
                    iconType = NT304_IMAGE_INDEX;
                    break;
                case ND400:
                    iconType = ND400_IMAGE_INDEX;
                    break;
                case HD600:
                    iconType = HD600_IMAGE_INDEX;
                    break;
                case NV200:
                    iconType = NV200_IMAGE_INDEX;
                    break;
                case GXD400:
                    iconType = GXD400_IMAGE_INDEX;
                    break;
                case FISHEYE_CAMERA:
                    iconType = FISHEYE_CAMERA_02_INDEX;
                    break;
                case GXE100:
                    iconType = GXE100_IMAGE_INDEX;
                    break;
                case SANYO_DVR:
                    iconType = SANYODVR_IMAGE_INDEX;
                    break;
                case ASR500:
                    iconType = ASR500_IMAGE_INDEX;
                    break;
                case ASF900:
                    iconType = ASF900_IMAGE_INDEX;
                    break;
            }

            return iconType;
        }

        public static int SerchEquipmentIconType(string iconType) {
            int imageIndex = -1;
            switch (iconType) {
                case HD300:
                    imageIndex = HD300_IMAGE_INDEX;
                    break;
                case ND300:
                    imageIndex = ND300_IMAGE_INDEX;
                    break;
                case ND200:
                    imageIndex = ND200_IMAGE_INDEX;
                    break;
                case NT304:
                    imageIndex = NT304_IMAGE_INDEX;
                    break;
                case ND400:
                    imageIndex = ND400_IMAGE_INDEX;
                    break;
                case HD600:
                    imageIndex = HD600_IMAGE_INDEX;
                    break;
                case NV200:
                    imageIndex = NV200_IMAGE_INDEX;
                    break;
                case GXD400:
                    imageIndex = GXD400_IMAGE_INDEX;
                    break;
                case FISHEYE_CAMERA:
                    imageIndex = FISHEYE_CAMERA_02_INDEX;
                    break;
                case GXE100:
                    imageIndex = GXE100_IMAGE_INDEX;
                    break;
                case SANYO_DVR:
                    imageIndex = SANYODVR_IMAGE_INDEX;
                    break;
                case ASR500:
                    imageIndex = ASR500_IMAGE_INDEX;
                    break;
                case ASF900:
                    imageIndex = ASF900_IMAGE_INDEX;
                    break;
            }
            return imageIndex;
        }

        public static string SearchEquipmentImageIndex(int imageIndex) {
            string iconType = null;

            switch (imageIndex) {
                case HD300_IMAGE_INDEX:
                case HD300_X_IMAGE_INDEX:
                    iconType = HD300;
                    break;
                case ND300_IMAGE_INDEX:
                case ND300_X_IMAGE_INDEX:
                    iconType = ND300;
                    break;
                case ND200_IMAGE_INDEX:
                case ND200_X_IMAGE_INDEX:
                    iconType = ND200;
                    break;
                case ND400_IMAGE_INDEX:
                case ND400_X_IMAGE_INDEX:
                    iconType = ND400;
                    break;
                case HD600_IMAGE_INDEX:
                case HD600_X_IMAGE_INDEX:
                    iconType = HD600;
                    break;
                case NV200_IMAGE_INDEX:
                case NV200_X_IMAGE_INDEX:
                    iconType = NV200;
                    break;
                case SANYODVR_IMAGE_INDEX:
                case SANYODVR_X_IMAGE_INDEX:
                    iconType = SANYO_DVR;
                    break;
                case ASR500_IMAGE_INDEX:
                case ASR500_X_IMAGE_INDEX:
                    iconType = ASR500;
                    break;
                case ASF900_IMAGE_INDEX:
                case ASF900_X_IMAGE_INDEX:
                    iconType = ASF900;
                    break;
                case NT304_IMAGE_INDEX:
                case NT304_X_IMAGE_INDEX:
                case DOME_CAMERA_01_INDEX:
                case DOME_X_CAMERA_01_INDEX:
                case DOME_CAMERA_02_INDEX:
                case DOME_X_CAMERA_02_INDEX:
                case DOME_CAMERA_03_INDEX:
                case DOME_X_CAMERA_03_INDEX:
                case DOME_CAMERA_04_INDEX:
                case DOME_X_CAMERA_04_INDEX:
                case DOME_CAMERA_05_INDEX:
                case DOME_X_CAMERA_05_INDEX:
                case DOME_CAMERA_06_INDEX:
                case DOME_X_CAMERA_06_INDEX:
                case DOME_CAMERA_07_INDEX:
                case DOME_X_CAMERA_07_INDEX:
                case DOME_CAMERA_08_INDEX:
                case DOME_X_CAMERA_08_INDEX:
                case DOME_CAMERA_09_INDEX:
                case DOME_X_CAMERA_09_INDEX:
                case DOME_CAMERA_10_INDEX:
                case DOME_X_CAMERA_10_INDEX:
                case DOME_CAMERA_11_INDEX:
                case DOME_X_CAMERA_11_INDEX:
                case BOX_CAMERA_01_INDEX:
                case BOX_X_CAMERA_01_INDEX:
                case BOX_CAMERA_02_INDEX:
                case BOX_X_CAMERA_02_INDEX:
                case BOX_CAMERA_03_INDEX:
                case BOX_X_CAMERA_03_INDEX:
                case BOX_CAMERA_04_INDEX:
                case BOX_X_CAMERA_04_INDEX:
                case FISHEYE_CAMERA_01_INDEX:
                case FISHEYE_X_CAMERA_01_INDEX:
                case FISHEYE_CAMERA_02_INDEX:
                case FISHEYE_X_CAMERA_02_INDEX:
                case FISHEYE_CAMERA_03_INDEX:
                case FISHEYE_X_CAMERA_03_INDEX:
                    break;
            }

            return iconType;
        }

        public static int SerchCameraIconType(int panTiltType) {
            int iconType = -1;

            switch (panTiltType) {
                case DOME_CAMERA_01:
                    iconType = DOME_CAMERA_01_INDEX;
                    break;
                case DOME_CAMERA_02:
                    iconType = DOME_CAMERA_02_INDEX;
                    break;
                case DOME_CAMERA_03:
                    iconType = DOME_CAMERA_03_INDEX;
                    break;
                case DOME_CAMERA_04:
                    iconType = DOME_CAMERA_04_INDEX;
                    break;
                case DOME_CAMERA_05:
                    iconType = DOME_CAMERA_05_INDEX;
                    break;
                case DOME_CAMERA_06:
                    iconType = DOME_CAMERA_06_INDEX;
                    break;
                case DOME_CAMERA_07:
                    iconType = DOME_CAMERA_07_INDEX;
                    break;
                case DOME_CAMERA_08:
                    iconType = DOME_CAMERA_08_INDEX;
                    break;
                case DOME_CAMERA_09:
                    iconType = DOME_CAMERA_09_INDEX;
                    break;
                case BOX_CAMERA_01:
                    iconType = BOX_CAMERA_01_INDEX;
                    break;
                case BOX_CAMERA_02:
                    iconType = BOX_CAMERA_02_INDEX;
                    break;
                case BOX_CAMERA_03:
                    iconType = BOX_CAMERA_03_INDEX;
                    break;
                case DOME_CAMERA_10:
                    iconType = DOME_CAMERA_10_INDEX;
                    break;
                case DOME_CAMERA_11:
                    iconType = DOME_CAMERA_11_INDEX;
                    break;
                case BOX_CAMERA_04:
                    iconType = BOX_CAMERA_04_INDEX;
                    break;
                case FISHEYE_CAMERA_01:
                    iconType = FISHEYE_CAMERA_01_INDEX;
                    break;
                case FISHEYE_CAMERA_02:
                    iconType = FISHEYE_CAMERA_02_INDEX;
                    break;
                case FISHEYE_CAMERA_03:
                    iconType = FISHEYE_CAMERA_03_INDEX;
                    break;
                case NETWORK_MIC:
                default:
                    break;
            }

            return iconType;
        }

        public static int ChangeIconOK(int ngImageIndex) {
            int okImageIndex = ngImageIndex;

            switch (ngImageIndex) {
                case HD300_X_IMAGE_INDEX:
                    okImageIndex = HD300_IMAGE_INDEX;
                    break;
                case ND300_X_IMAGE_INDEX:
                    okImageIndex = ND300_IMAGE_INDEX;
                    break;
                case ND200_X_IMAGE_INDEX:
                    okImageIndex = ND200_IMAGE_INDEX;
                    break;
                case ND400_X_IMAGE_INDEX:
                    okImageIndex = ND400_IMAGE_INDEX;
                    break;
                case HD600_X_IMAGE_INDEX:
                    okImageIndex = HD600_IMAGE_INDEX;
                    break;
                case NV200_X_IMAGE_INDEX:
                    okImageIndex = NV200_IMAGE_INDEX;
                    break;
                case NT304_X_IMAGE_INDEX:
                    okImageIndex = NT304_IMAGE_INDEX;
                    break;
                case GXD400_X_IMAGE_INDEX:
                    okImageIndex = GXD400_IMAGE_INDEX;
                    break;
                case DOME_X_CAMERA_01_INDEX:
                    okImageIndex = DOME_CAMERA_01_INDEX;
                    break;
                case DOME_X_CAMERA_02_INDEX:
                    okImageIndex = DOME_CAMERA_02_INDEX;
                    break;
                case DOME_X_CAMERA_03_INDEX:
                    okImageIndex = DOME_CAMERA_03_INDEX;
                    break;
                case DOME_X_CAMERA_04_INDEX:
                    okImageIndex = DOME_CAMERA_04_INDEX;
                    break;
                case DOME_X_CAMERA_05_INDEX:
                    okImageIndex = DOME_CAMERA_05_INDEX;
                    break;
                case DOME_X_CAMERA_06_INDEX:
                    okImageIndex = DOME_CAMERA_06_INDEX;
                    break;
                case DOME_X_CAMERA_07_INDEX:
                    okImageIndex = DOME_CAMERA_07_INDEX;
                    break;
                case DOME_X_CAMERA_08_INDEX:
                    okImageIndex = DOME_CAMERA_08_INDEX;
                    break;
                case DOME_X_CAMERA_09_INDEX:
                    okImageIndex = DOME_CAMERA_09_INDEX;
                    break;
                case DOME_X_CAMERA_10_INDEX:
                    okImageIndex = DOME_CAMERA_10_INDEX;
                    break;
                case DOME_X_CAMERA_11_INDEX:
                    okImageIndex = DOME_CAMERA_11_INDEX;
                    break;
                case BOX_X_CAMERA_01_INDEX:
                    okImageIndex = BOX_CAMERA_01_INDEX;
                    break;
                case BOX_X_CAMERA_02_INDEX:
                    okImageIndex = BOX_CAMERA_02_INDEX;
                    break;
                case BOX_X_CAMERA_03_INDEX:
                    okImageIndex = BOX_CAMERA_03_INDEX;
                    break;
                case BOX_X_CAMERA_04_INDEX:
                    okImageIndex = BOX_CAMERA_04_INDEX;
                    break;
                case FISHEYE_X_CAMERA_01_INDEX:
                    okImageIndex = FISHEYE_CAMERA_01_INDEX;
                    break;
                case FISHEYE_X_CAMERA_02_INDEX:
                    okImageIndex = FISHEYE_CAMERA_02_INDEX;
                    break;
                case FISHEYE_X_CAMERA_03_INDEX:
                    okImageIndex = FISHEYE_CAMERA_03_INDEX;
                    break;
                case GXE100_X_IMAGE_INDEX:
                    okImageIndex = GXE100_IMAGE_INDEX;
                    break;
                case SANYODVR_X_IMAGE_INDEX:
                    okImageIndex = SANYODVR_IMAGE_INDEX;
                    break;
                case ASR500_X_IMAGE_INDEX:
                    okImageIndex = ASR500_IMAGE_INDEX;
                    break;
                case ASF900_X_IMAGE_INDEX:
                    okImageIndex = ASF900_IMAGE_INDEX;
                    break;
            }

            return okImageIndex;
        }

        public static int ChangeIconNG(int okImageIndex) {
            int ngImageIndex = okImageIndex;

            switch (okImageIndex) {
                case HD300_IMAGE_INDEX:
                    ngImageIndex = HD300_X_IMAGE_INDEX;
                    break;
                case ND300_IMAGE_INDEX:
                    ngImageIndex = ND300_X_IMAGE_INDEX;
                    break;
                case ND200_IMAGE_INDEX:
                    ngImageIndex = ND200_X_IMAGE_INDEX;
                    break;
                case ND400_IMAGE_INDEX:
                    ngImageIndex = ND400_X_IMAGE_INDEX;
                    break;
                case HD600_IMAGE_INDEX:
                    ngImageIndex = HD600_X_IMAGE_INDEX;
                    break;
                case NV200_IMAGE_INDEX:
                    ngImageIndex = NV200_X_IMAGE_INDEX;
                    break;
                case NT304_IMAGE_INDEX:
                    ngImageIndex = NT304_X_IMAGE_INDEX;
                    break;
                case GXD400_IMAGE_INDEX:
                    ngImageIndex = GXD400_X_IMAGE_INDEX;
                    break;
                case DOME_CAMERA_01_INDEX:
                    ngImageIndex = DOME_X_CAMERA_01_INDEX;
                    break;
                case DOME_CAMERA_02_INDEX:
                    ngImageIndex = DOME_X_CAMERA_02_INDEX;
                    break;
                case DOME_CAMERA_03_INDEX:
                    ngImageIndex = DOME_X_CAMERA_03_INDEX;
                    break;
                case DOME_CAMERA_04_INDEX:
                    ngImageIndex = DOME_X_CAMERA_04_INDEX;
                    break;
                case DOME_CAMERA_05_INDEX:
                    ngImageIndex = DOME_X_CAMERA_05_INDEX;
                    break;
                case DOME_CAMERA_06_INDEX:
                    ngImageIndex = DOME_X_CAMERA_06_INDEX;
                    break;
                case DOME_CAMERA_07_INDEX:
                    ngImageIndex = DOME_X_CAMERA_07_INDEX;
                    break;
                case DOME_CAMERA_08_INDEX:
                    ngImageIndex = DOME_X_CAMERA_08_INDEX;
                    break;
                case DOME_CAMERA_09_INDEX:
                    ngImageIndex = DOME_X_CAMERA_09_INDEX;
                    break;
                case DOME_CAMERA_10_INDEX:
                    ngImageIndex = DOME_X_CAMERA_10_INDEX;
                    break;
                case DOME_CAMERA_11_INDEX:
                    ngImageIndex = DOME_X_CAMERA_11_INDEX;
                    break;
                case BOX_CAMERA_01_INDEX:
                    ngImageIndex = BOX_X_CAMERA_01_INDEX;
                    break;
                case BOX_CAMERA_02_INDEX:
                    ngImageIndex = BOX_X_CAMERA_02_INDEX;
                    break;
                case BOX_CAMERA_03_INDEX:
                    ngImageIndex = BOX_X_CAMERA_03_INDEX;
                    break;
                case BOX_CAMERA_04_INDEX:
                    ngImageIndex = BOX_X_CAMERA_04_INDEX;
                    break;
                case FISHEYE_CAMERA_01_INDEX:
                    ngImageIndex = FISHEYE_X_CAMERA_01_INDEX;
                    break;
                case FISHEYE_CAMERA_02_INDEX:
                    ngImageIndex = FISHEYE_X_CAMERA_02_INDEX;
                    break;
                case FISHEYE_CAMERA_03_INDEX:
                    ngImageIndex = FISHEYE_X_CAMERA_03_INDEX;
                    break;
                case GXE100_IMAGE_INDEX:
                    ngImageIndex = GXE100_X_IMAGE_INDEX;
                    break;
                case SANYODVR_IMAGE_INDEX:
                    ngImageIndex = SANYODVR_X_IMAGE_INDEX;
                    break;
                case ASR500_IMAGE_INDEX:
                    ngImageIndex = ASR500_X_IMAGE_INDEX;
                    break;
                case ASF900_IMAGE_INDEX:
                    ngImageIndex = ASF900_X_IMAGE_INDEX;
                    break;
            } 
            
            return ngImageIndex;
        }

        public static bool CheckIconStatus(int imageIndex) {
            bool status = false;

            switch(imageIndex) {
                case HD300_IMAGE_INDEX:
                case ND300_IMAGE_INDEX:
                case ND200_IMAGE_INDEX:
                case DOME_CAMERA_01_INDEX:
                case BOX_CAMERA_01_INDEX:
                case NT304_IMAGE_INDEX:
                case ND400_IMAGE_INDEX:
                case HD600_IMAGE_INDEX:
                case NV200_IMAGE_INDEX:
                case DOME_CAMERA_02_INDEX:
                case DOME_CAMERA_03_INDEX:
                case DOME_CAMERA_04_INDEX:
                case DOME_CAMERA_05_INDEX:
                case DOME_CAMERA_06_INDEX:
                case DOME_CAMERA_07_INDEX:
                case DOME_CAMERA_08_INDEX:
                case DOME_CAMERA_09_INDEX:
                case BOX_CAMERA_02_INDEX:
                case BOX_CAMERA_03_INDEX:
                case GXD400_IMAGE_INDEX:
                case FISHEYE_CAMERA_01_INDEX:
                case FISHEYE_CAMERA_02_INDEX:
                case BOX_CAMERA_04_INDEX:
                case DOME_CAMERA_10_INDEX:
                case DOME_CAMERA_11_INDEX:
                case GXE100_IMAGE_INDEX:
                case SANYODVR_IMAGE_INDEX:
                case ASR500_IMAGE_INDEX:
                case ASF900_IMAGE_INDEX:
                case FISHEYE_CAMERA_03_INDEX:
                    status = true;
                    break;
                case HD300_X_IMAGE_INDEX:
                case ND300_X_IMAGE_INDEX:
                case ND200_X_IMAGE_INDEX:
                case DOME_X_CAMERA_01_INDEX:
                case BOX_X_CAMERA_01_INDEX:
                case NT304_X_IMAGE_INDEX:
                case ND400_X_IMAGE_INDEX:
                case HD600_X_IMAGE_INDEX:
                case NV200_X_IMAGE_INDEX:
                case DOME_X_CAMERA_02_INDEX:
                case DOME_X_CAMERA_03_INDEX:
                case DOME_X_CAMERA_04_INDEX:
                case DOME_X_CAMERA_05_INDEX:
                case DOME_X_CAMERA_06_INDEX:
                case DOME_X_CAMERA_07_INDEX:
                case DOME_X_CAMERA_08_INDEX:
                case DOME_X_CAMERA_09_INDEX:
                case BOX_X_CAMERA_02_INDEX:
                case BOX_X_CAMERA_03_INDEX:
                case GXD400_X_IMAGE_INDEX:
                case FISHEYE_X_CAMERA_01_INDEX:
                case FISHEYE_X_CAMERA_02_INDEX:
                case BOX_X_CAMERA_04_INDEX:
                case DOME_X_CAMERA_10_INDEX:
                case DOME_X_CAMERA_11_INDEX:
                case GXE100_X_IMAGE_INDEX:
                case SANYODVR_X_IMAGE_INDEX:
                case ASR500_X_IMAGE_INDEX:
                case ASF900_X_IMAGE_INDEX:
                case FISHEYE_X_CAMERA_03_INDEX:
                    status = false;
                    break;
                default:
                    throw new System.Exception("CheckIconStatus アイコンエラー");
            }

            return status;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IconManager));
            this.imageListEquipmentTree = new System.Windows.Forms.ImageList(this.components);
            this.imageListGroupList = new System.Windows.Forms.ImageList(this.components);
            this.imageListAlarmNotice = new System.Windows.Forms.ImageList(this.components);
            this.imageListDecoderState = new System.Windows.Forms.ImageList(this.components);
            this.imageListAlarmNoticeReport = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageListEquipmentTree
            // 
            this.imageListEquipmentTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListEquipmentTree.ImageStream")));
            this.imageListEquipmentTree.TransparentColor = Color.Fuchsia;
            this.imageListEquipmentTree.Images.SetKeyName(0, "b_HD300.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(1, "b_HD300_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(2, "b_ND300.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(3, "b_ND300_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(4, "b_ND200.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(5, "b_ND200_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(6, "t_camera_05.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(7, "t_camera_not_05.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(8, "t_camera_01.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(9, "t_camera_not_01.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(10, "b_NT304.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(11, "b_NT304_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(12, "b_ND400.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(13, "b_ND400_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(14, "b_HD716.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(15, "b_HD716_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(16, "b_NV200.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(17, "b_NV200_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(18, "t_camera_08.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(19, "t_camera_not_08.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(20, "t_camera_09.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(21, "t_camera_not_09.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(22, "t_camera_11.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(23, "t_camera_not_11.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(24, "t_camera_06.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(25, "t_camera_not_06.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(26, "t_camera_07.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(27, "t_camera_not_07.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(28, "t_camera_12.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(29, "t_camera_not_12.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(30, "t_camera_10.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(31, "t_camera_not_10.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(32, "t_camera_04.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(33, "t_camera_not_04.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(34, "t_camera_02.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(35, "t_camera_not_02.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(36, "t_camera_03.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(37, "t_camera_not_03.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(38, "t_GXD400.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(39, "t_GXD400_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(40, "t_camera_15.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(41, "t_camera_not_15.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(42, "t_camera_16.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(43, "t_camera_not_16.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(44, "t_camera_14.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(45, "t_camera_not_14.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(46, "t_camera_13.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(47, "t_camera_not_13.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(48, "b_GXE100.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(49, "b_GXE100_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(50, "b_VHD_F2161.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(51, "b_VHD_F2161_x.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(52, "b_ASR500.png");
            this.imageListEquipmentTree.Images.SetKeyName(53, "b_ASR500_x.png");
            this.imageListEquipmentTree.Images.SetKeyName(54, "b_ASF900.png");
            this.imageListEquipmentTree.Images.SetKeyName(55, "b_ASF900_x.png");
            this.imageListEquipmentTree.Images.SetKeyName(56, "t_camera_17.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(57, "t_camera_not_17.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(58, "t_camera_18.bmp");
            this.imageListEquipmentTree.Images.SetKeyName(59, "t_camera_not_18.bmp");
            // 
            // imageListGroupList
            // 
            this.imageListGroupList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListGroupList.ImageStream")));
            this.imageListGroupList.TransparentColor = Color.Fuchsia;
            this.imageListGroupList.Images.SetKeyName(0, "Screen1.bmp");
            this.imageListGroupList.Images.SetKeyName(1, "Screen4.bmp");
            this.imageListGroupList.Images.SetKeyName(2, "Screen9.bmp");
            this.imageListGroupList.Images.SetKeyName(3, "Screen16.bmp");
            this.imageListGroupList.Images.SetKeyName(4, "Screen25.bmp");
            this.imageListGroupList.Images.SetKeyName(5, "Screen36.bmp");
            this.imageListGroupList.Images.SetKeyName(6, "Screen49.bmp");
            this.imageListGroupList.Images.SetKeyName(7, "Screen64.bmp");
            this.imageListGroupList.Images.SetKeyName(8, "Screen6.bmp");
            // 
            // imageListAlarmNotice
            // 
            this.imageListAlarmNotice.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListAlarmNotice.ImageStream")));
            this.imageListAlarmNotice.TransparentColor = Color.Fuchsia;
            this.imageListAlarmNotice.Images.SetKeyName(0, "Play.bmp");
            this.imageListAlarmNotice.Images.SetKeyName(1, "Transparency.bmp");
            // 
            // imageListDecoderState
            // 
            this.imageListDecoderState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDecoderState.ImageStream")));
            this.imageListDecoderState.TransparentColor = Color.Fuchsia;
            this.imageListDecoderState.Images.SetKeyName(0, "decoderPlay.bmp");
            // 
            // imageListAlarmNoticeReport
            // 
            this.imageListAlarmNoticeReport.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListAlarmNoticeReport.ImageStream")));
            this.imageListAlarmNoticeReport.TransparentColor = Color.Fuchsia;
            this.imageListAlarmNoticeReport.Images.SetKeyName(0, "Play.bmp");
            this.imageListAlarmNoticeReport.Images.SetKeyName(1, "Transparency.bmp");
            // 
            // IconManager
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IconManager";
            this.ResumeLayout(false);
        }
    }
}
