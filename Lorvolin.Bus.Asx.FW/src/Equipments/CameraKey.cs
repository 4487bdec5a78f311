/*
 * Holds the identifying settings of one camera: its ID, channel number, direct-receive flag and
 * time zone. The constructor is the only place these values are set, and they are read back
 * through get-only properties, so an instance does not change after it is built.
 */
namespace Lorvolin.Bus.Asx.FW.Equipments
{
    using System;

    public class CameraKey
    {
        private int _cameraId;
        private short _channelNo;
        private bool _isDirectReceive;
        private int _timeZone;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cameraId">カメラID</param>
        /// <param name="channelNo">チャンネル番号</param>
        /// <param name="isDirectReceive">直接受信</param>
        /// <param name="timeZone">タイムゾーン</param>
        public CameraKey(int cameraId, short channelNo, bool isDirectReceive, int timeZone)
        {
            // No value is checked here, so any channel number or time zone is stored as given,
            // including zero or a negative value.
            _cameraId = cameraId;
            _channelNo = channelNo;
            _isDirectReceive = isDirectReceive;
            _timeZone = timeZone;
        }

        /// <summary>
        /// カメラID
        /// </summary>
        public int CameraId
        {
            get { return _cameraId; }
        }

        /// <summary>
        /// チャンネル番号
        /// </summary>
        public short ChannelNo
        {
            get { return _channelNo; }
        }

        /// <summary>
        /// 画像直接受信
        /// </summary>
        public bool IsDirectReceive
        {
            get { return _isDirectReceive; }
        }

        /// <summary>
        /// タイムゾーン
        /// </summary>
        public int TimeZone
        {
            get { return _timeZone; }
        }
    }
}
