using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// CommonUtil: the members that the registration program (PersonRegist.exe) calls, and the category file that the
    /// plug-in hands it.
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// カテゴリ名ファイル: the categories handed to PersonRegist.exe, one "id,name" line each.
        /// </summary>
        private static string CategoryFilePath
        {
            get { return Path.Combine(Path.GetTempPath(), "FaceMatchingCategory.txt"); }
        }

        /// <summary>
        /// 操作ログ: logs an operation of the user (OperationUserName) on a screen.
        /// </summary>
        /// <param name="operation">操作</param>
        /// <param name="formName">画面</param>
        /// <param name="detail">詳細</param>
        public static void OpLog(string operation, string formName, string detail)
        {
            Log("OpLog", Level.Information, OperationUserName + "," + formName + "," + operation + "," + detail);
        }

        /// <summary>
        /// ホスト名をIPアドレスに変換する: an address stays as it is; a host name gives its first IPv4 address (throws
        /// when it cannot be resolved).
        /// </summary>
        public static string ConvertHostNameToIpAddress(string hostName)
        {
            if (IPAddress.TryParse(hostName, out IPAddress address))
            {
                return hostName;
            }
            return Dns.GetHostAddresses(hostName).First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
        }

        /// <summary>
        /// カテゴリ名ファイル更新: writes CategoryList for the registration program.
        /// </summary>
        public static void SetCategoryFile()
        {
            File.WriteAllLines(CategoryFilePath, CategoryList.Select(category => category.Key + "," + category.Value));
        }

        /// <summary>
        /// カテゴリ名ファイル読込: fills CategoryList from the file the plug-in wrote; without a file it stays empty.
        /// </summary>
        public static void GetCategoryFile()
        {
            CategoryList.Clear();
            if (!File.Exists(CategoryFilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(CategoryFilePath))
            {
                int comma = line.IndexOf(',');
                if (comma > 0 && int.TryParse(line.Substring(0, comma), out int id))
                {
                    CategoryList[id] = line.Substring(comma + 1);
                }
            }
        }
    }
}
