/*
 * Runs face detection on an image file, or on the current image source written to a temporary
 * bitmap, then shows the picture with a rectangle drawn around each face and fills a horizontal
 * list with at least five 88-pixel thumbnails of the cropped faces. Choosing a thumbnail and
 * pressing the add button copies it into slot registFaces of the registered-face list.
 * Context-menu handlers on that list set the main face, delete a face and shift the rest down,
 * edit eye positions, or save a face as JPEG. The handlers share several arrays indexed alike:
 * images, borders and detectFacePoses follow pictureList, while registListImages,
 * registListBorders, rtAlarmMatchingInfoId and eye follow registList. The file also filters the
 * age text box and checks each configured server against the registration and display limits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Lib_CFaceDetect;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;
using Point = System.Drawing.Point;
using ParameterInfo = Lorvolin.FaceMatching.Utilitys.ParameterInfo;

namespace PersonRegist {
    /// <summary>
    /// UCRegistFaceImage.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow {
        #region イベント処理
        /// <summary>
        /// 検出顔画像,Listの選択チェンジイベント
        /// <param name="sender">イベント発生</param>
        /// <param name="e">イベント情報</param>
        /// </summary>
        private void pictureList_SelectionChanged(Object sender, SelectionChangedEventArgs e) {
            try {
                // Grey padding slots have no Child, so selecting one returns here and leaves
                // pictureListIndex and the highlighting as they were; a null selection (for
                // example after the list is cleared) continues with index -1, so every border
                // turns white.
                if (pictureList.SelectedItem != null && ((Border)pictureList.SelectedItem).Child == null) {
                    return;
                }
                int itemCount = pictureList.Items.Count;
                int selectIndex = pictureList.SelectedIndex;
                //追加顔画像index
                pictureListIndex = selectIndex;
                // The loop reads borders[i] for every list item, which works because
                // setRegistFaceImage fills borders with exactly as many entries as it adds to
                // pictureList.
                for (int i = 0; i < itemCount; i++) {
                    Border border = borders[i];
                    if (i == selectIndex) {
                        border.BorderBrush = Brushes.Lime;
                    } else {
                        border.BorderBrush = Brushes.White;
                    }
                    //抑制
                    pictureList.SelectionChanged -= new SelectionChangedEventHandler(pictureList_SelectionChanged);
                    // Removing and reinserting an item changes the list's selection, so the
                    // handler is detached around these two calls to keep it from re-entering
                    // itself.
                    pictureList.Items.RemoveAt(i);
                    pictureList.Items.Insert(i, border);
                    //抑制解除
                    pictureList.SelectionChanged += new SelectionChangedEventHandler(pictureList_SelectionChanged);
                }
                // This can also run with a cleared selection; faceAddButton_Click then returns
                // early because pictureListIndex is negative.
                faceAddButton.IsEnabled = true;
            } catch (Exception exception) {
                ExceptionAfterProc.AfterProc(exception);
                //If exsit exception,it will be processd when the application pops up a dialog to notify user of exception.
                e.Handled = true;
            }
        }
        /// <summary>
        /// 表示用顔検出画像ファイル意作成して顔検出処理を実行、検出結果を表示
        /// <returns>true:検出成功,false:検出失敗</returns>
        /// </summary>
        private bool setRegistFaceImage() {
            // Encodes imgSrc as BMP in memory and saves it through System.Drawing to one fixed
            // name in the temp folder, so each call overwrites the previous file before detection
            // reads it.
            MemoryStream stream = new MemoryStream();
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(imgSrc as BitmapSource));
            encoder.Save(stream);
            String strTempPath = Path.GetTempPath() + "tmp.bmp";
            Bitmap tempBitmap = (Bitmap)System.Drawing.Image.FromStream(stream);
            tempBitmap.Save(strTempPath, System.Drawing.Imaging.ImageFormat.Bmp);
            tempBitmap.Dispose();
            return setRegistFaceImage(strTempPath);
        }
        /// <summary>
        /// 指定したファイル情報で顔検出処理を実行、検出結果を表示
        /// <param name="fileName"></param>
        /// <returns>true:検出成功,false:検出失敗</returns>
        /// </summary>
        private bool setRegistFaceImage(String fileName) {
            // The wait cursor is cleared on both the normal path and the exception path below.
            try {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                okButton.IsEnabled = false;
                isDetectFace1stTime = true;
                // The result buffer is filled with MCT_MAX_DETECT_NUM empty entries before
                // ExecDetect writes the detected faces into it and sets nCount.
                DetectResult_ex[] ptFace = new DetectResult_ex[MCT_MAX_DETECT_NUM];
                for (int i = 0; i < MCT_MAX_DETECT_NUM; i++) {
                    ptFace[i] = new DetectResult_ex();
                }
                int nCount = 0;
                //顔検出オブジェクト
                CFaceDetect cDet = new CFaceDetect();
                //顔検出パラメータ(XMLファイル既定値取得)
                int nMaxsize = CommonUtil.GetAsInt("FaceDetectMaxSize");
                cDet.init(nMaxsize, nMaxsize);
                cDet.ExecDetect(fileName, ref nCount, ptFace, 1, 640);
                // Each detection creates, initialises and disposes its own detector object.
                cDet.Dispose();
                FaceDataList faceList = new FaceDataList(ptFace, nCount);
                
                //最大検出数 (最小取得数5)
                int detectMaxSize = faceList.Count;
                //検出顔数
                int face_cnt = faceList.Count;
                // dataCnt keeps the real number of detected faces, before detectMaxSize is padded
                // up to five.
                dataCnt = detectMaxSize;

                //検出した画像から顔を切り出してimagesに保存する
                Bitmap tmpBitmap;
                // Copying into a separate Bitmap lets the file-backed one be disposed when the
                // using block ends, while picBox keeps the copy and the rectangles are drawn onto
                // it.
                using (Bitmap fileBitmap = new Bitmap(fileName)) {
                    tmpBitmap = new Bitmap(fileBitmap);
                }
                picBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                // The previous picture is disposed only after picBox has been given the new one.
                System.Drawing.Image oldImage = picBox.Image;
                picBox.Image = tmpBitmap;
                if (oldImage != null)
                    oldImage.Dispose();

                // Pads the thumbnail list to at least five slots; with 2 faces there are 5 slots,
                // 3 of them grey and empty.
                if (detectMaxSize < 5)
                    detectMaxSize = 5;

                // IgnoreImageCache together with OnLoad reads the pixels immediately instead of
                // reusing a cached decode of the same path, which matters because the temp file
                // name never changes.
                BitmapFrame tmpFrame = BitmapFrame.Create(new Uri(Path.GetFullPath(fileName), UriKind.Absolute), BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
                // These three arrays are indexed in step with pictureList and rebuilt on every
                // detection.
                images = new ImageSource[detectMaxSize];
                borders = new Border[detectMaxSize];
                detectFacePoses = new System.Windows.Rect[detectMaxSize];
                //ピクセル単位の矩形描画サイズ
                Graphics g = picBox.CreateGraphics();
                // From here on g draws onto tmpBitmap, the picture shown in picBox.
                g = Graphics.FromImage(tmpBitmap);
                if (face_cnt != 0)
                    g = Graphics.FromImage(tmpBitmap);
                //WPFToビットマップを考慮して倍率をかけない。
                double xRatio = g.VisibleClipBounds.Size.Width / imageCanvas.Width;
                double yRatio = g.VisibleClipBounds.Size.Height / imageCanvas.Height;
                double ratio = 0;
                if (xRatio > yRatio)
                    ratio = yRatio;
                else
                    ratio = xRatio;
                // ピクセルサイズは整数値
                int penWidth = (int)ratio;
                // Images smaller than the canvas would give a ratio below 1, so the pen is kept at
                // least 1 pixel wide.
                if (penWidth < 1)
                    penWidth = 1;
                Point[] points = new Point[4];
                //追加顔画像のリストを初期化する
                pictureList.Items.Clear();
                // The list is cleared, so no thumbnail is selected until the user chooses one.
                pictureListIndex = -1;
                for (int i = 0; i < detectMaxSize; i++) {
                    // 顔検出エリアの外枠部分
                    Border imageBorder = new Border();
                    // Every slot, real or padding, gets the same 88x88 frame with a 1-pixel white
                    // border and padding.
                    imageBorder.Height = 88;
                    imageBorder.Width = 88;
                    imageBorder.BorderBrush = Brushes.White;
                    imageBorder.BorderThickness = new Thickness(1);
                    imageBorder.Padding = new Thickness(1);

                    Image resizeImage = new Image();
                    resizeImage.Height = 88;
                    resizeImage.Width = 88;
                    resizeImage.Stretch = System.Windows.Media.Stretch.Uniform;
                    // A slot stays grey with no image when it is padding or when the face has a
                    // negative X or Y; the first test short-circuits, so faceList is never indexed
                    // past face_cnt.
                    if ((face_cnt < 5 && i >= face_cnt) || faceList[i].X < 0 || faceList[i].Y < 0) {
                        imageBorder.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 70, 70, 70));
                        resizeImage.Source = null;
                    } else {
                        #region 切り出し

                        // FaceExcessRegion is a percentage of the face size added as a margin on
                        // every side of the crop.
                        int FACE_EXCESSREGION_PER = CommonUtil.GetAsInt("FaceExcessRegion");
                        CroppedBitmap cb = new CroppedBitmap();
                        cb.BeginInit();
                        cb.Source = tmpFrame;
                        // 切り出し余白計算
                        double per = FACE_EXCESSREGION_PER / 100.0;
                        // For a 20% margin and a face at (100,80) sized 50x60, the margins are 10
                        // and 12, so the crop starts at (90,68) and is 70x84 before clipping.
                        double dblWidthMargin = Math.Ceiling(per * faceList[i].W);
                        double dblHeightMargin = Math.Ceiling(per * faceList[i].H);
                        int formX = faceList[i].X - (int)dblWidthMargin;
                        int formY = faceList[i].Y - (int)dblHeightMargin;
                        int width = faceList[i].W + (int)(dblWidthMargin * 2);
                        int height = faceList[i].H + (int)(dblHeightMargin * 2);
                        // 切り出し開始位置がイメージ外を指していた場合は0を設定
                        if (formX < 0) formX = 0;
                        if (formY < 0) formY = 0;
                        // The crop is cut back where it would run past the right or bottom edge of
                        // the frame.
                        if (tmpFrame.PixelWidth < width + formX) width = tmpFrame.PixelWidth - formX;
                        if (tmpFrame.PixelHeight < height + formY) height = tmpFrame.PixelHeight - formY;
                        // Both sides become the smaller one, because the second line uses the
                        // updated width; 70x84 becomes 70x70.
                        width = Math.Min(width, height);
                        height = Math.Min(width, height);
                        cb.SourceRect = new Int32Rect(formX, formY, width, height);
                        cb.EndInit();
                        if (cb.CanFreeze) {
                            cb.Freeze();
                        }

                        // 表示用画像
                        MemoryStream stream2 = new MemoryStream();
                        var mBitMapEncoder = new PngBitmapEncoder();
                        mBitMapEncoder.Frames.Add(BitmapFrame.Create(cb));
                        mBitMapEncoder.Save(stream2);

                        BitmapImage image = new BitmapImage();

                        image.BeginInit();
                        // 描画用画像高さ
                        double pxResizeRatioWidth = 1.0;
                        double pxResizeRatioHeight = 1.0;
                        // 枠サイズを480以下になるように調整する。
                        // 切り出しサイズの変更だと登録検索時に再度切り直しが発生する為、
                        //   WPF.Imageの機能で調整する。
                        // ※MCTが扱うフォーマット(JPEG)では4の倍数に合わせないとエラーになる為。
                        if (width > 480 || height > 480) {
                            // Crops larger than 480 decode at 480x480, and the ratios map crop
                            // pixels to decoded pixels; a 600-pixel crop gives 0.8.
                            image.DecodePixelWidth = 480;
                            image.DecodePixelHeight = 480;
                            pxResizeRatioWidth = image.DecodePixelWidth / (double)width;
                            pxResizeRatioHeight = image.DecodePixelHeight / (double)height;
                        } else {
                            image.DecodePixelWidth = width;
                            image.DecodePixelHeight = height;
                        }

                        // DecodeSize取得
                        width = image.DecodePixelWidth;
                        height = image.DecodePixelHeight;
                        // サイズ調整
                        // 4で割り切れていなかった場合
                        if (width % 4 != 0) {
                            // 再度サイズ調整
                            image.DecodePixelWidth = width - (width % 4);
                            pxResizeRatioWidth = image.DecodePixelWidth / (double)width;
                        }
                        // 4で割り切れていなかった場合
                        if (height % 4 != 0) {
                            // 再度サイズ調整
                            image.DecodePixelHeight = height - (height % 4);
                            pxResizeRatioHeight = image.DecodePixelHeight / (double)height;
                        }
                        stream2.Flush();
                        image.StreamSource = stream2;
                        image.EndInit();
                        if (image.CanFreeze) {
                            image.Freeze();
                        }

                        // Only real faces get a Child, which is how pictureList_SelectionChanged
                        // tells them from padding.
                        resizeImage.Source = image;
                        imageBorder.Child = resizeImage;

                        // The rectangle uses the detected face box in full-image pixels, without
                        // the crop margin.
                        points[0] = new System.Drawing.Point(faceList[i].X, faceList[i].Y);
                        points[1] = new System.Drawing.Point(faceList[i].X + faceList[i].W, faceList[i].Y);
                        points[2] = new System.Drawing.Point(faceList[i].X + faceList[i].W, faceList[i].Y + faceList[i].H);
                        points[3] = new System.Drawing.Point(faceList[i].X, faceList[i].Y + faceList[i].H);

                        // 四角形(多角形)描画

                        System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Brushes.White, penWidth);
                        g.DrawPolygon(p, points);
                        #endregion
                        // Wpf.Rect
                        //   img to bitmap コンバート時の仮想画面生成を考慮した顔検出領域(w/h)
                        //   境界部分丸めを減らす為一旦X,Yに代入しド丸めする
                        detectFacePoses[i].X = (faceList[i].X - formX) * pxResizeRatioWidth;
                        detectFacePoses[i].Y = (faceList[i].Y - formY) * pxResizeRatioHeight;
                        detectFacePoses[i].Width = faceList[i].W * pxResizeRatioWidth;
                        detectFacePoses[i].Height = faceList[i].H * pxResizeRatioHeight;
                    }
                    // images[i] is null for padding slots, and faceAddButton_Click uses that to
                    // choose the registration status.
                    pictureList.Items.Add(imageBorder);
                    images[i] = resizeImage.Source;
                    borders[i] = imageBorder;
                }

                // The refresh shows the rectangles just drawn into tmpBitmap.
                picBox.Refresh();
                // The horizontal scroll bar appears only when there are more than five slots.
                if (detectMaxSize <= 5) {
                    ScrollViewer.SetHorizontalScrollBarVisibility(pictureList, ScrollBarVisibility.Hidden);
                } else {
                    ScrollViewer.SetHorizontalScrollBarVisibility(pictureList, ScrollBarVisibility.Visible);
                }

                System.Windows.Input.Mouse.OverrideCursor = null;
                if (detectMaxSize <= 0)
                    return false;
            } catch (Exception exception) {
                System.Windows.Input.Mouse.OverrideCursor = null;
                // Any failure during detection or building the thumbnails is rethrown wrapped in
                // FaceMatchingException after the cursor is reset.
                throw new FaceMatchingException(exception);
            }
            return true;
        }
       
        /// <summary>
        /// 年齢テキストボックスの変更イベント
        /// <param name="sender">イベント発生</param>
        /// <param name="e">イベント情報</param>
        /// </summary>
        private void ageTB_TextChanged(object sender, TextChangedEventArgs e) {
          try {
            // The text is filtered by ageCheck and the caret is put back, moved left once for each
            // character dropped; any exception is ignored.
            TextBox tbox = sender as TextBox;
            int txtIndex = tbox.CaretIndex;
            if (!string.IsNullOrEmpty(tbox.Text)) {
              tbox.Text = ageCheck(tbox.Text, ref txtIndex);
            }
            tbox.CaretIndex = txtIndex;
          } catch (Exception) { }
        }
        #region Private 関数

        /// <summary>
        /// テキストのチェック
        /// <param name="input">年齢の値</param>
        /// <param name="Caret">カーソルの位置</param>
        /// <returns>変換後の年齢値</returns>
        /// </summary>
        private string ageCheck(string input, ref int Caret) {
          // Accepts digits one at a time while the value stays at most 150 with at most three
          // digits; "1a5" becomes "15" with the caret moved back one place.
          Regex r = new Regex(@"^[0-9]+$");
          List<char> charList = new List<char>();
          charList.AddRange(input.ToCharArray());
          string sRet = string.Empty;

          foreach (char c in charList) {
            if (r.IsMatch(c.ToString())) {
              if (int.Parse(sRet + c.ToString()) <= 150 && int.Parse(sRet + c.ToString()) >= 0 && (sRet.Length < 3)) {
                sRet += c.ToString();
              } else {
                // An out-of-range digit rejects the whole edit: "151" or "200" returns the text
                // saved by ageTB_KeyDown before the key was pressed.
                Caret = Caret - 1;
                return _ageTextBoxText;
              }
              // "00" is rejected the same way, although a single leading zero such as "05" passes.
              if (sRet == "00") {
                Caret = Caret - 1;
                return _ageTextBoxText;
              }
            } else {
              Caret = Caret - 1;
            }
          }
          r = null;
          // Input with no digits at all leaves the box empty.
          if (string.IsNullOrEmpty(sRet)) return string.Empty;
          else return sRet;
        }

        private void ageTB_KeyDown(object sender, KeyEventArgs e) {
          if (e.Key != Key.Return) {
            // Keeps the text as it was before each key other than Return, so ageCheck can go back
            // to it.
            _ageTextBoxText = ageTB.Text;
          }
        }
        /// <summary>
        /// MACｱﾄﾞﾚｽ取得(物理ｱﾄﾞﾚｽ)
        /// <returns>MACｱﾄﾞﾚｽ</returns>
        /// </summary>
        private String GetMacAddress() {
            // Returns the address of the first interface in enumeration order that is neither
            // loopback nor tunnel, formatted by PhysicalAddress.ToString; the twelve zeros are
            // returned only when no interface qualifies.
            String rtn = "000000000000";
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;
                rtn = ni.GetPhysicalAddress().ToString();
                break;
            }
            return rtn;
        }

        /// <summary>
        /// フォーム追加,接続過多をチェックして必要ならエラーダイアログ表示。
        /// 同Serverが複数指定された場合など正確でない場合がある。
        /// <param name="header">インタフェースヘッダー</param>
        /// <returns>サーバーステータス</returns>
        /// </summary>
        private SERVER_STATUS CheckConnectionServer(InterfaceHeader header) {
            JsonUtil json = new JsonUtil();
            // FMUnitVersion is set to each server's version while that server is checked, so
            // version tests such as IsOverFMVer5_00 use that server; the saved value is put back
            // at the end, also after a break.
            int buffVer = CommonUtil.SettingNotifyItem.FMUnitVersion;
            SERVER_STATUS status = SERVER_STATUS.SERVER_OK;
            foreach (var server in XmlConfig.GetAllServer()) {
                CommonUtil.SettingNotifyItem.FMUnitVersion = CommonUtil.GetServerVersion(server.IpAddr, server.Port);
                String url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2, server.IpAddr, server.Port);
                // The area type sent is "2", or "4" or "1" depending on the server version when
                // chk_Disp is checked.
                string select_area_type = "2";
                if (chk_Disp.IsChecked == true) {
                    if (CommonUtil.IsOverFMVer5_00()){
                        select_area_type = "4";
                    } else {
                        select_area_type = "1";
                    }
                }

                //空の顔データでサーバーと通信し、状態を確認する
                String param = json.CreateJsonForRegistFaceList(select_area_type, 0);//0件を取得

                String strJson = json.PostJson(url, param, header);
                // Counts the faces this window will hold: registFaces, plus one when an added face
                // sits in slot registFaces.
                int addAvailableNum = registFaces;
                //追加顔エリアに追加している場合はカウントに加算する
                if (isNewFaceAdd)
                    addAvailableNum += 1;
                dynamic body = json.JsonToDynamicData(strJson);
                //HTTPステータスが200以外の場合はDISCONNECTとして速やかに終了する。
                if (FaceMatchingConst.RES_OK != header.XStatus[0]) {
                    status = SERVER_STATUS.DISCONNECT;
                    break;
                }
                int count = int.Parse((string)body.data_count);
                // The server's count replaces this person's original faces with the current ones;
                // 100 on the server, orgRegistFaces 3 and 4 local faces give 101, which exceeds a
                // limit of 100 and gives REGIST_MAX.
                totalFaces = count - orgRegistFaces + addAvailableNum;
                int maxRegist = int.Parse(CommonUtil.MaxRegist());
                if (totalFaces > maxRegist) {
                    status = SERVER_STATUS.REGIST_MAX;
                    break;
                }
                if (chk_Disp.IsChecked == true) {
                    //表示フラグ確認
                    int displayCount = 0;
                    // Counts the returned entries whose display_status is "0" and compares that
                    // count with DisplayFaceMaxNum; the first server over a limit sets the
                    // returned status.
                    foreach (var result in body.sect_result) {
                        if (result.display_status == "0") {
                            displayCount++;
                        }
                    }
                    if (_defaultDispFlg) displayCount--;//初期表示の場合、元データ1件確保している
                    if (displayCount >= CommonUtil.GetAsInt("DisplayFaceMaxNum")) {
                        status = SERVER_STATUS.DISPLAY_MAX;
                        break;
                    }
                }
            }
            CommonUtil.SettingNotifyItem.FMUnitVersion = buffVer;
            return status;

        }

        /// <summary>
        /// 顔追加ボタンのクリックイベント
        /// <param name="sender">イベント発生</param>
        /// <param name="e">イベント情報</param>
        /// </summary>
        private void faceAddButton_Click(object sender, RoutedEventArgs e) {
            int addIndex = pictureListIndex;
            // Nothing happens until a real thumbnail has been selected.
            if (addIndex < 0) {
                return;
            }
            // When the list is already full, a dialog is shown and nothing is added.
            if (registFaces >= MAX_FACE_REGIST) {
                UCDialog dialog = new UCDialog();
                dialog.AddMessage(PersonRegist.Properties.Resources.STR_03_035, false);
                dialog.AddMessage(PersonRegist.Properties.Resources.STR_03_036, false);
                dialog.SetBtnName(PersonRegist.Properties.Resources.STR_03_037);
                dialog.Owner = this;
                dialog.ShowDialog();
                return;
            }

            isDetectFace1stTime = false;
            // The registration status depends on whether the selected slot holds an image.
            if (images[addIndex] == null) {
                //ファイル新規登録
                initializesStatus(REGIST_CLASS.FILE_NEW);
            } else {
                //表示中新規登録
                initializesStatus(REGIST_CLASS.DISP_NEW);
            }


            // registFaces is not increased here, so a second add before saving writes over the
            // same slot; the main slot gets a blue border and fills the preview, while any other
            // slot is marked lime.
            if (registFaces == mainFaceIndex) {
                previewImage.Source = images[addIndex];
                previewBorder.BorderBrush = Brushes.White;
                previewBorder.BorderThickness = new Thickness(2);
                registListBorders[registFaces].BorderBrush = Brushes.Blue;
            } else {
                registListBorders[registFaces].BorderBrush = Brushes.Lime;
            }
            registListImages[registFaces].Source = images[addIndex];
            // The new face has no matching id yet, so FaceSave logs it as an unregistered image.
            rtAlarmMatchingInfoId[registFaces] = null;
            //顔追加時に使用詳細を表示する
            registListBorders[registFaces].ContextMenu = cmenuNewFace;

            //自動・手動設定
            if (CommonUtil.GetAsInt("FaceImageEvaluation") == 1) {
                // The evaluation dialog gets the crop and the face box from detectFacePoses, and
                // after it closes its eye data is copied into the new slot.
                UCRegistFaceImageEvaluation evForm = new UCRegistFaceImageEvaluation();
                evForm.imgSrc = images[addIndex];
                evForm.face = detectFacePoses[addIndex];
                evForm.initializeWindow();
                evForm.Owner = this;
                evForm.ShowDialog();
                eye[registFaces].Copy(evForm.eye);
            }
            // isNewFaceAdd tells CheckConnectionServer and DelRegistFace that slot registFaces now
            // holds a face.
            isNewFaceAdd = true;
            s_flg = true;
        }
        /// <summary>
        /// 登録と追加画像一覧の選択チェンジイベント
        /// <param name="sender">イベント発生</param>
        /// <param name="e">イベント情報</param>
        /// </summary>
        private void registList_SelectionChanged(Object sender, SelectionChangedEventArgs e) {
            if (registList.SelectedIndex >= 0) {
                // The index is recorded for the context-menu handlers and the selection is
                // cleared, so the same item can be picked again; the change back to -1 raises this
                // handler again and the guard ignores it.
                registListSelectedIndex = registList.SelectedIndex;
                registList.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// メイン画像設定イベント
        /// </summary>
        private void SetMainRegistFace(Object sender, RoutedEventArgs e) {
            // The old main slot goes back to lime if it is the new-face slot, otherwise to white,
            // before the selected slot becomes main.
            if (mainFaceIndex == registFaces) {
                registListBorders[mainFaceIndex].BorderBrush = Brushes.Lime;
            } else {
                registListBorders[mainFaceIndex].BorderBrush = Brushes.White;
            }
            mainFaceIndex = registListSelectedIndex;
            registListBorders[mainFaceIndex].BorderBrush = Brushes.Blue;
            previewImage.Source = registListImages[mainFaceIndex].Source;
        }
        /// <summary>
        /// 登録顔削除イベント
        /// </summary>
        private void DelRegistFace(Object sender, RoutedEventArgs e) {
            // Only saved slots (below registFaces) can be deleted, and never when registFaces is
            // 1: with a new face the second check returns, and without one listSize is 0.
            if (registListSelectedIndex >= registFaces) {
                return;
            }
            if (registFaces == 1 && isNewFaceAdd) {
                return;
            }

            // listSize is the last index to keep; with 3 saved faces plus a new one, deleting
            // index 1 moves slots 2 and 3 down, clears slot 3, and leaves the new face at the new
            // registFaces, which is 2.
            int listSize = registFaces - 1;
            if (isNewFaceAdd) {
                listSize++;
            }
            if (listSize <= 0) {
                return;
            }
            for (int i = registListSelectedIndex; i < listSize; i++) {
                registListImages[i].Source = registListImages[i + 1].Source;
                registListBorders[i].BorderBrush = registListBorders[i + 1].BorderBrush;
                registListBorders[i].ContextMenu = registListBorders[i + 1].ContextMenu;
                rtAlarmMatchingInfoId[i] = rtAlarmMatchingInfoId[i + 1];
                eye[i].Copy(eye[i + 1]);
            }
            registListImages[listSize].Source = null;
            registListBorders[listSize].BorderBrush = Brushes.White;
            registListBorders[listSize].ContextMenu = null;
            rtAlarmMatchingInfoId[listSize] = null;
            eye[listSize].Clear();
            // Deleting the main face makes slot 0 the main face; deleting a slot before it moves
            // mainFaceIndex down so it still points to the same face.
            if (registListSelectedIndex == mainFaceIndex) {
                mainFaceIndex = 0;
                registListBorders[mainFaceIndex].BorderBrush = Brushes.Blue;
                previewImage.Source = registListImages[mainFaceIndex].Source;
            } else if (registListSelectedIndex < mainFaceIndex) {
                mainFaceIndex--;
            }
            registFaces--;
        }
        /// <summary>
        /// 詳細
        /// </summary>
        private void EyePosionCheck(Object sender, RoutedEventArgs e) {
            // Slot registFaces, which holds the added face, can also be edited here.
            if (registListSelectedIndex > registFaces) {
                return;
            }

            //自動・手動設定
            UCRegistFaceImageEvaluation evForm = new UCRegistFaceImageEvaluation();
            evForm.Owner = this;
            evForm.imgSrc = registListImages[registListSelectedIndex].Source;
            // Existing eye data is passed in only when it has been registered, but the dialog's
            // result is always copied back.
            if (eye[registListSelectedIndex].bRegistered) {
                evForm.eye.Copy(eye[registListSelectedIndex]);
            }
            evForm.initializeWindow();
            evForm.ShowDialog();
            eye[registListSelectedIndex].Copy(evForm.eye);
        }

        /// <summary>
        /// 登録顔画像の保存
        /// </summary>
        private void FaceSave(Object sender, RoutedEventArgs e) {
            // A saved slot is written from initRegImage, while the new-face slot is written from
            // the image it is showing.
            if (registListSelectedIndex > registFaces) {
                return;
            }
            try {
                var dialog = new SaveFileDialog();
                {
                    dialog.FileName = "";
                    string stFilter = "Images(*.jpg;*.jpeg)|*.jpg;*.jpeg";
                    dialog.Filter = stFilter;
                    dialog.DefaultExt = stFilter;
                    if (dialog.ShowDialog() == true) {
                        FileStream stream = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write);
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        BitmapImage bmpImage;
                        if (registListSelectedIndex < registFaces) {
                            bmpImage = initRegImage[registListSelectedIndex];
                        } else {
                            bmpImage = (BitmapImage)registListImages[registFaces].Source;
                        }
                        encoder.Frames.Add(BitmapFrame.Create(bmpImage));
                        encoder.Save(stream);
                        stream.Close();
                        // The log entry gets the slot's matching id, or "Unregistered Image" when
                        // it has none.
                        CommonUtil.OpLog("OPE_LOG_FACEMATCHING_SAVE_IMAGE", "OPE_LOG_FORMNAME_FACEMATCHING",
                            string.IsNullOrEmpty(rtAlarmMatchingInfoId[registListSelectedIndex]) ? "Unregistered Image" : rtAlarmMatchingInfoId[registListSelectedIndex]);
                    }
                }
            } catch (Exception exception) {
                ExceptionAfterProc.AfterProc(exception);
                //If exsit exception,it will be processd when the application pops up a dialog to notify user of exception.
                e.Handled = true;
            }
        }


        #endregion
        #endregion
    }
}
