/*
 * Records one operation-history entry through a static Write, since the private constructor blocks
 * instances. Write logs a debug trace, takes the logged-on user's sequence number from
 * PermissionController, and passes it to LogInfo.AddOperationLog with the caller's content,
 * equipment ID, camera ID and screen ID.
 */
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.FW.Account;
using Lorvolin.Bus.Asx.Logic.AsDB;

namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    /// <summary>
    /// 操作履歴の書き込みを行うクラス
    /// </summary>
    public sealed class OperationLogWriter
    {
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        private OperationLogWriter() {
        }

        /// <summary>
        /// 操作履歴の書き込み
        /// </summary>
        /// <param name="logContents">操作履歴コンテンツ</param>
        /// <param name="logEquipmentId">操作履歴装置ID</param>
        /// <param name="logCameraId">操作履歴カメラID</param>
        /// <param name="screenId">画面ID</param>
        public static void Write(string logContents, int logEquipmentId, int logCameraId, string screenId)
        {
            APLog.Print("TRACE", APLog.LogLevel.DEBUG, "OperationLogWriter.Write(string logContents, int logEquipmentId, int logCameraId, string screenId)");

            LogInfo logInfo = new LogInfo();
            // Stays 0 when no user is logged on, so the entry is still written with user sequence
            // 0.
            int userSeq = 0;

            if (PermissionController.Instance.LogOnUserInfo != null)
            {
                userSeq = PermissionController.Instance.LogOnUserInfo.UserSeq;

            }
            
            logInfo.AddOperationLog(logContents, logEquipmentId, logCameraId, userSeq, screenId);
            // Each call creates its own LogInfo and releases it once its single entry has been
            // added.
            logInfo.Dispose();
            logInfo = null;
        }
    }
}
