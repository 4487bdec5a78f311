// Stand-in for the host SDK's media assembly (Genetec.Sdk.Media), which cannot be had: the video
// player control the views place in XAML. There is no video here: the player keeps its
// position, speed and view size, reports each new position through FrameRendered and each change of
// state through PlayerStateChanged, and a snapshot is a blank picture of the view size.
using System;
using System.Drawing;
using System.Windows;
using Genetec.Sdk;

namespace Genetec.Sdk.Media
{
    /// <summary>
    /// Plays a camera's live or recorded video.
    /// </summary>
    public class MediaPlayer : FrameworkElement
    {
        /// <summary>
        /// Time from one frame to the next.
        /// </summary>
        private static readonly TimeSpan FrameInterval = TimeSpan.FromMilliseconds(100);

        public event EventHandler<FrameRenderedEventArgs> FrameRendered;

        public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged;

        public PlaySpeed PlaySpeed { get; set; }

        public System.Windows.Size ViewSize { get; set; }

        /// <summary>
        /// Time (UTC) of the frame shown last.
        /// </summary>
        public DateTime LastRenderedFrameTime { get; private set; }

        /// <summary>
        /// Prepares the player; the stand-in needs nothing from the engine.
        /// </summary>
        public void PreInitialize(IEngine sdk)
        {
        }

        public void Initialize(IEngine sdk, Guid camera)
        {
            OnStateChanged();
        }

        public void PlayLive()
        {
            PlaySpeed = PlaySpeed.Normal;
            Render(DateTime.UtcNow);
            OnStateChanged();
        }

        public void PlayArchive(DateTime time)
        {
            PlaySpeed = PlaySpeed.Normal;
            Render(time);
            OnStateChanged();
        }

        public void Pause()
        {
            OnStateChanged();
        }

        public void ResumePlaying()
        {
            OnStateChanged();
        }

        public void Rewind()
        {
            OnStateChanged();
        }

        public void Seek(DateTime time)
        {
            Render(time);
        }

        public void PlayNextFrame()
        {
            Render(LastRenderedFrameTime + FrameInterval);
        }

        public void PlayPreviousFrame()
        {
            Render(LastRenderedFrameTime - FrameInterval);
        }

        /// <summary>
        /// Takes a picture of the frame shown: blank, of the view size.
        /// </summary>
        public Bitmap SnapShot(bool withOverlay, bool fullSize, string fileName)
        {
            return new Bitmap(Math.Max(1, (int)ViewSize.Width), Math.Max(1, (int)ViewSize.Height));
        }

        private void Render(DateTime time)
        {
            LastRenderedFrameTime = time;
            FrameRendered?.Invoke(this, new FrameRenderedEventArgs(time));
        }

        private void OnStateChanged()
        {
            PlayerStateChanged?.Invoke(this, new PlayerStateChangedEventArgs());
        }
    }

    public enum PlaySpeed
    {
        Normal,
        DoubleSpeed,
        FourTimesFastSpeed,
        SixTimesFastSpeed,
        EightTimesFastSpeed,
        TenTimesFastSpeed,
        TwentyTimesFastSpeed,
        FortyTimesFastSpeed,
        FastSpeed100,
        HalfSlowSpeed,
        ThirdSlowSpeed,
        QuarterSlowSpeed,
        EighthSlowSpeed,
        // older names of the same speeds, which UCVideoPanel still uses
        Play = Normal,
        HalfSpeedFf = HalfSlowSpeed,
        FastForward2 = DoubleSpeed,
        FastForward3 = FourTimesFastSpeed,
        FastForward4 = EightTimesFastSpeed,
        FastBackward,
    }

    public class FrameRenderedEventArgs : EventArgs
    {
        public FrameRenderedEventArgs(DateTime frameTime)
        {
            FrameTime = frameTime;
        }

        /// <summary>
        /// Time (UTC) of the frame.
        /// </summary>
        public DateTime FrameTime { get; private set; }
    }

    public class PlayerStateChangedEventArgs : EventArgs
    {
    }
}
