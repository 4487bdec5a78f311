using System;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Resources;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// Regist Eye Class
    /// </summary>
    public class RegEye
    {
        /// <summary>
        /// eye registration flag
        /// </summary>
        public bool bEyeRegist { get; set; }

        /// <summary>
        /// True only when DynamicToPosion found all four coordinates non-empty.
        /// </summary>
        public bool bRegistered { get; set; }

        /// <summary>
        /// right x
        /// </summary>
        public int rightX { get; set; }

        /// <summary>
        /// right y
        /// </summary>
        public int rightY { get; set; }

        /// <summary>
        /// left x
        /// </summary>
        public int leftX { get; set; }

        /// <summary>
        /// left y
        /// </summary>
        public int leftY { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegEye()
        {
            // Coordinates keep the int default of 0 until they are set.
            bEyeRegist = false;
            bRegistered = false;
        }

        /// <summary>
        /// All the attribute clear
        /// </summary>
        public void Clear()
        {
            bEyeRegist = false;
            bRegistered = false;
            rightX = 0;
            rightY = 0;
            leftX = 0;
            leftY = 0;
        }

        /// <summary>
        /// Data Copy
        /// </summary>
        /// <param name="src"></param>
        public void Copy(RegEye src)
        {
            // All members are value types, so the copy shares nothing with src. A null src throws.
            bEyeRegist = src.bEyeRegist;
            bRegistered = src.bRegistered;
            rightX = src.rightX;
            rightY = src.rightY;
            leftX = src.leftX;
            leftY = src.leftY;
        }

        /// <summary>
        /// convert dynamic to RegEye
        /// </summary>
        /// <param name="dy"></param>
        public void DynamicToPosion(dynamic dy)
        {
            // Starts true, and each missing coordinate below clears it, so one gap is enough to
            // mark the eye unregistered.
            bRegistered = true;
            // A missing or empty field is treated as absent and stored as 0 rather than parsed.
            String rx = dy.right_x;
            if (String.IsNullOrEmpty(rx))
            {
                rightX = 0;
                bRegistered = false;
            }
            else
            {
                // Int32.Parse throws on non-integer text such as "12.5" or on values outside the
                // int range, and fields assigned before the throw stay changed.
                rightX = Int32.Parse(rx);
            }

            rx = dy.right_y;
            if (String.IsNullOrEmpty(rx))
            {
                rightY = 0;
                bRegistered = false;
            }
            else
            {
                rightY = Int32.Parse(rx);
            }

            rx = dy.left_x;
            if (String.IsNullOrEmpty(rx))
            {
                leftX = 0;
                bRegistered = false;
            }
            else
            {
                leftX = Int32.Parse(rx);
            }

            rx = dy.left_y;
            if (String.IsNullOrEmpty(rx))
            {
                leftY = 0;
                bRegistered = false;
            }
            else
            {
                leftY = Int32.Parse(rx);
            }

            // Both flags end up equal. For example, right_x "120", right_y "80", left_x "" and
            // left_y "82" give leftX 0, parse the other three, and set both flags false.
            this.bEyeRegist = this.bRegistered;
        }
    }

    /// <summary>
    /// RegFaces
    /// </summary>
    public class RegFaces
    {
        /// <summary>
        /// Non-null after construction, since the constructor creates it, but it can still be
        /// reassigned because it is a public field.
        /// </summary>
        public RegEye eye;
        /// <summary>
        /// Constructor
        /// </summary>
        public RegFaces()
        {
            // Each instance gets its own RegEye, so changes to one face's eye positions do not
            // affect another's.
            eye = new RegEye();
        }
        /// <summary>
        /// alarm matchingInfoId
        /// </summary>
        public string rtAlarmMatchingInfoId { get; set; }

        /// <summary>
        /// image id
        /// </summary>
        public string imgId { get; set; }

        /// <summary>
        /// image binary
        /// </summary>
        public BitmapImage imgBinary { get; set; }
    }

    /// <summary>
    /// inquiry conditional
    /// </summary>
    public class RegImageCond
    {
        /// <summary>
        /// alarm matching information ID
        /// </summary>
        public string rtAlearmMatchingInfoId { get; set; }

        /// <summary>
        /// registered list name
        /// </summary>
        public string lastName { get; set; }

        /// <summary>
        /// registered list name
        /// </summary>
        public string firstName { get; set; }

        /// <summary>
        /// age
        /// </summary>
        public string age { get; set; }

        /// <summary>
        /// gender
        /// </summary>
        public string sex { get; set; }

        /// <summary>
        /// remarks
        /// </summary>
        public string remarks { get; set; }

        /// <summary>
        /// category
        /// </summary>
        public string category { get; set; }

        /// <summary>
        /// matching list id
        /// </summary>
        public string matching_list_id { get; set; }

        /// <summary>
        /// display status
        /// </summary>
        public string display_status { get; set; }

        /// <summary>
        /// registera status
        /// </summary>
        public string registrationStatus { get; set; }

        /// <summary>
        /// matching status
        /// </summary>
        public string matchingStatus { get; set; }

        /// <summary>
        /// registered image binary
        /// </summary>
        public BitmapImage registeredImgBinary { get; set; }

        /// <summary>
        /// registered faces
        /// </summary>
        public ArrayList faces { get; set; }

        /// <summary>
        /// sensitivity
        /// </summary>
        public String sensitivity { get; set; }

        /// <summary>
        /// expired date
        /// </summary>
        public String expire_date { get; set; }
        /// <summary>
        /// delete_type_flg
        /// </summary>
        public String delete_type_flg { get; set; }
        /// <summary>
        /// area_group (エリアID)
        /// </summary>
        public System.Collections.Generic.List<int> areagroup { get; set; }
        /// <summary>
        /// misinfo_flg
        /// </summary>
        public string misinfo_flg { get; set; }
    }

}
