// Stand-in for the video ActiveX event library (ASM970.Lib.EvApi), which cannot be had: the event-argument
// types that IVideoActiveX's events carry. No member of them is read.
using System;

namespace ASM970.Lib.EvApi
{
    public class ErrorArgs : EventArgs
    {
    }

    public class PlayStatusArgs : EventArgs
    {
    }

    public class RecordStatus : EventArgs
    {
    }

    public class DownloadStatus : EventArgs
    {
    }

    public class AlarmType : EventArgs
    {
    }

    public class SearchStatus : EventArgs
    {
    }
}
