/*
 * Carries the data of a routed event raised from a timeline entry: the captured face thumbnail and
 * its URI, the registered person's thumbnail and URI, the capture time, a key, the face rectangle
 * as text and optionally an alarm record. Each constructor fills these from a different source
 * (loose values, a still-image timeline icon, a video timeline icon, an alarm record, or
 * registration values) and leaves the rest at their defaults. Any exception thrown while a
 * constructor runs is rethrown wrapped in FaceMatchingException.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.UserControls
{
    public class TimelineIconContextMenuEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// サムネイル画像
        /// </summary>
        public BitmapImage ThumbnailImg { get; private set; }

        public string ThumbnailUri { get; private set; }

        /// <summary>
        /// 登録者サムネイル画像
        /// </summary>
        public BitmapImage RegisteredThumbnailImg { get; private set; }

        /// <summary>
        /// 登録者サムネイルURI
        /// </summary>
        public string RegisteredThumbnailUri { get; private set; }

        /// <summary>
        /// 時刻
        /// </summary>
        public DateTime PlayDateTime { get; private set; }

        /// <summary>
        /// 一意キー
        /// </summary>
        public string PlayGuid { get; private set; }

        /// <summary>
        /// 顔座標(x)
        /// </summary>
        public string face_x { get; set; }
        /// <summary>
        /// 顔座標(y)
        /// </summary>
        public string face_y { get; set; }
        /// <summary>
        /// 顔幅
        /// </summary>
        public string face_w { get; set; }
        /// <summary>
        /// 顔高さ
        /// </summary>
        public string face_h { get; set; }

        /// <summary>
        /// Set only by the alarm-record and registration-value constructors, so it is null for the
        /// other sources.
        /// </summary>
        public RTAlarmDataList AlarmInfo { get; private set;  }


        /// <summary>
        /// Copies the given values as they are; when the optional arguments are omitted, the key
        /// and face rectangle stay null, and the registered thumbnail fields and AlarmInfo are
        /// always null here.
        /// </summary>
        public TimelineIconContextMenuEventArgs(RoutedEvent e, BitmapImage thumbnail, string thumbnailUri, DateTime playDateTime, string playGuid = null, string face_x = null, string face_y = null, string face_w = null, string face_h = null)
        {
            try
            {
                ThumbnailImg = thumbnail;
                ThumbnailUri = thumbnailUri;
                PlayDateTime = playDateTime;
                PlayGuid = playGuid;
                this.face_x = face_x;
                this.face_y = face_y;
                this.face_w = face_w;
                this.face_h = face_h;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        public TimelineIconContextMenuEventArgs(RoutedEvent e, UCTimeLineIcon icon) : base( e)
        {
            try
            {
                ThumbnailImg = icon.Thumbnail;
                ThumbnailUri = icon.thumbnailUri;
                RegisteredThumbnailImg = icon.DropThumbnail;
                RegisteredThumbnailUri = icon.dropUri;
                // DateTime.Parse reads the text with the current culture, and null or unreadable
                // text throws, so the catch below wraps the error.
                PlayDateTime = DateTime.Parse(icon.shotDate);
                PlayGuid = icon.guid;
                face_x = icon.face_x;
                face_y = icon.face_y;
                face_w = icon.face_w;
                face_h = icon.face_h;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }
        public TimelineIconContextMenuEventArgs(RoutedEvent e, UCVideoTimeLineIcon icon) : base(e)
        {
            try
            {
                // The cast throws when the image source is another ImageSource type, and that
                // error is also wrapped; a null source gives a null thumbnail.
                ThumbnailImg = (BitmapImage)icon.ThumbnailImage.Source;
                // This source has no URI and no registered face, so the strings are empty and the
                // face rectangle properties stay null.
                ThumbnailUri = string.Empty;
                RegisteredThumbnailImg = null;
                RegisteredThumbnailUri = "";
                PlayDateTime = DateTime.Parse(icon.shotDate);
                PlayGuid = icon.guid;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        public TimelineIconContextMenuEventArgs(RoutedEvent e, RTAlarmDataList mitem) : base(e)
        {
            try
            {
                ThumbnailImg = mitem.matchingFace;
                ThumbnailUri = mitem.matchingFaceUri;
                RegisteredThumbnailImg = mitem.registeredFace;
                RegisteredThumbnailUri = mitem.registeredFaceUri;
                PlayDateTime = mitem.timestampDatetime;
                PlayGuid = mitem.guid;
                // Stores the alarm record itself, which gives access to its fields that are not
                // copied above.
                AlarmInfo = mitem;
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }


        public TimelineIconContextMenuEventArgs(RoutedEvent e, BitmapImage thumbnail,
                                                    string user, string category ,string drpUri, string playDateTime) : base(e)
        {
            try
            {
                // The thumbnail, URI, user and category are stored only in a new alarm record,
                // whose other fields are blank or the current time; ThumbnailImg, the URI
                // properties and PlayGuid stay null.
                AlarmInfo = new RTAlarmDataList("","","",
                                                DateTime.Now,"","",
                                                drpUri,null,
                                                thumbnail, "","","","","",user,
                                                "", "", "",
                                                "", "", "", category,
                                                "", "", "",
                                                "","","");
                try
                {
                    // Null or unreadable text is ignored here, so PlayDateTime stays at
                    // DateTime.MinValue and construction still succeeds.
                    PlayDateTime = DateTime.Parse(playDateTime);
                }
                catch
                {
                    
                }
              
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

    
    }
}
