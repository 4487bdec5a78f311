using System;
using System.Windows.Forms;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCCalendorControl: the date and time of its two pickers as one value (the registration's expiry date).
    /// </summary>
    public partial class UCCalendorControl
    {
        /// <summary>
        /// The date of the date picker with the time (to the second) of the time picker.
        /// </summary>
        public DateTime GetDateTime()
        {
            DateTime date = ((DateTimePicker)SrhDate.Child).Value;
            DateTime time = ((DateTimePicker)SrhTime.Child).Value;
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
        }

        public void SetDateTime(DateTime dateTime)
        {
            ((DateTimePicker)SrhDate.Child).Value = dateTime;
            ((DateTimePicker)SrhTime.Child).Value = dateTime;
        }
    }
}
