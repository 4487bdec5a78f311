// Stand-in for the error event data of the camera viewer (Lib_ipropsapi), which cannot be had.
using System;

namespace Lib_ipropsapi
{
    /// <summary>
    /// The error of UserPsapi.OnError: a negative code (class in the first two characters of its text,
    /// detail in characters 6 to 8) and its description.
    /// </summary>
    public class OnErrorArgs : EventArgs
    {
        public int errorCode { get; set; }
        public string description { get; set; }
    }
}
