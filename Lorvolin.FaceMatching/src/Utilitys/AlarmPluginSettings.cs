/*
 * Keeps one AlarmPluginData object in a static field and moves it to and from an XML file in the
 * machine-wide application data folder. LoadSetting swaps in a freshly deserialized object, so
 * references taken from Data before a load keep pointing at the old one. SaveSetting writes the
 * current object back using the same serializer and path. Errors in either method are caught and
 * passed to ExceptionAfterProc.AfterProc.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    public static class AlarmPluginSettings
    {
        public const string XML_BASE_PATH = "LorvolinASE231";
        public const string XML_FILENAME_ALARM_PLUGIN_DATA = "AlarmPluginSettings.xml";

        // 設定データ
        private static AlarmPluginData _alarmPluginData = new AlarmPluginData();

        /// <summary>
        /// 設定データ
        /// </summary>
        public static AlarmPluginData Data
        {
            get
            {
                return _alarmPluginData;
            }
        }

        /// <summary>
        /// プラグイン設定ファイルから読み込む
        /// </summary>
        public static void LoadSetting()
        {
            try
            {
                // The path resolves to
                // CommonApplicationData/LorvolinASE231/AlarmPluginSettings.xml. If the file is
                // missing, the current data is kept, and both fields are 0 at startup.
                string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), XML_BASE_PATH), XML_FILENAME_ALARM_PLUGIN_DATA);
                if (File.Exists(filePath))
                {
                    var serializer = new XmlSerializer(typeof(AlarmPluginData));

                    using (var srXml = new StreamReader(filePath, new UTF8Encoding(false)))
                    {
                        // The field is replaced only after Deserialize succeeds, so a malformed
                        // file leaves the previous settings in place.
                        _alarmPluginData = (AlarmPluginData)serializer.Deserialize(srXml);
                        srXml.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// プラグイン設定ファイルに書き込む
        /// </summary>
        public static void SaveSetting()
        {
            try
            {
                var filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), XML_BASE_PATH), XML_FILENAME_ALARM_PLUGIN_DATA);
                var serializer = new XmlSerializer(typeof(AlarmPluginData));

                // Overwrites the whole file as UTF-8 without a BOM. The LorvolinASE231 folder is
                // not created here, so a missing folder ends in the catch below.
                using (var sw = new StreamWriter(filePath, false, new UTF8Encoding(false)))
                {
                    serializer.Serialize(sw, _alarmPluginData);
                    sw.Close();
                }
            }
            catch(Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

    }

    /// <summary>
    /// The XML element names differ from the field names. Changing the XmlElement values would stop
    /// values already saved in existing files from being read.
    /// </summary>
    [XmlRoot("Settings")]
    public class AlarmPluginData
    {
        /// <summary>
        /// 照合結果削除確認ウィンドウ非表示設定(0:する, 1:しない)
        /// </summary>
        [XmlElement("NoDispDeleteConfirmWindow")]
        public int AlarmDeleteCheckWindowNoDisp;

        /// <summary>
        /// 照合結果完全削除設定(0:メッセージ, 1:完全)
        /// </summary>
        [XmlElement("DeletePerfectry")]
        public int AlarmDeletePerfectry;

    }
}
