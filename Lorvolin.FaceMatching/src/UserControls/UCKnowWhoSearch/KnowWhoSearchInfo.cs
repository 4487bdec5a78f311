/*
 * Holds the criteria for one face search: two optional face images with their URIs, three name
 * fields, an ID, a selected gender, the checked groups, and face coordinates kept as strings.
 * Face1 and Face2 are for display and fall back to a placeholder image. SendFace1 and SendFace2
 * return the stored image as it is, null when none is set, for the difference data sent when a
 * search starts. Only the image, name and ID setters raise PropertyChanged. The URIs, gender,
 * groups, coordinates and flags change without any notification.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    public class KnowWhoSearchInfo : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Names and ID start as empty strings and the images and gender as null. The two URI
        /// fields are not set here, so they start as null.
        /// </summary>
        public KnowWhoSearchInfo()
        {
            try
            {
                _objFace1 = null;
                _objFace2 = null;
                _strName1 = "";
                _strName2 = "";
                _strName3 = "";
                _strID = "";
                _objSelectedGender = null;
            }
            catch { }
        }

        #region Private変数

        private BitmapImage _objFace1;
        private string _strFace1Uri;
        private BitmapImage _objFace2;
        private string _strFace2Uri;
        private string _strName1;
        private string _strName2;
        private string _strName3;
        private string _strID;
        private KnowWhoDispValue _objSelectedGender;

        #endregion

        #region 追加Private変数

        private List<string> _lstCheckedGroup = new List<string>();

        #endregion

        #region プロパティ

        /// <summary>
        /// When no image is set, each read builds a new BitmapImage from the packaged placeholder
        /// resource, so two reads never return the same instance. Checking Face1 for null can never
        /// tell whether an image was chosen; SendFace1 can.
        /// </summary>
        public BitmapImage Face1
        {
            get
            {
                // 未設定の場合、仮のデフォルト画像を再設定
                if (this._objFace1 == null)
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png".ToString(), UriKind.Relative));
                }
                else
                {
                    return _objFace1;
                }
            }
            set
            {
                // Both names are raised because one field backs both properties. A binding to
                // SendFace1 would otherwise keep a stale value.
                _objFace1 = value;
                RaisePropertyChanged("Face1");
                RaisePropertyChanged("SendFace1");  //検索開始時差分情報用に用意
            }
        }

        /// <summary>
        /// Works like Face1 on its own field, with the same placeholder when no image is set.
        /// </summary>
        public BitmapImage Face2
        {
            get
            {
                // 未設定の場合、仮のデフォルト画像を再設定
                if (this._objFace2 == null)
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png".ToString(), UriKind.Relative));
                }
                else
                {
                    return _objFace2;
                }
            }
            set
            {
                _objFace2 = value;
                RaisePropertyChanged("Face2");
                RaisePropertyChanged("SendFace2");  //検索開始時差分情報用に用意
            }
        }

        /// <summary>
        /// Returns null until an image is assigned, unlike Face1.
        /// </summary>
        public BitmapImage SendFace1    //検索開始時差分情報用に用意
        {
            get
            {
                return _objFace1;
            }
        }

        public BitmapImage SendFace2    //検索開始時差分情報用に用意
        {
            get
            {
                return _objFace2;
            }
        }

        /// <summary>
        /// Stored separately from Face1, and setting either one leaves the other unchanged.
        /// </summary>
        public string Face1Uri
        {
            get
            {
                return _strFace1Uri;
            }
            set
            {
                _strFace1Uri = value;
            }
        }

        public string Face2Uri
        {
            get
            {
                return _strFace2Uri;
            }
            set
            {
                _strFace2Uri = value;
            }
        }

        public string Name1
        {
            get
            {
                return _strName1;
            }
            set
            {
                _strName1 = value;
                RaisePropertyChanged("Name1");
            }
        }

        public string Name2
        {
            get
            {
                return _strName2;
            }
            set
            {
                _strName2 = value;
                RaisePropertyChanged("Name2");
            }
        }

        public string Name3
        {
            get
            {
                return _strName3;
            }
            set
            {
                _strName3 = value;
                RaisePropertyChanged("Name3");
            }
        }

        public string ID
        {
            get
            {
                return _strID;
            }
            set
            {
                _strID = value;
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// The setter raises no notification, so a view bound to SelectedGender is not told when it
        /// changes in code.
        /// </summary>
        public KnowWhoDispValue SelectedGender
        {
            get
            {
                return _objSelectedGender;
            }
            set
            {
                _objSelectedGender = value;               
            }
        }

        /// <summary>
        /// The getter hands out the list itself, so callers that add or remove entries change this
        /// object's state directly. The setter also accepts null.
        /// </summary>
        public List<string> CheckedGroup
        {
            get
            {
                return _lstCheckedGroup;
            }
            set
            {
                _lstCheckedGroup = value;
            }
        }

        /// <summary>
        /// Kept apart from CheckedGroup, and nothing here keeps the two in agreement.
        /// </summary>
        public bool IsGroupAllChecked { get; set; }

        /// <summary>
        /// All eight coordinates are plain strings with no notification. Per their comments, the w
        /// and h values hold right and bottom edges rather than sizes. For example, x 10 with width
        /// 50 gives w 60.
        /// </summary>
        public string face1_x { get; set; } // F1Face.x を変換
        public string face1_y { get; set; } // F1Face.y を変換
        public string face1_w { get; set; } // F1Face.x+F1Face.width を変換
        public string face1_h { get; set; } // F1Face.y+F1Face.height を変換
        public string face2_x { get; set; } // F2Face.x を変換
        public string face2_y { get; set; } // F2Face.y を変換
        public string face2_w { get; set; } // F2Face.x+F2Face.width を変換
        public string face2_h { get; set; } // F2Face.y+F2Face.height を変換

        /// <summary>
        /// KnowWhoServer接続設定 enableが記述されていないい場合or2つ目(以降)のIPが記述された場合に、false
        /// </summary>
        public bool IsKnowWhoServerEnabled { get; set; }

        #endregion
    }
}
