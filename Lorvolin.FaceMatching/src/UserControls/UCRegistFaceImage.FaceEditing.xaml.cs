/*
 * Lets the user register faces from a picture in a WPF window, and also validates age input,
 * checks server limits, saves temporary JPEGs and reads expiry settings. setRegistFaceImage runs
 * face detection on an image file, draws each face's rectangle onto a WinForms preview bitmap, and
 * fills the images and borders arrays and pictureList with square crops of each face, padding to
 * five slots. pictureList_SelectionChanged records the chosen candidate in pictureListIndex, and
 * faceAddButton_Click copies that candidate into the registration slot at index registFaces.
 * registFaces, isNewFaceAdd, mainFaceIndex and registListSelectedIndex are shared state read and
 * updated by the add, delete, set-main and eye-check handlers and by CheckConnectionServer.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lib_CFaceDetect;
using Lorvolin.FaceMatching.Utilitys;
using System.Windows.Media;
using Lorvolin.FaceMatching.Properties;
using System.Windows.Threading;
using System.Diagnostics;

namespace Lorvolin.FaceMatching.UserControls
{
	/// <summary>
	/// UCRegistFaceImage.xaml の相互作用ロジック
	/// </summary>
	public partial class UCRegistFaceImage : ucDateTimeContainWindow
	{
		#region Event

		/// <summary>
		/// SelectionChanged
		/// </summary>
		private void pictureList_SelectionChanged(object sender,
											   SelectionChangedEventArgs e)
		{
			// Any exception is passed to ExceptionAfterProc and the event is marked handled, so it
			// does not propagate further.
			try
			{
				if (null != this.pictureList.SelectedItem)
				{
					//画像読み込み済かチェック用
					Border child = (Border)this.pictureList.SelectedItem;
					// Placeholder slots built by setRegistFaceImage never get a Child, so
					// selecting one returns here and leaves pictureListIndex and the add button
					// unchanged.
					if (null == child.Child)
					{
						return;
					}
				}

				// The loop indexes borders with the list's indices, which works because
				// setRegistFaceImage adds each border to pictureList and to borders at the same
				// index.
				int dispCount = this.pictureList.Items.Count;
				int selectIndex = this.pictureList.SelectedIndex;

				// 選択中のインデックスを保持
				this.pictureListIndex = selectIndex;

				for (int index = 0; index < dispCount; index++)
				{
					Border temporaryBorder = this.borders[index] as Border;

					if (index == selectIndex)
					{
						// Lime marks the selected candidate and White marks every other one.
						temporaryBorder.BorderBrush = Brushes.Lime;
					}
					else
					{
						temporaryBorder.BorderBrush = Brushes.White;
					}

					// The handler is detached around the remove and insert so that any selection
					// change those list edits raise does not re-enter this method.
					this.pictureList.SelectionChanged -=
							new SelectionChangedEventHandler(
							this.pictureList_SelectionChanged);

					this.pictureList.Items.RemoveAt(index);
					this.pictureList.Items.Insert(index, temporaryBorder);
					this.pictureList.SelectionChanged +=
							new SelectionChangedEventHandler(
							this.pictureList_SelectionChanged);
				}

				// setRegistFaceImage disables this button, and it is enabled again only once a
				// slot that holds a face is selected.
				this.faceAddButton.IsEnabled = true;
			}
			catch (Exception ex)
			{
				// 例外後処理
				ExceptionAfterProc.AfterProc(ex);
				e.Handled = true;
			}
		}

		#endregion

		#region Private Method

		/// <summary>
		/// 画像読み込み
		/// 顔検出
		/// </summary>
		/// <param name="fileName">画像ファイル名</param>
		/// <returns>
		///  true :顔検出：成功
		///  false:顔検出：失敗
		/// </returns>
		private bool setRegistFaceImage(String fileName)
		{
			// Every exception is wrapped in FaceMatchingException, and the finally block disposes
			// _multiCameraTracking whether detection succeeded or not.
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				//ボタン一時的に使用不可に
				this.okButton.IsEnabled = false;
				//登録顔追加ボタン非表示化
				this.faceAddButton.IsEnabled = false;

				// 検出結果
				DetectResult_ex[] objDetRlt_ex =
					new DetectResult_ex[MCT_MAX_DETECT_NUM];

				// The result array holds MCT_MAX_DETECT_NUM pre-created entries for ExecDetect to
				// fill, and iFaceNum receives how many were found.
				for (int intCnt = 0; intCnt < MCT_MAX_DETECT_NUM; intCnt++)
					objDetRlt_ex[intCnt] = new DetectResult_ex();

				int iFaceNum = 0;
				// The detector is created, initialised with FaceDetectMaxSize for both arguments,
				// run on the file and disposed before its results are read.
				CFaceDetect bodyDetector = new CFaceDetect();

				// 顔検出器初期化
				int detectMaxSize = CommonUtil.GetAsInt("FaceDetectMaxSize");
				bool detectInitResult =
					bodyDetector.init(detectMaxSize, detectMaxSize);

				// 顔検出
				bodyDetector.ExecDetect(
					fileName, ref iFaceNum, objDetRlt_ex, 1, 640);

				// 顔検出器のDispose
				bodyDetector.Dispose();

				// 顔検出情報結果からリスト作成
				FaceDataList faceDataList =
					new FaceDataList(objDetRlt_ex, iFaceNum);

				// Faceデータ数
				int intCount = faceDataList.Count;
				// FaceCount keeps the real number of detected faces, while intCount is later
				// padded up to the number of display slots.
				int FaceCount = faceDataList.Count;

				// 登録候補顔数
				this.dataCnt = intCount;

				// The loaded bitmap is shown zoomed in picBox, and the face rectangles are later
				// drawn directly onto this same bitmap.
				System.Drawing.Bitmap btmp = new System.Drawing.Bitmap(fileName);
				this.picBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
				this.picBox.Image = btmp;

				// Example: with 2 faces intCount becomes 5, so slots 2 to 4 are placeholders; with
				// 7 faces there are 7 slots and a visible scroll bar.
				if (intCount < 5)
				{
					// 5枚分の表示領域を確保
					intCount = 5;
				}

				// 解像度維持のため、BitmapFrameから再生成
				BitmapFrame objImageF =
					BitmapFrame.Create(new System.Uri(fileName,
													  UriKind.RelativeOrAbsolute));

				// images and borders are rebuilt for every call and stay parallel to pictureList,
				// one entry per slot, with a null image for each placeholder.
				this.images = new ImageSource[intCount];
				this.borders = new Border[intCount];

				System.Drawing.Graphics g = this.picBox.CreateGraphics();
				g = System.Drawing.Graphics.FromImage(btmp);
				if (FaceCount != 0)
				{
					g = System.Drawing.Graphics.FromImage(btmp);
				}

				// Ratios of the image size to the canvas size, e.g. a 1920x1080 image on a 640x480
				// canvas gives 3 and 2.25.
				double width = g.VisibleClipBounds.Size.Width / this.imageCanvas.Width;
				double height = g.VisibleClipBounds.Size.Height / this.imageCanvas.Height;
				double mainMag;

				if (width > height) mainMag = height;
				else mainMag = width;

				// The smaller ratio becomes the pen width, so the example above gives 2, and
				// anything below 1 is raised to 1.
				int penWidth = (int)mainMag;

				if (penWidth < 1) penWidth = 1;

				System.Drawing.Point[] points = new System.Drawing.Point[4];

				// The candidate list is emptied before the new slots are added.
				pictureList.Items.Clear();

				// 表示用リスト作成
				for (int intFaceData = 0; intFaceData < intCount; intFaceData++)
				{
					// 画像用ボーダー
					Border temporaryBorder = new Border();
					// Each slot is an 88x88 border with a 1-pixel white frame holding an 88x88
					// image scaled uniformly.
					temporaryBorder.Height = 88;
					temporaryBorder.Width = 88;
					temporaryBorder.BorderBrush = Brushes.White;
					temporaryBorder.BorderThickness = new Thickness(1);
					temporaryBorder.Padding = new Thickness(1);

					Image temporaryImage = new Image();
					// 5以下の場合に通常表示用と同時サイズになるように
					temporaryImage.Height = 88;
					temporaryImage.Width = 88;
					temporaryImage.Stretch = Stretch.Uniform;

					// A slot is a placeholder only when fewer than five faces were found and this
					// index lies past the last face; it gets a dark grey background and no image.
					if (FaceCount < 5 && intFaceData >= FaceCount)
					{
						temporaryBorder.Background = new SolidColorBrush(
							System.Windows.Media.Color.FromArgb(255, 70, 70, 70));
						temporaryImage.Source = null;
					}
					else
					{
						// 領域拡大比率引出
						string strRate =
							 ParameterInfo.GetParameterSelectKey(
								ParameterInfo.KEY1_EXTRACT_IMAGE,
								ParameterInfo.KEY2_EXCESS_REGION);

						// A missing or empty parameter leaves the rate at 0, and the crop is then
						// exactly the detected face box.
						int intRate = 0;
						if (!string.IsNullOrEmpty(strRate))
						{
							intRate = int.Parse(strRate);
						}

						// 部分抽出し用
						CroppedBitmap croppedBitmap = new CroppedBitmap();
						croppedBitmap.BeginInit();
						croppedBitmap.Source = objImageF;
						// Example: rate 20 and a face at X=100, Y=80, W=50, H=60 give margins
						// ceil(10)=10 and ceil(12)=12, so the crop starts at (90,68) with size
						// 70x84.
						double calcRate = intRate / 100.0;

						// 横にはみ出す割合と始点のx軸を計算
						double excessWid =
							Math.Ceiling(calcRate * faceDataList[intFaceData].W);

						// 縦にはみ出す割合と始点のy軸を計算
						double excessHei =
							Math.Ceiling(calcRate * faceDataList[intFaceData].H);

						int intSourceX =
							faceDataList[intFaceData].X -(int)excessWid;
						int intSourceY =
							faceDataList[intFaceData].Y -(int)excessHei;

						int intWidth =
							faceDataList[intFaceData].W +(int)excessWid * 2;
						int intHeight =
							faceDataList[intFaceData].H +(int)excessHei * 2;

						// A negative start is moved to 0 without shrinking the size, so the crop
						// then extends further right or down; the checks below trim it back to the
						// image edge.
						if (0 > intSourceX)
						{
							intSourceX = 0;
						}
						if (0 > intSourceY)
						{
							intSourceY = 0;
						}

						// Width and height are cut so the crop ends at the image's right and
						// bottom pixel edges.
						if (objImageF.PixelWidth < intWidth + intSourceX)
						{
							intWidth = objImageF.PixelWidth - intSourceX;
						}

						if (objImageF.PixelHeight < intHeight + intSourceY)
						{
							intHeight = objImageF.PixelHeight - intSourceY;
						}

						// 拡大によって長方形になった切り抜きを正方形に補正
						intWidth = Math.Min(intWidth, intHeight);
						// Both sides become the smaller one and the top-left stays fixed, so the
						// 70x84 example becomes 70x70 aligned to the top of the taller box.
						intHeight = Math.Min(intWidth, intHeight);

						croppedBitmap.SourceRect =
							new Int32Rect(intSourceX, intSourceY,
										  intWidth, intHeight);
						croppedBitmap.EndInit();

						// The crop is encoded to PNG bytes so a new BitmapImage can be decoded
						// from them with an explicit decode size.
						MemoryStream stream = new MemoryStream();

						// CroppedBitmap から bytes[] を取得
						PngBitmapEncoder pbe = new PngBitmapEncoder();
						pbe.Frames.Add(BitmapFrame.Create(croppedBitmap));
						pbe.Save(stream);
						byte[] imgBytes = stream.ToArray();

						// メモリストリームを閉じて
						// 再度　bytes から読み込む（勿体無い）
						stream.Close();
						stream.Dispose();

						BitmapImage bitImg = new BitmapImage();
						bitImg.BeginInit();

						//デコードはピクセル数を減らしてエンコードを軽くする
						if (intWidth > 480 || intHeight > 480)
						{
							bitImg.DecodePixelWidth = 480;
							bitImg.DecodePixelHeight = 480;
						}
						else
						{
							bitImg.DecodePixelWidth = intWidth;
							bitImg.DecodePixelHeight = intHeight;
						}

						//上記で四捨五入された時に、切り取り画像より大きいサイズの画像がmemoryStream変換されてから、ビットマップのサイズが切り取り画像より大きくなることがある
						//たまにedit画面で保存しようとすると「顔画像の座標に誤りがある」から、保存できない現象が発生になる
						intWidth = bitImg.DecodePixelWidth;
						intHeight = bitImg.DecodePixelHeight;

						if (intWidth % 4 != 0)
							bitImg.DecodePixelWidth = intWidth - intWidth % 4;

						if (intHeight % 4 != 0)
							bitImg.DecodePixelHeight = intHeight - intHeight % 4;

						// The stream reads the same PNG bytes, since the Base64 encode and decode
						// return them unchanged.
						bitImg.StreamSource = new MemoryStream(Convert.FromBase64String(Convert.ToBase64String(imgBytes)));
						bitImg.EndInit();

						// Freezing makes the image read-only and usable from other threads; it is
						// done only when the object allows it.
						if (bitImg.CanFreeze)
						{
							bitImg.Freeze();
						}

						temporaryImage.Source = bitImg;
						// Only a face slot gets a Child, which is what
						// pictureList_SelectionChanged uses to tell it from a placeholder.
						temporaryBorder.Child = temporaryImage;

						// 顔を囲む四角
						points[0] = new System.Drawing.Point(
							faceDataList[intFaceData].X,
							faceDataList[intFaceData].Y);

						points[1] = new System.Drawing.Point(
							faceDataList[intFaceData].X +
							faceDataList[intFaceData].W,
							faceDataList[intFaceData].Y);

						points[2] = new System.Drawing.Point(
							faceDataList[intFaceData].X +
							faceDataList[intFaceData].W,
							faceDataList[intFaceData].Y +
							faceDataList[intFaceData].H);

						points[3] = new System.Drawing.Point(
							faceDataList[intFaceData].X,
							faceDataList[intFaceData].Y +
							faceDataList[intFaceData].H);

						System.Drawing.Pen objPen = new System.Drawing.Pen(System.Drawing.Brushes.White,
											 penWidth);

						g.DrawPolygon(objPen, points);
					}

					// The slot goes into pictureList, images and borders at the same index;
					// placeholders store a null Source, which faceAddButton_Click treats as a
					// placeholder.
					pictureList.Items.Add(temporaryBorder);

					// プレビュー用画像として取得
					this.images[intFaceData] = temporaryImage.Source;
					this.borders[intFaceData] = temporaryBorder;
				}

				// 画面更新
				this.picBox.Refresh();

				// The horizontal scroll bar is shown only when there are more than five slots.
				if (intCount > 5)
				{
					ScrollViewer.
						SetHorizontalScrollBarVisibility(this.pictureList, ScrollBarVisibility.Visible);
				}
				else
				{
					ScrollViewer.
						SetHorizontalScrollBarVisibility(this.pictureList, ScrollBarVisibility.Hidden);
				}

				if (intCount <= 0)
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				throw new FaceMatchingException(ex);
			}
			finally
			{
				this._multiCameraTracking?.Dispose();
			}

			return true;
		}

		/// <summary>
		/// 年齢テキストボックスに入力時の制御
		/// </summary>
		/// <param name="sender">テキストボックスイベント</param>
		/// <param name="e">年齢指定の入力</param>
		private void ageTB_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Exceptions from the check are ignored, and the text box keeps whatever text it has.
			try
			{
				TextBox tb = (sender as TextBox);
				int caretIndex = tb.CaretIndex;

				if (!string.IsNullOrEmpty(tb.Text))
				{
					// ageCheck may replace the text and lower caretIndex by one for each rejected
					// character, and the caret is set back afterwards because assigning Text moves
					// it.
					tb.Text = ageCheck(tb.Text, ref caretIndex);
				}
				tb.CaretIndex = caretIndex;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 年齢指定入力により、年齢テキストボックスの表示を更新する
		/// </summary>
		/// <param name="input">年齢テキストボックスに入力された文字</param>
		/// <param name="Caret">CaretIndex</param>
		/// <returns>年齢テキストボックスに表示する文字</returns>
		private string ageCheck(string input, ref int Caret)
		{
			// 入力が0-9ではなかった場合/入力が150を超える場合、入力を確定しない
			// テキストの挿入を途中に設けると、結合などの処理が必要となるため、簡易的に全体を再描写する仕様とする
			Regex numCheck = new Regex("^[0-9]+$");
			// Each character is checked in turn: digits are appended while the value stays within
			// 0 to 150 and under three digits, and other characters are dropped.
			List<char> textArray = new List<char>();
			textArray.AddRange(input.ToCharArray());
			string checkedStr = string.Empty;
			foreach (char c in textArray)
			{
				if (numCheck.IsMatch(c.ToString()))
				{
					// Example: "15" then "1" gives 151, which exceeds 150, so the whole entry
					// reverts to ageTextBoxText; "1500" reverts at the fourth digit through the
					// length check.
					if (int.Parse(checkedStr + c.ToString()) <= 150 && int.Parse(checkedStr + c.ToString()) >= 0 && checkedStr.Length < 3)
					{
						checkedStr += c.ToString();
					}
					else
					{
						Caret = Caret - 1;
						// ageTextBoxText is the text saved by ageTB_KeyDown, so a rejected key
						// brings back what was shown before it, with the caret moved back one.
						return ageTextBoxText;
					}
					// A leading double zero is rejected the same way, while a single "0" or "05"
					// is accepted.
					if (checkedStr == "00")
					{
						Caret = Caret - 1;
						return ageTextBoxText;
					}
				}
				else
				{
					// A non-digit is dropped and the caret moves back one so it stays after the
					// last kept character, e.g. "15a" becomes "15".
					Caret = Caret - 1;
				}
			}

			textArray = null;
			numCheck = null;

			// Returns an empty string when no digit survived.
			if (string.IsNullOrEmpty(checkedStr))
			{
				return string.Empty;
			}
			else
			{
				return checkedStr;
			}
		}

		/// <summary>
		/// 年齢指定入力により、年齢テキストボックスの表示を更新する
		/// </summary>
		/// <param name="sender">年齢テキストボックスProperty.TextChanged</param>
		/// <param name="e">年齢テキストボックスに入力された文字</param>
		private void ageTB_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
			}
			else
			{
				// For every key except Return, the text as it is before the key takes effect is
				// saved, giving ageCheck its fallback value.
				ageTextBoxText = ageTB.Text;
			}
		}

		/// <summary>
		/// mac_address取得
		/// </summary>
		///<returns>取得したmac_address</returns>
		private string GetMacAddress()
		{
			// This default is returned when no interface qualifies.
			string macAddress = "000000000000";

			// 全ネットワークアダプタ(インタフェース)情報を取得
			NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();

			foreach (NetworkInterface ni in nis)
			{
				// The first interface in enumeration order that is neither loopback nor tunnel
				// supplies the address, and the loop stops there.
				if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback
					&& ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
				{
					// loopbackinterfaceはスキップ
					macAddress = ni.GetPhysicalAddress().ToString();
					break;
				}
			}
			return macAddress;
		}

		/// <summary>
		/// サーバーステータス
		/// </summary>
		private enum SERVER_STATUS
		{
			/// <summary> 未接続 </summary>
			DISCONNECT,
			/// <summary> 最大登録数に達した </summary>
			REGIST_MAX,
			/// <summary> 最大表示数に達した </summary>
			DISPLAY_MAX,
			/// <summary> 正常 </summary>
			SERVER_OK
		}
		/// <summary>
		/// 最大登録数を取得する
		/// (マルチサーバー対応)
		/// </summary>
		/// <returns>
		/// (0:未接続)
		/// (1:最大登録数に達した)
		/// (2:最大表示数に達した)
		/// (3:正常)
		/// </returns>
		private SERVER_STATUS CheckConnectionServer()
		{
			JsonUtil jsonUtil = new JsonUtil();
			// The status starts as SERVER_OK, and the first server that fails a check sets it and
			// ends the loop, so later servers are not queried.
			SERVER_STATUS status = SERVER_STATUS.SERVER_OK;

			//全サーバー確認
			foreach (XmlConfig.ServerInfo serverInfo in XmlConfig.GetAllServer())
			{
				// 顔登録候補数取得機能（GetParameter）のURIを作成
				string uri =
					CommonUtil.
					GetInterfaceUrl(ParameterInfo.KEY2_GET_PARAMETER,
									serverInfo.IpAddr,
									serverInfo.Port);

				// 表示対象の場合は"1"、それ以外は"2"
				string dispKind = "2";
				// dispKind is "1" when the display check box is checked and "2" otherwise, and it
				// is sent in the request.
				if (this.chk_Disp.IsChecked == true)
				{
					dispKind = "1";
				}

				// IFヘッダ
				InterfaceHeader ifHeader = new InterfaceHeader();

				string json =
					jsonUtil.CreateJsonForRegistFaceList(dispKind, 0);

				// jsonデータ送信
				string responseJson = jsonUtil.PostJson(uri, json, ifHeader);

				// registTot counts the slots in use, including the new-face slot when isNewFaceAdd
				// is set.
				int registTot = registFaces;
				//新規追加の場合、数+1 しないと１つ足りなくなる
				if (isNewFaceAdd)
				{
					registTot++;
				}

				// jsonデータを解析
				dynamic registFaceDatas = jsonUtil.JsonToDynamicData(responseJson);

				// A first status header that is not RES_OK marks the server as disconnected.
				if (FaceMatchingConst.RES_OK != ifHeader.XStatus[0])
				{
					status = SERVER_STATUS.DISCONNECT;
					break;
				}

				// サーバーからFace登録数を取得
				string faceDataCount = registFaceDatas.data_count;
				// Example: the server reports 100, orgRegistFaces is 3 at window open, and
				// registFaces is 3 plus a new face, so totalFaces = 100 - 3 + 4 = 101.
				int registedFaceCount = int.Parse(faceDataCount);
				// サーバーから取得した登録数から、登録ウィンドウ表示時の登録数を引いたものが実際の登録数
				totalFaces = registedFaceCount - orgRegistFaces +registTot;
				// facematchingini.xmlから最大登録数を取得
				string maxRegistStr = CommonUtil.MaxRegist();
				int maxRegist = int.Parse(maxRegistStr);

				// Only a total strictly above MaxRegist is rejected, so 101 against a limit of 100
				// gives REGIST_MAX, while 100 passes.
				if (totalFaces > maxRegist)
				{
					// 最大登録数に到達している場合
					status = SERVER_STATUS.REGIST_MAX;
					break;
				}

				if (this.chk_Disp.IsChecked == true)
				{
					// 表示対象の場合
					// 表示中の顔件数取得
					int showingCnt = 0;

					// Every result entry whose display_status is "0" counts as shown.
					foreach (var resultData in registFaceDatas.sect_result)
					{
						if (resultData.display_status == "0")
						{
							showingCnt++;
						}
					}

					// When _defaultDispFlg is set, one shown face is subtracted from the count
					// before the limit check.
					if (this._defaultDispFlg)
					{
						showingCnt--;
					}

					//表示中顔件数>=DisplayFaceMaxNum
					if (showingCnt >= CommonUtil.GetAsInt("DisplayFaceMaxNum"))
					{
						// 最大表示数に到達している場合
						status = SERVER_STATUS.DISPLAY_MAX;
						break;
					}
				}
			}
			// Returns SERVER_OK only if every server passed every check.
			return status;
		}

		/// <summary>
		/// 登録顔追加ボタン押下時の処理
		/// </summary>
		private void faceAddButton_Click(object sender,
									  System.Windows.RoutedEventArgs e)
		{
			// 顔登録候補で選択状態のSelectedIndex
			int index = this.pictureListIndex;

			// 選択がない場合は終了
			if (index < 0)
				return;

			//登録顔数以上の場合の警告メッセージ
			if (registFaces >= MAX_FACE_REGIST)
			{
				// 登録顔が最大に達している場合、メッセージを表示
				UCDialog dialog = new UCDialog();
				// The dialog shows two messages and a button label taken from resources, and
				// nothing is added.
				dialog.AddMessage(Properties.Resources.STR_03_035, false);
				dialog.AddMessage(Properties.Resources.STR_03_036, false);
				dialog.SetBtnName(Properties.Resources.STR_03_037);
				dialog.Owner = this;
				dialog.ShowDialog();
				return;
			}

			// プレースホルダーから登録顔への追加か否か
			if (this.images[index] == null)
				initializesStatus(1);
			else
				initializesStatus(0);

			// メイン登録顔か否か
			if (registFaces == mainFaceIndex)
			{
				// When the target slot is the main face, the preview shows the new image and the
				// slot gets a blue frame; other slots get lime.
				previewImage.Source = this.images[index];
				previewBorder.BorderBrush = Brushes.White;
				previewBorder.BorderThickness = new Thickness(2);
				this.registListBorders[registFaces].BorderBrush = Brushes.Blue;
			}
			else
			{
				this.registListBorders[registFaces].BorderBrush = Brushes.Lime;
			}

			// The new face always goes into slot registFaces, which is not incremented, so another
			// add replaces it, and isNewFaceAdd records that the slot is filled.
			this.registListImages[registFaces].Source = this.images[index];
			// A new face has no match id yet, and every slot except slot 0 gets the new-face
			// context menu.
			this.rtAlarmMatchingInfoId[registFaces] = null;
			if (registFaces != 0) this.registListBorders[registFaces].ContextMenu = this.cmenuNewFace;

			// 目位置を表示させる場合は目位置確認ダイアログ表示
			int eye_position = CommonUtil.GetAsInt("FaceImageEvaluation");
			// With FaceImageEvaluation set to 1, the eye-position dialog runs on the chosen image
			// and its result is copied into eye for the new slot.
			if (eye_position == 1)
			{
				UCRegistFaceImageEvaluation faceImageEvaluation =
					new UCRegistFaceImageEvaluation();
				faceImageEvaluation.imgSrc = this.images[index];
				faceImageEvaluation.initializeWindow();
				faceImageEvaluation.Owner = this;
				faceImageEvaluation.ShowDialog();

				eye[registFaces].Copy(faceImageEvaluation.eye);
			}

			// 新規追加あり
			isNewFaceAdd = true;

			//登録完了判定
			s_flg = true;
		}

		/// <summary>
		/// SelectionChanged
		/// </summary>
		private void registList_SelectionChanged(object sender,
											  SelectionChangedEventArgs e)
		{
			// The clicked index is stored and the selection cleared, so no row stays highlighted
			// and clicking the same row raises the event again; the reset call re-enters with -1,
			// which the guard ignores.
			if (0 <= this.registList.SelectedIndex)
			{
				this.registListSelectedIndex = this.registList.SelectedIndex;
				this.registList.SelectedIndex = -1;
			}
		}

		/// <summary>
		/// メイン登録顔に設定
		/// (コンテキストメニュー表示時右クリック処理)
		/// </summary>
		/// <param name="sender">イベントボタン</param>
		/// <param name="e">イベント</param>
		private void SetMainRegistFace(object sender, System.Windows.RoutedEventArgs e)
		{
			// 現在のメイン登録顔の枠色を戻す
			if (mainFaceIndex == registFaces)
				this.registListBorders[mainFaceIndex].BorderBrush = Brushes.Lime;
			else
				this.registListBorders[mainFaceIndex].BorderBrush = Brushes.White;

			// The slot chosen through registList_SelectionChanged becomes the main face, with a
			// blue frame, and its image goes to the preview.
			mainFaceIndex = this.registListSelectedIndex;

			this.registListBorders[mainFaceIndex].BorderBrush = Brushes.Blue;

			this.previewImage.Source =
				this.registListImages[mainFaceIndex].Source;
		}

		/// <summary>
		/// 顔画像登録枠内の顔画像を削除する
		/// (コンテキストメニュー表示時右クリック処理)
		/// </summary>
		/// <param name="sender">イベントボタン</param>
		/// <param name="e">イベント</param>
		private void DelRegistFace(object sender, System.Windows.RoutedEventArgs e)
		{
			// Only saved faces below registFaces can be deleted, and the last saved face cannot be
			// deleted when a new face is also present.
			if (registListSelectedIndex >= registFaces) return;
			if (registFaces == 1 && isNewFaceAdd) return;

			// faceTot is the last occupied slot. Example: registFaces 3 with a new face gives 3,
			// so deleting slot 1 shifts slots 2 and 3 down and clears slot 3.
			int faceTot = registFaces - 1;
			if (isNewFaceAdd) faceTot++;

			// With one saved face and no new face, faceTot is 0 and nothing is deleted.
			if (faceTot <= 0) return;

			// Later slots are shifted down one place, moving image, frame colour, menu, match id
			// and eye data together so they stay aligned.
			for (int i = registListSelectedIndex; i < faceTot; i++)
			{
				this.registListImages[i].Source = this.registListImages[i + 1].Source;
				this.registListBorders[i].BorderBrush = this.registListBorders[i + 1].BorderBrush;
				this.registListBorders[i].ContextMenu = this.registListBorders[i + 1].ContextMenu;
				this.rtAlarmMatchingInfoId[i] = this.rtAlarmMatchingInfoId[i + 1];
				this.eye[i].Copy(this.eye[i + 1]);
			}
			// 顔画像登録枠内の末尾を削除する
			this.registListImages[faceTot].Source = null;
			this.registListBorders[faceTot].BorderBrush = Brushes.White;
			this.registListBorders[faceTot].ContextMenu = null;
			this.rtAlarmMatchingInfoId[faceTot] = null;
			this.eye[faceTot].Clear();

			// Deleting the main face makes slot 0 the main face; deleting a slot before it moves
			// mainFaceIndex down by one to follow the shift.
			if (registListSelectedIndex == mainFaceIndex)
			{
				mainFaceIndex = 0;
				this.registListBorders[mainFaceIndex].BorderBrush = Brushes.Blue;
				this.previewImage.Source = this.registListImages[mainFaceIndex].Source;
			}
			else if (registListSelectedIndex < mainFaceIndex)
			{
				mainFaceIndex--;
			}

			// registFaces drops by one, so a new face moved down now sits at the new registFaces
			// index again.
			registFaces--;
		}

		/// <summary>
		/// 選択中の顔画像の目位置確認ダイアログを表示する。
		/// (コンテキストメニュー表示時右クリック処理)
		/// </summary>
		/// <param name="sender">イベントボタン</param>
		/// <param name="e">イベント</param>
		private void EyePosionCheck(object sender, System.Windows.RoutedEventArgs e)
		{
			//ウィンドウ表示対象外なら
			if (registListSelectedIndex > registFaces)
				return;

			// 対象顔の目位置確認ダイアログ表示
			UCRegistFaceImageEvaluation faceImageEvaluation = new UCRegistFaceImageEvaluation();
			// The dialog opens for any slot up to and including registFaces, which includes the
			// new-face slot.
			faceImageEvaluation.Owner = this;
			faceImageEvaluation.imgSrc = this.registListImages[registListSelectedIndex].Source;

			//目座標を更新する場合に引き継ぎの必要あり
			if (eye[registListSelectedIndex].bRegistered)
			{
				// Existing eye data is passed in only when already registered, and the dialog's
				// result is always copied back after it closes.
				faceImageEvaluation.eye.Copy(eye[registListSelectedIndex]);
			}

			faceImageEvaluation.initializeWindow();
			faceImageEvaluation.ShowDialog();

			eye[registListSelectedIndex].Copy(faceImageEvaluation.eye);
		}

		/// <summary>
		/// 画面ロード時の処理
		/// </summary>
		/// <param name="sender">イベントボタン</param>
		/// <param name="e">イベント</param>
		private void ucDateTimeContainWindow_Loaded(object sender,
											 System.Windows.RoutedEventArgs e)
		{
			// リスト画面で選択社されている番号を初期状態で選択させる
			ComboCategory.SelectedIndex = this.categoryIndex;

			// The eye dialog on load runs only for a new registration when FaceImageEvaluation is
			// 1, using imgSrc if set and otherwise uri when it is not empty.
			int eye_position = CommonUtil.GetAsInt("FaceImageEvaluation");
			// 目位置を表示させる場合
			if (eye_position == 1)
			{
				//新規追加の場合
				if (evaluation)
				{
					//Liveで追加する場合表示 (目位置確認ダイアログ表示)
					if (imgSrc != null)
					{
						UCRegistFaceImageEvaluation faceImageEvaluation =
							new UCRegistFaceImageEvaluation();
						faceImageEvaluation.imgSrc = this.imgSrc;
						faceImageEvaluation.initializeWindow();
						faceImageEvaluation.Owner = this;
						faceImageEvaluation.ShowDialog();

						// The result goes into slot registFaces, the same slot faceAddButton_Click
						// fills.
						eye[registFaces].Copy(faceImageEvaluation.eye);
					}
					//LiveUrl指定の場合(目位置確認ダイアログ表示)
					else if (uri != "")
					{
						UCRegistFaceImageEvaluation faceImageEvaluation =
							new UCRegistFaceImageEvaluation();
						faceImageEvaluation.uri = uri;
						faceImageEvaluation.initializeWindow();
						faceImageEvaluation.Owner = this;
						faceImageEvaluation.ShowDialog();

						eye[registFaces].Copy(faceImageEvaluation.eye);
					}
				}
			}
		}

		/// <summary>
		/// ucDateTimeContainWindow_Closing
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント</param>
		private void ucDateTimeContainWindow_Closing(object sender,
									 System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// The preview bitmap is disposed and the WinForms host is detached and disposed;
				// any exception goes to ExceptionAfterProc and closing is not cancelled.
				dialogTB.Clear();
				if (null != this.picBox.Image)
				{
					this.picBox.Image.Dispose();
				}
				this.picBox.Image = null;

				this.imageWindowsFormsHost.Child = null;
				this.imageWindowsFormsHost.Dispose();
			}
			catch (Exception ex)
			{
				// 例外後処理
				ExceptionAfterProc.AfterProc(ex);
			}
		}

		/// <summary>
		/// プレースホルダ写真が置きかわった時に
		/// Windows関連付け済みに影響されないように一時ファイルで保持
		/// アプリが起動している間は保持する実装
		/// </summary>
		/// <param name="bi">変更されているプレースホルダ写真</param>
		/// <returns>アプリが起動している間保持する一時ファイルのURL</returns>
		internal static string SaveAsTempJpeg(BitmapImage bi)
		{
			// This component resource path is returned when there is no folder or when any step
			// below throws.
			String url = "/Lorvolin.FaceMatching;Component/" +
						 "Resources/gender_unknown_2.png";

			try
			{
				// 一時ファイルフォルダ
				String FolderPath = CommonUtil.GetTempJpegFolder();

				if (!String.IsNullOrEmpty(FolderPath))
				{
					if (!Directory.Exists(FolderPath))
					{
						// フォルダが無ければ
						Directory.CreateDirectory(FolderPath);
					}

					JpegBitmapEncoder jpegBitmapEncoder =
						new JpegBitmapEncoder();

					// あるとは思うが生成に失敗したらデフォルト
					// Guidを取得してフルパス作成とURL変換
					Guid guid = Guid.NewGuid();
					// The name joins the folder, a UTC timestamp and a new GUID by plain
					// concatenation, so the folder string must end with a separator for the file
					// to land inside it.
					String fullPath = FolderPath +
									  DateTime.UtcNow.ToString("yyyyMMddHHmmss") +
									  guid.ToString() + ".jpg";

					jpegBitmapEncoder.Frames.
						Add(BitmapFrame.Create(bi));

					using (FileStream fileStream =
										new FileStream(fullPath, FileMode.Create))
					{
						// BitmapImageをLocal保存
						jpegBitmapEncoder.Save(fileStream);
					}

					// The full path is returned as a file URI string.
					url = new Uri(fullPath).ToString();
				}
			}
			catch (Exception e)
			{
				// デフォルトで上書き済みなので例外時も影響無し
				// デバック用にメッセージだけ残す
				Trace.WriteLine("### SaveAsTempJpeg(): Exception=" + e.Message);
			}

			return url;
		}

		/// <summary>
		/// 有効期限を利用するチェックボックスが押下された時の処理
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント</param>
		private void checkboxExpireDate_Checked(object sender, RoutedEventArgs e)
		{
			// IsInitialized is false while the window is still being built, so a change raised
			// during construction, such as an IsChecked set in markup, does not touch the
			// controls.
			if (this.IsInitialized)
			{
				calendorExpireDate.IsEnabled = true;
				radioDeleteTypeDelete.IsEnabled = true;
				radioDeleteTypeDisable.IsEnabled = true;
			}
		}

		/// <summary>
		/// 有効期限を利用するチェックボックスチェック解除処理
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント</param>
		private void checkboxExpireDate_Unchecked(object sender, RoutedEventArgs e)
		{
			if (this.IsInitialized)
			{
				calendorExpireDate.IsEnabled = false;
				radioDeleteTypeDelete.IsEnabled = false;
				radioDeleteTypeDisable.IsEnabled = false;
			}
		}

		/// <summary>
		/// 画面コントロールから有効期限日時の取得
		/// </summary>
		/// <returns>有効期限日時</returns>
		private DateTime getExpireDateTime()
		{
			// Both pickers are WinForms controls hosted in calendorExpireDate, and if either host
			// child is not a DateTimePicker, DateTime.MinValue is returned.
			System.Windows.Forms.DateTimePicker datePicker = calendorExpireDate.SrhDate.Child as System.Windows.Forms.DateTimePicker;
			System.Windows.Forms.DateTimePicker timePicker = calendorExpireDate.SrhTime.Child as System.Windows.Forms.DateTimePicker;
			if (datePicker != null && timePicker != null)
			{
				DateTime date = datePicker.Value;
				DateTime time = timePicker.Value;
				// The date comes from one picker and the time of day from the other; milliseconds
				// are dropped.
				return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
			}
			else
				return DateTime.MinValue;
		}

		#endregion
	}
}
