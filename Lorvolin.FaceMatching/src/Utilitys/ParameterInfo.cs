/*
 * Loads the INI file found in the same folder as this assembly into a two-level table, from
 * section name to key to value, on the first lookup, and serves all later lookups from that table.
 * The KEY1_ and KEY2_ constants are the section and key names that callers pass to
 * GetParameterSelectKey. Loading runs under a lock, and the table is published only when it is
 * complete. A missing section or key comes back as null rather than as an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// パラメータ情報
    /// Reads the parameter table ParameterInfo.ini that ships beside this assembly: its sections are
    /// the KEY1_ values, its keys the KEY2_ values ([if_url] holds the URL path of each server
    /// interface).
    /// </summary>
    public static class ParameterInfo
    {
        /// <summary>
        /// The file is looked for in the assembly's folder, not in the working directory.
        /// </summary>
        public const string INI_FILE_NAME = "ParameterInfo.ini";

        /// <summary>
        /// Section names, matched case-sensitively against the bracketed names in the file.
        /// </summary>
        public const string KEY1_IF_URL = "if_url";
        public const string KEY1_AGE_CODE = "age_code";
        public const string KEY1_THUMBNAIL = "thumbnail";
        public const string KEY1_EXTRACT_IMAGE = "extract_image";
        public const string KEY1_AGGREGATE_CLASS_NOTES = "aggregate_class_notes";
        public const string KEY1_AGGREGATE_GRAPH_COLOR = "aggregate_graph_color";

        /// <summary>
        /// Key names within a section, also matched case-sensitively.
        /// </summary>
        public const string KEY2_CANCEL = "cancel";
        public const string KEY2_CANCEL_CROSS_SEARCH = "cancel_cross_search";
        public const string KEY2_CANCEL_PERSON_CROSS_SEARCH = "cancel_person_cross_search";
        public const string KEY2_CHECK_ENCRYPT_VALUE_5_0 = "check_encrypt_value_5_0";
        public const string KEY2_GET_ALARM_CROSS_SEARCH = "get_alarm_cross_search";
        public const string KEY2_GET_ALARM_CROSS_SEARCH_2_2 = "get_alarm_cross_search_2_2";
        public const string KEY2_GET_ALARM_CROSS_SEARCH_3_0 = "get_alarm_cross_search_3_0";
        public const string KEY2_GET_AREA_INFO = "get_area_info";
        public const string KEY2_GET_CAMERA_CROSS_SERACH = "get_camera_cross_serach";
        public const string KEY2_GET_CLIENT_DISPLAY_ITEM = "get_client_display_item";
        public const string KEY2_GET_FACIAL_CROSS_SEARCH = "get_facial_cross_search";
        public const string KEY2_GET_FACIAL_CROSS_SEARCH_4_0 = "get_facial_cross_search_4_0";
        public const string KEY2_GET_FACIAL_PARAM_CHECK_6_1 = "get_facial_param_check_6_1";
        public const string KEY2_GET_HISTORY_CROSS_SEARCH = "get_history_cross_search";
        public const string KEY2_GET_HISTORY_CROSS_SEARCH_2_2 = "get_history_cross_search_2_2";
        public const string KEY2_GET_HISTORY_CROSS_SEARCH_3_0 = "get_history_cross_search_3_0";
        public const string KEY2_GET_PARAMETER = "get_parameter";
        public const string KEY2_GET_PERSON_CROSS_SEARCH = "get_person_cross_search";
        public const string KEY2_GET_PERSON_ID_CROSS_SEARCH = "get_person_id_cross_search";
        public const string KEY2_GET_REGISTERED_DETAIL = "get_registered_detail";
        public const string KEY2_GET_REGISTERED_IMG2 = "get_registered_img2";
        public const string KEY2_GET_REGISTERED_IMG4 = "get_registered_img4";
        public const string KEY2_GET_SERVER_INFO = "get_server_info";
        public const string KEY2_GET_SERVER_INFO_5_0 = "get_server_info_5_0";
        public const string KEY2_GET_STATISTICS_CROSS_SEARCH = "get_statistics_cross_search";
        public const string KEY2_GET_SYSTEM_INFO = "get_system_info";
        public const string KEY2_GET_THUMBNAIL_BROKER = "get_thumbnail_broker";
        public const string KEY2_GET_THUMBNAIL_FMNODE = "get_thumbnail_fmnode";
        public const string KEY2_GET_THUMBNAIL_PERSON_SEARCH = "get_thumbnail_person_search";
        public const string KEY2_GET_TIME_STATISTICS = "get_time_statistics";
        public const string KEY2_REGISTER_AREA_INFO = "register_area_info";
        public const string KEY2_REGISTER_CATEGORY = "register_category";
        public const string KEY2_REGISTER_IMG2 = "register_img2";
        public const string KEY2_UPDATE_RT_ALARM_HISTORY = "update_rt_alarm_history";
        public const string KEY2_1 = "1";
        public const string KEY2_2 = "2";
        public const string KEY2_3 = "3";
        public const string KEY2_4 = "4";
        public const string KEY2_5 = "5";
        public const string KEY2_6 = "6";
        public const string KEY2_EXCESS_REGION = "excess_region";
        public const string KEY2_SPAN = "span";
        public const string KEY2_INTERVAL = "interval";
        public const string KEY2_LINE = "line";
        public const string KEY2_MAN_TOTAL = "man_total";
        public const string KEY2_WOMEN_TOTAL = "women_total";
        public const string KEY2_UNKNOWN = "unknown";

        /// <summary>
        /// Null until a load succeeds; a failed load leaves it null, so the next lookup tries
        /// again.
        /// </summary>
        private static Dictionary<string, Hashtable> _sections;
        /// <summary>
        /// Guards the load so that concurrent first lookups parse the file only once.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// INIファイルよりパラメータを読み込む (once; later calls keep the loaded table).
        /// </summary>
        public static void FixInitialize()
        {
            lock (_lock)
            {
                // Checked inside the lock, so a second caller waiting on the lock sees the
                // finished table and returns.
                if (_sections != null)
                {
                    return;
                }
                var sections = new Dictionary<string, Hashtable>();
                Hashtable current = null;
                // CodeBase: the folder the assembly was loaded from, also when a host shadow-copies it.
                string dir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                // A missing file throws here, and the exception reaches the caller of whichever
                // lookup triggered the load.
                foreach (string raw in File.ReadAllLines(Path.Combine(dir, INI_FILE_NAME)))
                {
                    string line = raw.Trim();
                    // Comment markers count only at the start of a line; a ';' after a value stays
                    // part of the value.
                    if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = new Hashtable();
                        // For example, "[ if_url ]" becomes section "if_url"; a repeated section
                        // name replaces the earlier section with a fresh table, so the earlier
                        // keys are lost.
                        sections[line.Substring(1, line.Length - 2).Trim()] = current;
                    }
                    else if (current != null && line.IndexOf('=') > 0)
                    {
                        int pos = line.IndexOf('=');
                        // The line is split at the first '=': "a = b=c" stores key "a" with value
                        // "b=c"; for a repeated key the last value wins.
                        current[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                    }
                }
                // Published only after the whole file has been parsed, so lookups never see a
                // half-filled table.
                _sections = sections;
            }
        }

        /// <summary>
        /// 指定したセクションとキーの値を取得する。ない場合はnull。
        /// </summary>
        public static string GetParameterSelectKey(string key1, string key2)
        {
            Hashtable section = GetParameterSelectKey(key1);
            // For a missing key the Hashtable indexer returns null, and casting null to string
            // gives null.
            return section == null ? null : (string)section[key2];
        }

        /// <summary>
        /// 指定したセクションの全キーと値を取得する。ない場合はnull。
        /// </summary>
        public static Hashtable GetParameterSelectKey(string key1)
        {
            // Loads on first use; later calls only take the lock and find the table already
            // loaded.
            FixInitialize();
            Hashtable section;
            return _sections.TryGetValue(key1, out section) ? section : null;
        }
    }
}
