/*
 * Lets the user pick an image file through a dialog or by dropping it on the text box, runs face
 * detection on it, and shows the whole image in a Windows Forms picture box with a white outline
 * drawn around each face. Each detected face becomes a square thumbnail in pictureList, padded
 * with empty dark slots so at least MinPictureNum are shown. Selecting a thumbnail previews it and
 * stores that face's rectangle in sel_face_* in the thumbnail's own pixel coordinates. The images,
 * borders and detectFacePoses arrays are filled together and indexed like the list items. OK hands
 * the preview to the caller through reSource and resOpe, but only after a selection has set s_flg.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using Lib_CFaceDetect;
using Brushes = System.Windows.Media.Brushes;


namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCSelectFaceImage.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSelectFaceImage : ucDateTimeContainWindow
    {

        
        #region 定数

        /// <summary>
        /// Used as the file dialog filter and also assigned to DefaultExt.
        /// </summary>
        private const string FileExt = "Images(*.jpg;*.png;*.bmp)|*.jpg;*.png;*.bmp";
        /// <summary>
        /// Minimum number of slots the thumbnail list shows; missing faces are filled with empty
        /// dark slots.
        /// </summary>
        private const int MinPictureNum = 5;
        /// <summary>
        /// Number of faces actually detected in the last loaded image, before padding; it decides
        /// whether the list's horizontal scroll bar is shown.
        /// </summary>
        int dataCnt = 0;

        #endregion 定数

        /// <summary>
        /// Set to true once a face has been chosen, either from the thumbnail list or from the
        /// other selection window. It is cleared whenever a new file is loaded, and OK publishes
        /// the preview only while it is true.
        /// </summary>
        bool s_flg = false; // プレビュー用フラグ
        /// <summary>
        /// Thumbnail image for each list slot, or null for a padding slot; indexed like
        /// pictureList.Items.
        /// </summary>
        System.Windows.Media.ImageSource[] images = null;
        /// <summary>
        /// Border shown for each list slot, kept so the selection handler can recolour every slot.
        /// </summary>
        Border[] borders = null;

        /// <summary>
        /// Capacity of the result buffer passed to the detector; the detector fills the first
        /// face_num entries of it.
        /// </summary>
        const int MCT_MAX_DETECT_NUM = 256;
        /// <summary>
        /// Side length of each thumbnail Border and Image, so every slot is square.
        /// </summary>
        const int FACE_LIST_SIZE = 88;


        /// <summary>
        /// Face rectangle for each slot, relative to the cropped and decoded thumbnail. Padding
        /// slots keep the default all-zero Rect.
        /// </summary>
        System.Windows.Rect[] detectFacePoses = null; // 領域情報を容量分確保しておき

        // 
        // プロパティ
        // 
        /// <summary>
        /// 親ウィンドウで使用する画像のパス
        /// </summary>
        public ImageSource reSource { get; set; }

        /// <summary>
        /// 親ウィンドウで呼び出されたときの動作を格納する
        /// 0:初期値
        /// 1:登録顔画像選択
        /// </summary>
        public int resOpe { get; set; }
        /// <summary>
        /// Set only by pictureList_SelectionChanged; choosing a face through faceSelButton_Click
        /// leaves these values as they were.
        /// </summary>
        public int sel_face_x { get; set; }
        public int sel_face_y { get; set; }
        public int sel_face_w { get; set; }
        public int sel_face_h { get; set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCSelectFaceImage()
        {
            try
            {
                InitializeComponent();

                resOpe = 0;

                for (int i = 0; i < MinPictureNum; i++) {
                    Border bd = new Border();
                    bd.Height = FACE_LIST_SIZE;
                    bd.Width = FACE_LIST_SIZE;
                    bd.BorderBrush = Brushes.White;
                    bd.BorderThickness = new Thickness(1);
                    bd.Padding = new Thickness(1);
                    
                    pictureList.Items.Add(bd);
                }
                
                previewImage.Stretch = System.Windows.Media.Stretch.Uniform;
                initializeWindow();

            }
            catch (Exception exp)
            {
                // Constructor errors are reported here instead of being thrown to whoever creates
                // the window.
                ExceptionAfterProc.AfterProc(exp);
            }

        }

        /// <summary>
        ///処理を開始する前にウィンドウの初期化する
        /// </summary>
        public void initializeWindow()
        {
            try
            {
                this.dialogButton.IsEnabled = true;
                this.dialogTB.AllowDrop = true;
                this.initializesStatus();


            }
            catch (Exception exp)
            {
                // Wraps any failure so the calling event handler's catch can report it.
                throw new FaceMatchingException(exp);
            }

        }

        /// <summary>
        ///
        ///参照ボタン押下時の画面遷移処理を開始する。
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler is detached while the dialog runs and the list is rebuilt, so
                // clearing and refilling the items does not run the selection logic against
                // half-built arrays.
                this.pictureList.SelectionChanged -= new SelectionChangedEventHandler(this.pictureList_SelectionChanged);
                Microsoft.Win32.OpenFileDialog oSFileDlg = new Microsoft.Win32.OpenFileDialog();
                oSFileDlg.FileName = string.Empty;
                oSFileDlg.Filter = FileExt;
                oSFileDlg.DefaultExt = FileExt;
                oSFileDlg.DefaultExt = FileExt;
                // The text box holds the last chosen path, so the dialog opens from there.
                oSFileDlg.InitialDirectory = this.dialogTB.Text;


                // ShowDialog returns a bool?; 'is true' treats both false and null as a cancel,
                // leaving the current image unchanged.
                if (oSFileDlg.ShowDialog() is true)
                {
                    this.dialogTB.Clear();
                    this.dialogTB.Text = oSFileDlg.FileName;
                    this.setRegistFaceImage(oSFileDlg.FileName);
                }
                this.pictureList.SelectionChanged += new SelectionChangedEventHandler(this.pictureList_SelectionChanged);

            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }


        }

        /// <summary>
        /// ドラッグ時、Copyのマウスカーソルに変更する
        /// </summary>
        private void textBox1_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Shows the Copy cursor only when the dragged data holds file paths; anything else
                // is refused.
                if (e.Data.GetData(DataFormats.FileDrop) != null)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
            catch (Exception exp)
            {

                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }
        }

        /// <summary>
        /// ドロップ時、上限に達してないなら、テキストボックスに値を表示する。
        /// </summary>
        private void textBox1_Drop(object sender, DragEventArgs e)
        {
            try
            {

                // Only the first dropped file is used, and only when its extension is .jpg, .png
                // or .bmp in any letter case; other drops are ignored with no message.
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null)
                {
                    //パスの拡張子を取得し、jpg,png,bmpの場合APIにかけます
                    if (Path.GetExtension(files[0]).ToLowerInvariant() == ".jpg" || Path.GetExtension(files[0]).ToLowerInvariant() == ".png" || Path.GetExtension(files[0]).ToLowerInvariant() == ".bmp")
                    {
                        //テキストボックスを初期化し値を設定します
                        this.dialogTB.Clear();
                        this.dialogTB.Text = files[0];
                        //読み込んだファイルのパスよりMCデータを取得し画面へ設定します
                        this.setRegistFaceImage(files[0]);

                    }
                }

            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }

        }


        /// <summary>
        /// okボタン押下
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // setRegistFaceImage puts a non-null placeholder in the preview but clears s_flg,
                // so both checks are needed to avoid returning the placeholder as a selection.
                if (this.s_flg == true && this.previewImage.Source != null)
                {
                    this.reSource = this.previewImage.Source;
                    this.resOpe = 1;
                }
                this.dialogTB.Clear();
                this.Close();
            }
            catch (Exception exp)
            {

                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }

        }

        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the path, the list and the picture box image before closing; reSource and
                // resOpe keep their previous values.
                this.initializesStatus();
                this.Close();
            }
            catch (Exception exp)
            {

                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }

        }


        /// <summary>
        /// Resets the window to its empty state: clears the path text and the thumbnail list,
        /// disposes the Bitmap held by the picture box, and disables OK. It is shared by
        /// initialization, the face-window path, cancel and closing.
        /// </summary>
        private void initializesStatus()
        {
            try
            {
                this.dialogTB.Clear();
                this.pictureList.Items.Clear();
                if (this.picBox.Image != null)
                {
                    // The Bitmap was created from the file in setRegistFaceImage and is owned by
                    // the picture box, so it is disposed here before being dropped.
                    this.picBox.Image.Dispose();
                }
                this.picBox.Image = null;
                this.okButton.IsEnabled = false;

            }
            catch (Exception exp)
            {
                throw new FaceMatchingException(exp);
            }

        }


        /// <summary>
        /// 登録する画像を選択すると、preFaceThumImageにその画像を表示します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                if (this.pictureList.SelectedItem != null)
                {
                    Border bd = (Border)this.pictureList.SelectedItem;
                    // Padding slots have no Child image, so selecting one does nothing; the
                    // preview and sel_face_* keep their previous values.
                    if (bd.Child == null) { return; }
                }

                int cnt = this.pictureList.Items.Count;
                int index = this.pictureList.SelectedIndex;
                // SelectedIndex is -1 when nothing is selected, for example after the list has
                // been cleared.
                if (index < 0) { return; }
                for (int i = 0; i < cnt; i++)
                {
                    // Relies on borders having as many entries as the list has items, which
                    // setRegistFaceImage ensures by filling both from the same loop.
                    Border bd = this.borders[i];
                    if (i == index)
                    {
                        bd.BorderBrush = System.Windows.Media.Brushes.Lime;
                    }
                    else
                    {
                        bd.BorderBrush = System.Windows.Media.Brushes.White;
                    }
                    // The handler is detached around each remove and insert so that these changes
                    // do not call this method again while it is running.
                    this.pictureList.SelectionChanged -= new SelectionChangedEventHandler(this.pictureList_SelectionChanged);
                    this.pictureList.Items.RemoveAt(i);
                    this.pictureList.Items.Insert(i, bd);
                    this.pictureList.SelectionChanged += new SelectionChangedEventHandler(this.pictureList_SelectionChanged);
                }
                // Shows the cropped face thumbnail for the chosen slot, taken from the images
                // array rather than from the list item.
                this.previewImage.Source = this.images[index];
                this.previewBorder.BorderBrush = System.Windows.Media.Brushes.Lime;
                this.previewBorder.BorderThickness = new Thickness(2);    
                this.okButton.IsEnabled = true;

                // データ格納
                this.sel_face_x = (int)this.detectFacePoses[index].X;
                // These coordinates come from detectFacePoses, so they are relative to the cropped
                // thumbnail and scaled by its decode rate, not taken from the original image.
                this.sel_face_y = (int)this.detectFacePoses[index].Y;
                this.sel_face_w = (int)this.detectFacePoses[index].Width;
                this.sel_face_h = (int)this.detectFacePoses[index].Height;
                this.s_flg = true;
            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }

        }

        /// <summary>
        /// 登録顔画像の情報をセットする処理
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>API実行結果</returns>
        private bool setRegistFaceImage(string fileName)
        {
            try
            {
                // 表示初期値設定
                this.previewImage.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png", UriKind.Relative));
                this.previewBorder.BorderBrush = null;
                // The preview is reset and OK disabled before detection, so a failed or empty load
                // cannot leave an earlier selection active.
                this.s_flg = false;
                this.okButton.IsEnabled = false;

                // Every slot is preallocated because the detector writes its results into this
                // array rather than returning a new one.
                DetectResult_ex[] detectResult = new DetectResult_ex[MCT_MAX_DETECT_NUM];
                for (int i = 0; i < MCT_MAX_DETECT_NUM; i++)
                    detectResult[i] = new DetectResult_ex();



                // 顔検出API呼び出し
                int face_num = 0;
                CFaceDetect csFaceDetect = new CFaceDetect();
                // The configured FaceDetectMaxSize value is used for both dimensions when
                // initializing the detector.
                int size = CommonUtil.GetAsInt("FaceDetectMaxSize");
                csFaceDetect.init(size, size);
                csFaceDetect.ExecDetect(fileName, ref face_num, detectResult,

                                    1, 640);

                // The detector is released as soon as detection finishes; only detectResult and
                // face_num are used after this.
                csFaceDetect.Dispose();


                // 顔情報を昇順（左→右）にソートするため、FaceDataListクラスにデータを格納
                FaceDataList faceDataList = new FaceDataList(detectResult, face_num);
                int len = faceDataList.Count;
                int dectCnt = faceDataList.Count;
                // dataCnt keeps the real detection count, while len is padded below.
                dataCnt = len;


                // MCトラックで検出した情報からピクチャボックスに顔検出領域を表示
                Bitmap _bmp = new Bitmap(fileName);
                this.picBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                // The picture box takes ownership of this Bitmap; initializesStatus disposes it.
                this.picBox.Image = (System.Drawing.Image)_bmp;

                // Pads the slot count, so three detections give five slots: three faces and two
                // empty dark ones.
                if(len < MinPictureNum)
                {
                    len = MinPictureNum;
                }

                // 画像を取得して配列へ格納
                BitmapFrame tmpFrame = BitmapFrame.Create(new Uri(fileName, UriKind.RelativeOrAbsolute));
                // All three arrays are sized to the padded count so they line up one-to-one with
                // the list items added in the loop.
                this.images = new ImageSource[len];
                this.borders = new Border[len];
                
                detectFacePoses = new Rect[len];
                Graphics g = picBox.CreateGraphics();
                // Drawing through Graphics.FromImage writes the outlines into the Bitmap itself,
                // so they appear when the picture box is refreshed after the loop.
                g = Graphics.FromImage(_bmp);
                System.Drawing.Point[] p = new System.Drawing.Point[4];

                pictureList.Items.Clear();
                
                for (int i = 0; i < len; i++)

                {
                    // 
                    // マルチトラック検出結果描画部
                    // 

                    // 表示用のBorderを生成
                    Border bd = new Border();
                    bd.Height = FACE_LIST_SIZE;
                    bd.Width = FACE_LIST_SIZE;
                    bd.BorderBrush = Brushes.White;
                    bd.BorderThickness = new Thickness(1);
                    bd.Padding = new Thickness(1);

                    //  画像を表示するようの場所を確保
                    System.Windows.Controls.Image selectImage = new System.Windows.Controls.Image();
                    selectImage.Height = FACE_LIST_SIZE;
                    selectImage.Width = FACE_LIST_SIZE;
                    selectImage.Stretch = System.Windows.Media.Stretch.Uniform;
                    // Padding slots are only the indexes at or beyond the detection count, and
                    // only when fewer than MinPictureNum faces were found.
                    if((dectCnt < MinPictureNum) && !(i < dectCnt))
                    {
                        bd.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)(255), (byte)70, (byte)70, (byte)70));
                        selectImage.Source = null;
                    }
                    else
                    {
                        // 取得した検出情報を使用して、boxに描画
                        CroppedBitmap cb = new CroppedBitmap();
                        cb.BeginInit();
                        cb.Source = tmpFrame;

                        // 過不足領域設定の取得
                        string strExcessRegion = ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_EXTRACT_IMAGE, ParameterInfo.KEY2_EXCESS_REGION);
                        int excessRegion = 0;
                        // An empty parameter means no margin. A value that is not a number makes
                        // int.Parse throw, which comes back as FaceMatchingException.
                        if (String.IsNullOrEmpty(strExcessRegion) == false)
                        {
                            excessRegion = int.Parse(strExcessRegion);
                        }

                        // The parameter is a percentage of the face size added on each side. For
                        // example, 20 with a 100×120 face at (50,30) gives margins of 20 and 24,
                        // and a crop of (30,6) sized 140×168.
                        double tmp = excessRegion / 100.0;

                        double w = Math.Ceiling(tmp * faceDataList[i].W);
                        double h = Math.Ceiling(tmp * faceDataList[i].H);

                        int x = faceDataList[i].X - (int)w;
                        int y = faceDataList[i].Y - (int)h;
                        int width = faceDataList[i].W + (int)w * 2;
                        int height = faceDataList[i].H + (int)h * 2;

                        if (x < 0)
                        {
                            // Only the origin is clamped to the image; the width worked out before
                            // clamping is kept, and the checks below trim it at the far edge.
                            x = 0;
                        }

                        if (y < 0)
                        {
                            y = 0;
                        }

                        // 画像からはみ出る場合
                        if (tmpFrame.PixelWidth < (width + x))
                        {
                            // Trims the crop so that it ends at the image's right edge.
                            width = tmpFrame.PixelWidth - x;
                        }

                        // 画像からはみ出る場合
                        if (tmpFrame.PixelHeight < (height + y))
                        {
                            height = tmpFrame.PixelHeight - y;
                        }

                        //  切り出される画像を正方形とする
                        width = Math.Min(width, height);
                        // Both sides become the smaller side, so the crop is square: 140×168
                        // becomes 140×140. The crop keeps its top-left corner and is cut back on
                        // the right or bottom.
                        height = Math.Min(width, height);

                        cb.SourceRect = new Int32Rect(x, y, width, height);
                        cb.EndInit();

                        // ビットマップ画像をByte配列に変換
                        MemoryStream stream = new MemoryStream();
                        // Re-encodes the crop as PNG so it can be decoded again with a chosen
                        // decode size.
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(cb));
                        encoder.Save(stream);
                        byte[] buffer = stream.ToArray();

                        BitmapImage bi = new BitmapImage();
                        bi.BeginInit();

                        double decodeWRate = 1;
                        double decodeHRate = 1;
                        if (width > 480 || height > 480)
                        {
                            // Crops larger than 480 on either side are decoded at 480×480. A
                            // 600×600 crop therefore gives a rate of 0.8 on each axis.
                            bi.DecodePixelWidth = 480;
                            bi.DecodePixelHeight = 480;
                            decodeWRate = (double)bi.DecodePixelWidth / (double)width;
                            decodeHRate = (double)bi.DecodePixelHeight / (double)height;
                        }
                        else
                        {
                            bi.DecodePixelWidth = width;
                            bi.DecodePixelHeight = height;
                        }

                        width = bi.DecodePixelWidth;
                        height = bi.DecodePixelHeight;

                        // Rounds each decoded side down to a multiple of 4 and recomputes the rate
                        // against the size before rounding. For example, 142 becomes 140, giving a
                        // rate of 140/142 ≈ 0.986.
                        if (width % 4 != 0)
                        {
                            bi.DecodePixelWidth = width - (width % 4);
                            decodeWRate = (double)bi.DecodePixelWidth / (double)width;
                        }

                        if (height % 4 != 0)
                        {
                            bi.DecodePixelHeight = height - (height % 4);
                            decodeHRate = (double)bi.DecodePixelHeight / (double)height;
                        }

                        // Byte配列からビットマップ画像に変換
                        bi.StreamSource = new MemoryStream(Convert.FromBase64String(Convert.ToBase64String(buffer)));
                        // Decoding happens here, at the DecodePixelWidth and DecodePixelHeight set
                        // above.
                        bi.EndInit();

                        //読み込みを完了したら閉じます
                        if (bi.CanFreeze)
                        {
                            // Freezing makes the decoded image read-only, and it can then be
                            // shared across threads.
                            bi.Freeze();
                        }
                        

                        // canvasに描画

                        selectImage.Source = bi;
                        // Only real face slots get a Child image; pictureList_SelectionChanged
                        // uses a missing Child to ignore padding slots.
                        bd.Child = selectImage;


                        // PictureBoxに座標描画
                        p[0] = new System.Drawing.Point(faceDataList[i].X, faceDataList[i].Y);
                        // The outline uses the detected face rectangle in original image pixels,
                        // without the margin added for the thumbnail.
                        p[1] = new System.Drawing.Point(faceDataList[i].X + faceDataList[i].W, faceDataList[i].Y);
                        p[2] = new System.Drawing.Point(faceDataList[i].X + faceDataList[i].W, faceDataList[i].Y + faceDataList[i].H);
                        p[3] = new System.Drawing.Point(faceDataList[i].X, faceDataList[i].Y + faceDataList[i].H);
                        System.Drawing.Pen p2 = new System.Drawing.Pen(System.Drawing.Brushes.White, 1);
                        g.DrawPolygon(p2, p);

                        // ドラッグ時に使用するため、描画位置情報を保持しておく
                        detectFacePoses[i].X = (faceDataList[i].X - x) * decodeWRate;
                        // Moves the face from image coordinates into thumbnail coordinates: the
                        // offset from the crop origin is scaled by the decode rate. With the
                        // example above, (50−30)×1 = 20 and (30−6)×1 = 24.
                        detectFacePoses[i].Y = (faceDataList[i].Y - y) * decodeHRate;
                        detectFacePoses[i].Width = faceDataList[i].W * decodeWRate;
                        detectFacePoses[i].Height = faceDataList[i].H * decodeHRate;
                    }
                    
                    pictureList.Items.Add(bd);
                    // Padding slots store a null image, matching their empty Border.
                    images[i] = selectImage.Source;
                    borders[i] = bd;
                }
                picBox.Refresh();

                //横スクロールバーを表示/非表示の差異を吸収する為
                if(dataCnt <= MinPictureNum)
                {
                    // With five or fewer faces, every slot fits in the list, so the scroll bar is
                    // hidden to keep the layout the same as with more faces.
                    ScrollViewer.SetHorizontalScrollBarVisibility(pictureList, System.Windows.Controls.ScrollBarVisibility.Hidden);
                }
                else
                {
                    ScrollViewer.SetHorizontalScrollBarVisibility(pictureList, System.Windows.Controls.ScrollBarVisibility.Visible);
                }
                



                // Clears any cursor override so the normal cursor comes back after loading.
                System.Windows.Input.Mouse.OverrideCursor = null;

                if (len <= 0)
                {
                    return false;
                }
                return true;


            }
            catch (Exception exp)
            {

                throw new FaceMatchingException(exp);
            }
        }
        /// <summary>
        /// Takes a face image chosen in UCRegisterFaceSelectWindow instead of detecting one here.
        /// It then resets the list to MinPictureNum empty slots. sel_face_* are not updated on this
        /// path.
        /// </summary>
        private void faceSelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UCRegisterFaceSelectWindow wnd = new UCRegisterFaceSelectWindow();
                wnd.ShowDialog();

                // DialogResult is a bool?; only an explicit true takes the image from the other
                // window.
                if (wnd.DialogResult is true) 
                {
                    this.previewImage.Source = wnd.selectImage.Source;
                    this.previewBorder.BorderBrush = System.Windows.Media.Brushes.Lime;
                    this.previewBorder.BorderThickness = new Thickness(2);
                    this.s_flg = true;

                    // initializesStatus disables OK, which is why OK is enabled again right after
                    // it.
                    initializesStatus();
                    this.okButton.IsEnabled = true;
                    for (int i = 0; i < MinPictureNum; i++)
                    {
                        Border bd = new Border();
                        bd.Height = FACE_LIST_SIZE;
                        bd.Width = FACE_LIST_SIZE;
                        bd.BorderBrush = Brushes.White;
                        bd.BorderThickness = new Thickness(1);
                        bd.Padding = new Thickness(1);
                        pictureList.Items.Add(bd);
                    }

                    ScrollViewer.SetHorizontalScrollBarVisibility(pictureList, System.Windows.Controls.ScrollBarVisibility.Hidden);
                }

            }
            catch (Exception exp)
            {
                ExceptionAfterProc.AfterProc(exp);
                e.Handled = true;
            }

        }


        /// <summary>
        /// ウィンドウクローズ時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ucDateTimeContainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Releases the loaded Bitmap before the host is detached and disposed, so the picture
            // box does not keep it alive after the window closes.
            this.initializesStatus();
            // ピクチャボックスの親であるWindowsFormsHostの親子関係を切る
            this.imageWindowsFormsHost.Child = null;

            // ウィジェットを解放
            this.imageWindowsFormsHost.Dispose();
        }

    }
}
