// Stand-in for the camera viewer control of the native library Lib_ipropsapi, which cannot be had (a
// network camera's live stream): a plain WinForms control without video. It keeps the connection
// settings, opens only with a camera address set, follows the play state (live, paused, stopped),
// saves what it shows (a blank picture of its size) as JPEG. Only the members the project calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Lib_ipropsapi
{
    /// <summary>
    /// Camera viewer. Methods answer 0 on success and a negative number on failure.
    /// </summary>
    public class UserPsapi : Control
    {
        private bool opened;
        // the intelligent-view (frame) settings by kind: 1 on, 0 off
        private readonly int[] intelligentView = new int[8];

        /// <summary>Raised on an error while OnErrorEnable is 1.</summary>
        public event EventHandler<OnErrorArgs> OnError;

        public int OnErrorEnable { get; set; }
        public int DeviceType { get; set; }
        public string IPAddr { get; set; }
        public int HttpPort { get; set; }
        public int HttpTimeout { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int StreamFormat { get; set; }
        public int JPEGResolution { get; set; }
        public int MPEG4Resolution { get; set; }
        public int H264Resolution { get; set; }
        public int PictureFitMode { get; set; }
        public int SecureCommunicationMode { get; set; }

        /// <summary>-1 stopped, 0 paused, 1 playing.</summary>
        public int GetPlayStatus { get; private set; } = -1;

        public int Open()
        {
            if (string.IsNullOrEmpty(IPAddr))
            {
                return Fail(-2000000001, "no camera address");
            }
            opened = true;
            return 0;
        }

        public int PlayLive(int channel, int stream)
        {
            if (!opened || channel < 1)
            {
                return Fail(-2000000002, "not open");
            }
            GetPlayStatus = 1;
            return 0;
        }

        /// <summary>command 1: play, 0: stop (the other arguments are the speed and the direction).</summary>
        public void PlayControl(int command, int speed, int direction)
        {
            GetPlayStatus = command == 1 ? 1 : -1;
        }

        public int SetIntelligentView(int kind, int value)
        {
            if (kind < 0 || kind >= intelligentView.Length)
            {
                return Fail(-2000000003, "unknown view");
            }
            intelligentView[kind] = value;
            return 0;
        }

        public void ClearImage()
        {
            Invalidate();
        }

        public void Close()
        {
            opened = false;
            GetPlayStatus = -1;
        }

        public int SaveJpegImage(string fileName)
        {
            if (GetPlayStatus < 0)
            {
                return Fail(-2000000004, "not playing");
            }
            using (var bitmap = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
            {
                DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                bitmap.Save(fileName, ImageFormat.Jpeg);
            }
            return 0;
        }

        private int Fail(int code, string description)
        {
            if (OnErrorEnable == 1)
            {
                OnError?.Invoke(this, new OnErrorArgs { errorCode = code, description = description });
            }
            return code;
        }
    }
}
