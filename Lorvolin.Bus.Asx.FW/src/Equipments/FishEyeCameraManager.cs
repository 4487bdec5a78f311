/*
 * Reads fisheye camera entries from an XML file in the aplxml folder beside the assembly and keeps
 * them in a list shared through one lazily created instance. The first read of Instance runs the
 * private constructor, which calls Load. Load parses the file named by the static _fileName and
 * replaces the static list that FishEyeInfoList returns. The path is fixed when the type is
 * initialized, so XmlPathName must be set before the first Instance access, or before a later Load
 * call, for a different file to be read.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// 魚眼機能が搭載されているカメラマネージャクラス
    /// 上映番号200083
    /// </summary>
    public class FishEyeCameraManager
    {
        private XmlDocument _reader;
        private static object _syncRoot = new object();
        private static FishEyeCameraManager _instance;
        private static List<FishEyeCameraInfomation> _fCamList;
        /// <summary>
        /// Built once at type initialization; for example, it becomes
        /// "C:\App\bin\aplxml\FishEyeCamera.xml" when the executing assembly sits in C:\App\bin.
        /// </summary>
        private static string _fileName = FishEyeCameraManager.GetApplicationXmlPath() + "\\FishEyeCamera.xml";

        # region Methods
        /// <summary>
        /// データの初期化
        /// </summary>
        public void Load()
        {
            _reader = new XmlDocument();
            // Each call replaces the list with a new one, so a reference taken earlier through
            // FishEyeInfoList keeps the previous entries.
            _fCamList = new List<FishEyeCameraInfomation>();

            _reader.Load(_fileName);
            XmlDocument doc = (XmlDocument)_reader.Clone();

            // 魚眼カメラ情報をリスト化する
            XmlNodeList BuList = doc.GetElementsByTagName("FishEyeCameraInfo");

            for (int i = 0; i < BuList.Count; i++)
            {
                XmlElement busho = (XmlElement)BuList.Item(i);

                // GetAttribute returns an empty string for a missing attribute, so an element
                // without Type makes int.Parse throw a FormatException. The exception leaves the
                // list only partly filled and propagates out of Load, and from the constructor out
                // of Instance.
                FishEyeCameraInfomation fCam = new FishEyeCameraInfomation(
                    busho.GetAttribute("DispCatalogName"),
                    int.Parse(busho.GetAttribute("Type"))
                );

                _fCamList.Add(fCam);
            }
        }
        # endregion

        /// <summary>
        /// 実行中アセンブリのカレントディレクトリを取得
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyPath()
        {
            // アセンブリファイルが置かれているパス
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string assemblyPath = assembly.Location;
            // アセンブリファイルのみを削除
            int index = assemblyPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            // For "C:\App\bin\x.dll" this gives "C:\App\bin". If the path has no separator, the
            // index is -1 and Substring throws.
            string appPath = assemblyPath.Substring(0, index);
            return appPath;
        }

        /// <summary>
        /// XMLパス名を取得する
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationXmlPath()
        {
            return FishEyeCameraManager.GetAssemblyPath() + "\\aplxml";
        }

        private FishEyeCameraManager()
        {
            Load();
        }

        # region Property
        // SingletonClass のキモです
        /// <summary>
        /// インスタンス取得
        /// </summary>
        public static FishEyeCameraManager Instance
        {
            get
            {
                // Checked again inside the lock so that two threads passing the first check
                // together still create only one instance; if Load throws, _instance stays null
                // and the next access tries again.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new FishEyeCameraManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// XMLパス名
        /// </summary>
        public static string XmlPathName
        {
            set
            {
                _fileName = value;
            }
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// 魚眼設定値
        /// </summary>
        public List<FishEyeCameraInfomation> FishEyeInfoList
        {
            get
            {
                return _fCamList;
            }
        }
        # endregion
    }
}
