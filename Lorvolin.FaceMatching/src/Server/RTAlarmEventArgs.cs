/*
 * Carries a real-time alarm to handlers either as a camera ID with a message or as an alarm list;
 * each constructor leaves the other form's properties null.
 */
using System;
using System.Collections;

namespace Lorvolin.FaceMatching.Server
{
    public class RTAlarmEventArgs : EventArgs
    {
        public string CameraId { get; set; }
        public string Message { get; set; }

        public RTAlarmEventArgs(string camid, string msg)
        {
            CameraId = camid;
            Message = msg;
        }

        public ArrayList AlarmList { get; set; }
        public RTAlarmEventArgs(ArrayList list)
        {
            AlarmList = list;
        }
    }
}
