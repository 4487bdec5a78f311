/*
 * Handles an exception that reached the end of an operation: it first appends a diagnostic record
 * to a log file, then, if the exception or any exception nested inside it is a
 * NoResponseException, shows a dialog with fixed resource messages. Everything inside AfterProc is
 * caught and discarded, so a call never throws; a failure while writing the log also skips the
 * dialog, because the dialog step comes after it.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.UserControls;

namespace Lorvolin.FaceMatching.Utilitys
{
   public static class ExceptionAfterProc
    {
         #region 定数

        /// <summary>
        /// ログ出力先パス(「\ProgramData」からの相対パスを指定する)
        /// </summary>
        private static readonly string LOG_DIR_PATH = @"LorvolinASE231/logs";

        /// <summary>
        /// ログファイル名称(タイムスタンプ、拡張子は不要)
        /// </summary>
        private static readonly string FILE_NAME = "FaceMatchingSystem_Exception";

        /// <summary>
        /// ログファイル拡張子
        /// </summary>
        private static readonly string EXTENSION = ".log";
        #endregion
        /// <summary>
        /// 例外の後処理
        /// </summary>
        /// <param name="ex"></param>
        public static void AfterProc(Exception ex)
        {
            try
            {
                // エラーログを保存する
                WriteLog(ex);

                // The timeout check runs only after the log is written, so the exception is
                // recorded whether or not the dialog is shown.
                if (IsNoResponseException(ex) == true)
                {
                    UCDialog frmdg = new UCDialog();

                    frmdg.AddMessage(Resources.STR_01_056, false);
                    frmdg.AddMessage(Resources.STR_01_057, false);

                    frmdg.SetBtnName(Resources.STR_01_045);
                    // Shown modally, so AfterProc does not return until the user closes the
                    // dialog.
                    frmdg.ShowDialog();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="ex"></param>
        private static void WriteLog(Exception ex)
        {
            // デバッグ情報
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            // Recorded as the first line so each log can be matched to the assembly build that
            // produced it.
            string version = name.Version.ToString();

            // フォルダ作成
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LOG_DIR_PATH);
            // CreateDirectory does nothing when the folder already exists, so it is safe to call
            // on every log.
            Directory.CreateDirectory(dirPath);

            // 出力ファイル名
            string fileName = FILE_NAME + "_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmssfff") + EXTENSION;
            string outPathColt = Path.Combine(dirPath, fileName);
            // ファイル生成
            using (StreamWriter sw = new StreamWriter(outPathColt, true, Encoding.GetEncoding("UTF-8")))
            {
                // 出力内容設定
                sw.WriteLine(string.Format("Version   ：{0:S}", version));
                sw.WriteLine(string.Format("Time(UTC) ：{0:S}", DateTime.UtcNow.ToString("s")));
                sw.WriteLine(string.Format("Time(LST) ：{0:S}", DateTime.Now.ToString("s")));
                sw.WriteLine(string.Format("Source    ：{0:S}", ex.Source));
                sw.WriteLine(string.Format("Message   ：{0:S}", ex.Message));
                sw.WriteLine(string.Format("StackTrace：{0:S}", ex.StackTrace));
                // Walks the whole InnerException chain, writing each nested exception's message
                // and stack trace indented beneath the outer one.
                Exception inex = ex;
                while (inex.InnerException != null)
                {
                    inex = inex.InnerException;
                    sw.WriteLine(string.Format("            {0:S}", inex.Message));
                    sw.WriteLine(string.Format("            {0:S}", inex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 例外がタイムアウト例外かどうかのチェック
        /// </summary>
        /// <param name="ex">例外情報</param>
        /// <returns>True:タイムアウト例外 False:それ以外</returns>
        private static bool IsNoResponseException(Exception ex)
        {
            // 例外の本体がタイムアウト
            if (ex.GetType() == typeof(NoResponseException)) return true;
            //内部例外に対してタイムアウト例外のチェックを行う
            Exception inex = ex;
            // Checks every level of nesting, so a timeout wrapped in, for example, a
            // FaceMatchingException still shows the dialog.
            while (inex.InnerException != null)
            {
                inex = inex.InnerException;
                if (inex.GetType() == typeof(NoResponseException)) return true;
            }
            return false;
        }
    }
}
