using System;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Describes a camera video request: play from a time, or go live.
    /// </summary>
    public class clsVideoControlEventArgs
    {
        #region "定数"

        /// <summary>
        /// Play is 0. Live follows as 1.
        /// </summary>
        public enum ControlTypes
        {
            /// <summary>
            /// 再生
            /// </summary>
            Play = 0,

            /// <summary>
            /// ライブ
            /// </summary>
            Live,
        }

        #endregion "定数"

        #region "公開プロパティ"

        /// <summary>
        /// カメラID
        /// </summary>
        /// <returns></returns>
        public string CamId { get { return m_strCamId; } }

        /// <summary>
        /// 再生時刻。ライブの場合は未設定
        /// </summary>
        public DateTime? PlayTime { get { return m_dtPlayTime; } }

        /// <summary>
        /// 操作タイプ
        /// </summary>
        /// <returns></returns>
        public ControlTypes ControlType
        { get { return m_intControlType; } }

        #endregion "公開プロパティ"

        #region "非公開メンバ"

        /// <summary>
        /// カメラID
        /// </summary>
        private string m_strCamId = string.Empty;

        /// <summary>
        /// 再生時刻
        /// </summary>
        private DateTime? m_dtPlayTime = null;

        /// <summary>
        /// 操作タイプ
        /// </summary>
        private ControlTypes m_intControlType;

        /// <summary>
        /// 設備ID
        /// </summary>
        public int m_equipmentId = 0;

        /// <summary>
        /// guid
        /// </summary>
        public string m_guId = "";

        #endregion "非公開メンバ"

        #region "メソッド"

        /// <summary>
        /// 指定された値からクラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="camId">カメラID</param>
        /// <param name="playTime">再生時刻</param>
        /// <param name="cType">操作タイプ</param>
        /// <param name="equipmentId">設備ID</param>
        /// <param name="guId">guId</param>
        public clsVideoControlEventArgs(string camId, DateTime? playTime, ControlTypes cType, int equipmentId, string guId)
        {
            // No check is done here: null camId or guId values are stored as given.
            m_strCamId = camId;
            // Null for Live, per the property comment.
            m_dtPlayTime = playTime;
            m_intControlType = cType;
            m_equipmentId = equipmentId;
            m_guId = guId;
        }

        #endregion "メソッド"
    }
}
