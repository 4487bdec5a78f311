/*
 * Holds one person-search result for WPF binding. The dynamic-item constructor copies and
 * normalizes the item's fields (number, similarity, names, ID, group, gender, face coordinates)
 * and builds a thumbnail URL from the item's host and port. It then starts an asynchronous
 * 120-pixel thumbnail download whose completion handler decodes the bytes into FaceThumb on
 * UIDispatcher. A failed download re-runs the same request from an 80 ms timer, up to three times.
 * Callers can cancel the pending download, or fetch or save the image with width 0 synchronously
 * through a fresh JsonUtil.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Threading;
using System.IO;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    public class KnowWhoData : NotifyPropertyChangedBasePlusDependencyObject
    {
        /// <summary>
        /// FaceThumb is a dependency property, so bindings see new images without
        /// RaisePropertyChanged; as on any DependencyObject, SetValue must run on the object's
        /// owning thread, which is why the completion handler marshals through UIDispatcher. The
        /// empty metadata leaves the default value null until a download succeeds.
        /// </summary>
        private static readonly DependencyProperty FaceThumbProperty =
            DependencyProperty.Register(
            "FaceThumb",
            typeof(BitmapImage),
            typeof(KnowWhoData),
            new PropertyMetadata()
            {
            }
        );

        /// <summary>
        /// The JsonUtil of the download in flight; set when a request starts, cleared by the
        /// completion handler and by CancelGetImage, and replaced on each retry.
        /// </summary>
        Utilitys.JsonUtil _objJu;
        string _strFaceFilePath;
        /// <summary>
        /// Holds the thumbnail interface URL built from ip_address, not a local path; setting it
        /// neither raises a change nor starts a download.
        /// </summary>
        public string FaceThumbPath
        {
            get { return _strFaceFilePath; }
            set
            {
                _strFaceFilePath = value;
            }
        }
        public BitmapImage FaceThumb
        {
            get { return (BitmapImage)GetValue(FaceThumbProperty); }
            set
            {
                SetValue(FaceThumbProperty, value);
            }
        }

        string _strNo;
        public string No
        {
            get { return _strNo; }
            set { _strNo = value; }
        }

        string _strSimilarity;
        double _dblSimilarity;
        /// <summary>
        /// Display text for similarity, "-" when the value parsed as zero or failed to parse;
        /// setting it does not change SimilarityTypeDouble.
        /// </summary>
        public string Similarity
        {
            get { return _strSimilarity; }
            set
            {
                _strSimilarity = value;
                RaisePropertyChanged("Similarity");
            }
        }
        /// <summary>
        /// Numeric similarity parsed in the constructor; 0 when the item had no usable value.
        /// </summary>
        public double SimilarityTypeDouble
        {
            get { return _dblSimilarity; }
        }

        string _strName1;
        public string Name1
        {
            get { return _strName1; }
            set
            {
                _strName1 = value;
                RaisePropertyChanged("Name1");
            }
        }

        string _strName2;
        public string Name2
        {
            get { return _strName2; }
            set
            {
                _strName2 = value;
                RaisePropertyChanged("Name2");
            }
        }

        string _strName3;
        public string Name3
        {
            get { return _strName3; }
            set
            {
                _strName3 = value;
                RaisePropertyChanged("Name3");
            }
        }

        string _strGroup;
        public string Group
        {
            get { return _strGroup; }
            set
            {
                _strGroup = value;
                RaisePropertyChanged("Group");
            }
        }

        string _strId;
        public string ID
        {
            get { return _strId; }
            set
            {
                _strId = value;
                RaisePropertyChanged("ID");
            }
        }

        string _strGender;
        public string Gender
        {
            get { return _strGender; }
            set
            {
                _strGender = value;
                RaisePropertyChanged("Gender");
            }
        }
        
        string _strSrhInfoId;
        /// <summary>
        /// Passed with ID to every thumbnail request, so both must be set before a download starts.
        /// </summary>
        public string SearchInfoId
        {
            get { return _strSrhInfoId; }
        }

        /// <summary>
        /// The eye, lip and face-box values are kept as the raw strings from the item, unparsed,
        /// and stay null when a key is absent.
        /// </summary>
        public string right_eye_x_position
        {
            get;
            private set;
        }
        public string right_eye_y_position
        {
            get;
            private set;
        }
        public string left_eye_x_position
        {
            get;
            private set;
        }
        public string left_eye_y_position
        {
            get;
            private set;
        }

        public string center_upper_lip_x_position
        {
            get;
            private set;
        }
        public string center_upper_lip_y_position
        {
            get;
            private set;
        }
        
        public string face_x
        {
            get;
            private set;
        }

        public string face_y
        {
            get;
            private set;
        }

        public string face_w
        {
            get;
            private set;
        }

        public string face_h
        {
            get;
            private set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KnowWhoData(dynamic item, string srhInfoId, Dispatcher ui)
        {
            // Assigned before the try block so the completion handler can still marshal to the UI
            // even if field parsing throws below.
            UIDispatcher = ui;

            // Any exception here is swallowed, leaving every field after the failing step null and
            // possibly skipping the download start.
            try
            {
                _strSrhInfoId = srhInfoId;

                // Integer text is normalized, e.g. "007" becomes "7"; text that is not an integer
                // is kept as given.
                if (item.IsDefined("data_no"))
                {
                    int buf = 0;
                    if (Int32.TryParse(item.data_no.ToString(), out buf))
                    {
                        _strNo = buf.ToString();
                    }
                    else
                    {
                        _strNo = item.data_no.ToString();
                    }
                }

                if (item.IsDefined("ip_address"))
                {
                    // A value such as "srv:8080" gives host "srv" and port "8080"; without a colon
                    // the port defaults to "80".
                    string[] buf = ((string)item.ip_address).Split(':');
                    string host = (buf[0]);
                    string port = (buf.Length > 1) ? buf[1] : "80";

                    string uri = Utilitys.CommonUtil.GetInterfaceUrl(
                        Utilitys.ParameterInfo.KEY2_GET_THUMBNAIL_PERSON_SEARCH, host, port);

                    _strFaceFilePath = uri;
                }

                if (item.IsDefined("similarity"))
                {
                    // The raw text is rewritten to use "." and parsed as en-US, so in a culture
                    // whose separator is "," the text "0,85" becomes "0.85" and parses to 0.85
                    // whatever the current culture.
                    string strSimilarityNumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    double dblNumber = 0;
                    string strSimilarity = item.similarity.ToString();

                    if (strSimilarityNumberDecimalSeparator != ".")
                    {
                        if (strSimilarity.Contains(strSimilarityNumberDecimalSeparator))
                        {
                            strSimilarity = strSimilarity.Replace(strSimilarityNumberDecimalSeparator, ".");
                        }
                    }

                    if (double.TryParse(strSimilarity, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out dblNumber))
                    {
                        _dblSimilarity = dblNumber;
                        // The display string is built by GetSimilarityString from the original raw
                        // text, not the rewritten one; a parsed value of exactly 0 shows "-".
                        _strSimilarity = (dblNumber != 0) ? Utilitys.CommonUtil.GetSimilarityString(item.similarity.ToString()) : "-";
                    }
                    else
                    {
                        _dblSimilarity = 0;
                        _strSimilarity = "-";
                    }
                }

                if (item.IsDefined("id_no"))
                {
                    // ID and the three names pass through StringRestriction with 20, while group
                    // and gender are assigned from the item unchanged.
                    _strId = StringRestriction((string)item.id_no, 20);
                }

                if (item.IsDefined("name1"))
                {
                    _strName1 = StringRestriction((string)item.name1, 20);
                }

                if (item.IsDefined("name2"))
                {
                    _strName2 = StringRestriction((string)item.name2, 20);
                }

                if (item.IsDefined("name3"))
                {
                    _strName3 = StringRestriction((string)item.name3, 20);
                }

                if (item.IsDefined("group"))
                {
                    _strGroup = item.group;
                }

                if (item.IsDefined("gender"))
                {
                    _strGender = item.gender;
                }

                // Runs only when ip_address produced a URL, and after ID was read, because the
                // request sends ID; the face coordinates below are read after the request has
                // started. The width 120 matches DecodePixelWidth in the completion handler.
                if (!String.IsNullOrEmpty(_strFaceFilePath))
                {
                    _intFaceRetryCount = 0;
                    _objJu = new Utilitys.JsonUtil();
                    _objJu.CompGetImage += ju_CompGetImage;
                    _objJu.GetThumbnailPersonSearchAsync(_strFaceFilePath, _strSrhInfoId, _strId, 120);
                }


                if (item.IsDefined("right_eye_x_position"))
                {
                    right_eye_x_position = (string)item.right_eye_x_position;
                }
                if (item.IsDefined("right_eye_y_position"))
                {
                    right_eye_y_position = (string)item.right_eye_y_position;
                }
                if (item.IsDefined("left_eye_x_position"))
                {
                    left_eye_x_position = (string)item.left_eye_x_position;
                }
                if (item.IsDefined("left_eye_y_position"))
                {
                    left_eye_y_position = (string)item.left_eye_y_position;
                }
                if (item.IsDefined("center_upper_lip_x_position"))
                {
                    center_upper_lip_x_position = (string)item.center_upper_lip_x_position;
                }
                if (item.IsDefined("center_upper_lip_y_position"))
                {
                    center_upper_lip_y_position = (string)item.center_upper_lip_y_position;
                }
                if (item.IsDefined("face_x"))
                {
                    face_x = (string)item.face_x;
                }
                if (item.IsDefined("face_y"))
                {
                    face_y = (string)item.face_y;
                }
                if (item.IsDefined("face_w"))
                {
                    face_w = (string)item.face_w;
                }
                if (item.IsDefined("face_h"))
                {
                    face_h = (string)item.face_h;
                }
            }
            catch { }
        }
        /// <summary>
        /// Builds an entry holding only the face box; no dispatcher is set and no download is
        /// started, so all other members stay null.
        /// </summary>
        public KnowWhoData(string face_x, string face_y, string face_w, string face_h)
        {
            this.face_x = face_x;
            this.face_y = face_y;
            this.face_w = face_w;
            this.face_h = face_h;
        }
        /// <summary>
        /// Expects e.Result to be an object array of the image bytes and an ErrResult. If the
        /// worker reports cancellation or an error, reading e.Result throws and the outer catch
        /// only traces it. Missing bytes or a non-null error go to the retry path instead of
        /// decoding.
        /// </summary>
        private void ju_CompGetImage(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Cleared first so CancelGetImage no longer acts on a worker that has already
                // finished.
                _objJu = null;

                object[] ret = (object[])e.Result;
                byte[] res = (byte[])ret[0];
                Utilitys.ErrResult err = (Utilitys.ErrResult)ret[1];

                if (res == null || err != null)
                {
                    //画像読み込みに失敗
                    JsonUtil_ImageLoadError(null, null);
                    return;
                }

                // OnLoad caching makes EndInit read the whole stream, which lets the MemoryStream
                // be disposed right after; Freeze makes the bitmap immutable and usable from any
                // thread.
                Action act = delegate ()
                {
                    try
                    {
                        BitmapImage image = new BitmapImage();
                        using (MemoryStream ms = new MemoryStream(res))
                        {
                            ms.Seek(0, SeekOrigin.Begin);

                            image.BeginInit();
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.DecodePixelWidth = 120;
                            image.StreamSource = ms;
                            image.EndInit();
                            image.Freeze();

                            ms.Close();
                        }
                        FaceThumb = image;
                        image = null;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Exception :KnowWhoData GetThumbnailPersonSearchAsyncAction " + ex.ToString());
                    }
                };
                // Invoke is synchronous, so the thread raising the completion waits until the UI
                // thread has run the decode at Loaded priority.
                UIDispatcher.Invoke(DispatcherPriority.Loaded, act);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception :KnowWhoData GetThumbnailPersonSearchAsync " + ex.ToString());
            }
        }

        /// <summary>
        /// Cancels and disposes the worker of the current request and drops both references;
        /// exceptions go to AfterProc.
        /// </summary>
        public void CancelGetImage()
        {
            try
            {
                if (_objJu != null)
                {
                    if (_objJu.GetImageBGWorker != null)
                    {
                        _objJu.GetImageBGWorker.CancelAsync();
                        _objJu.GetImageBGWorker.Dispose();
                        _objJu.GetImageBGWorker = null;
                    }
                    _objJu = null;
                }
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// Fetches synchronously on the calling thread, passing 0 where the thumbnail requests pass
        /// 120. If an exception is caught, image stays null and err keeps the value it held at that
        /// point.
        /// </summary>
        public void GetOriginalSizeImage(out BitmapImage image, out Utilitys.ErrResult err)
        {
            err = null;
            image = null;

            try
            {
                Utilitys.JsonUtil ju = new Utilitys.JsonUtil();
                image = ju.GetThumbnailPersonSearch(_strFaceFilePath, _strSrhInfoId, _strId, out err, (int)0);
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// Asks JsonUtil to write the width-0 image to savePath and returns its ErrResult; on a
        /// caught exception it returns the err value held at that point.
        /// </summary>
        public Utilitys.ErrResult SaveOriginalSizeImage(string savePath)
        {
            Utilitys.ErrResult err = null;
            try
            {
                Utilitys.JsonUtil ju = new Utilitys.JsonUtil();
                err = ju.SaveThumbnailPersonSearch(_strFaceFilePath, _strSrhInfoId, _strId, savePath, (int)0);
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
            }
            return err;
        }

        /// <summary>
        /// Created lazily on the first failure and dropped on each tick; DispatcherTimer ticks on
        /// the dispatcher of the thread that creates it.
        /// </summary>
        private DispatcherTimer _tmrFaceRetry = null;
        /// <summary>
        /// Reset only in the dynamic-item constructor, so the retry limit covers the object's whole
        /// life.
        /// </summary>
        private int _intFaceRetryCount = 0;
        /// <summary>
        /// A failure while a timer is already waiting restarts that same timer rather than creating
        /// a second one.
        /// </summary>
        private void JsonUtil_ImageLoadError(object sender, EventArgs e)
        {
            if (_tmrFaceRetry == null)
            {
                TimeSpan span = new TimeSpan(0, 0, 0, 0, 80);
                _tmrFaceRetry = new DispatcherTimer();
                _tmrFaceRetry.Interval = span;
                _tmrFaceRetry.Tick += new EventHandler(m_tmrMatchingFace_Tick);
            }
            _tmrFaceRetry.Start();
        }

        /// <summary>
        /// The count is incremented before the check: failures one to three start retries with
        /// counts 1 to 3, and the fourth failure makes the count 4, exceeding 3, so at most four
        /// attempts are made in all.
        /// </summary>
        private void m_tmrMatchingFace_Tick(object sender, EventArgs e)
        {
            // Stopping and dropping the timer makes each retry a single shot and lets the next
            // failure create a new timer.
            _tmrFaceRetry.Stop();
            _tmrFaceRetry = null;

            if (++_intFaceRetryCount > 3)
            {
                Trace.WriteLine("##### KnowWhoData: Retry out." + _strFaceFilePath);
                return;
            }
            else
            {
                Trace.WriteLine("##### KnowWhoData: Retry to face image. " + _strFaceFilePath);
                _objJu = new Utilitys.JsonUtil();
                _objJu.CompGetImage += ju_CompGetImage;
                _objJu.GetThumbnailPersonSearchAsync(_strFaceFilePath, _strSrhInfoId, _strId, 120);
            }
        }
    }
}
