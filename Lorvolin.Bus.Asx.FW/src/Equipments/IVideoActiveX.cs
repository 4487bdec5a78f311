using System;
using System.Windows.Forms;
using ASM970.Lib.EvApi;
using Lorvolin.Bus.Asx.FW.DateLib;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
	#region IEvent
	/// <summary>
	/// ActiveXコントロール側が持つイベントを処理するインターフェースです。
	/// </summary>
	public interface IVideoActiveX
	{
		#region プロパティ
		/// <summary>
		/// 設定情報のID値を取得及び設定します。
		/// </summary>
		int EquipmentId { get; set; }

		/// <summary>
		/// カメラ設備のID値を取得及び設定します。
		/// </summary>
		int CameraId { get; set; }

		/// <summary>
		/// チャネル番号を取得します。
		/// </summary>
		short ChannelNo { get; }
		
		/// <summary>
		/// コントロールを取得します。
		/// </summary>
		AxHost AxHost { get; }

		/// <summary>
		/// UserControlを取得します。
		/// </summary>
		UserControl UserControl { get; }

		/// <summary>
		/// 映像の時間を取得します。
		/// 
		/// ※ 各状態における取得種別は下記の通りとなります。
		/// 　- ステータス：停止状態の場合
		/// 　　現在表示中の映像の補正後の時間を返します。
		/// 　- ステータス：ライブ状態の場合
		/// 　　現在表示中の映像の補正後の時間を返します。
		/// 　- ステータス：再生状態の場合
		/// 　　現在表示中の映像の時間を返します。
		/// </summary>
		AsDateTime FrameDate { get; }

		/// <summary>
		/// 現在時刻を取得します。
		/// 
		/// ※ 各状態における取得種別は下記の通りとなります。
		/// 　- ステータス：停止状態の場合
		/// 　　現在時刻の補正後の時間を返します。
		/// 　- ステータス：ライブ状態の場合
		/// 　　現在表示中の映像の補正後の時間を返します。
		///	 - ステータス：再生状態の場合
		/// 　　現在表示中の映像の補正後の時間を返します。
		/// </summary>
		AsDateTime NowFrameDate { get; }

		/// <summary>
		/// Reports whether the control is stopped, live or playing back; FrameDate and NowFrameDate
		/// return different times depending on this state.
		/// </summary>
		VideoActiveXStatus Status{get;set;}
		ElectronicZoomValue ElectronicZoom { get; set; }
		/// <summary>
		/// These members match the names of Control members, so a control-based implementation can
		/// satisfy them with what it already has.
		/// </summary>
		ContextMenuStrip ContextMenuStrip{ get; set; }
		object Tag { get; set;}
		int VolumeLevel { get; set; }			//ボリュームを調整
		bool AudioPossibleScreen { get; set; }			//音声が出力可能かどうか
		bool AudioIconDisplayMonitor { get; set; }		//音声出力可能アイコンを表示可能なモニタかどうか
		int MuteLevel { get; set; }				//ミュート有無を設定
		int Monitor { get; set; }				//モニタ有無を設定
		bool Sequence { get; set; }				//シーケンス有無を設定
		/// <summary>
		/// Several display settings are write-only, so their current value has to be tracked by the
		/// caller if it is needed later.
		/// </summary>
		int AvmdFrameValid { set; }				//映像解析動態検知結果枠表示有無設定
		int TraceLineValid { set; }				//移動軌跡表示有無設定
		int TraceLineColor { set; }				//移動軌跡表示色設定
		int TraceLineSize { set; }				//移動軌跡表示サイズ設定
		int FaceFrameValid { set; }				//検出領域枠表示有無設定
		int VMREnable { get; set; }				 //未受信映像表示制御
		int LeaveImageEnable { get; set; }		 //静止画切替
		bool DragZoomEnable { get; set; }		 //ドラッグズーム
		int SDStatus {get; set;}			//早送り/早戻しの状態取得
		int SDSpeed {get; set;}				//早送り/早戻しの速度取得
		int ImageFitToControl { get; set; }		 //全画面表示モード   
		int SmoothFastPlayModeReg { get; set; }   //Smooth早送り/早戻しのモード取得
		/// <summary>
		/// Decoded image size in pixels, used to convert analysis-result coordinates into positions
		/// in the image; it can differ from ViewWidth and ViewHeight.
		/// </summary>
		int ImageDecodeWidth {get;} //映像解析結果との変換のため、画像の横画素数を取得する
		int ImageDecodeHeight {get;} //映像解析結果との変換のため、画像の縦画素数を取得する

		/// <summary>
		/// コントロールの表示幅を取得する
		/// </summary>
		int ViewWidth {get;}

		/// <summary>
		/// コントロールの表示高さを取得する
		/// </summary>
		int ViewHeight {get;}

		/// <summary>
		/// DotByDot and DotByDotMode are plain ints; DotByDotModeValue gives the ON and OFF values
		/// for them.
		/// </summary>
		int DotByDot {get;set;}					//標準／等倍モードの指定
		int DotByDotMode {get;set;}				//等倍モード
		int SmoothView {get;set;}				//滑らかな表示処理を行う/行わない
		int HalfTone {get;set;}					//黒つぶれ表示
		/// <summary>
		/// Only meaningful while the motion-detection drawing area is being edited.
		/// </summary>
		int RightClickX { get; }				//右クリックした時のX座標(動態検知描画エリア編集時のみ)
		int RightClickY { get; }				//右クリックした時のY座標(動態検知描画エリア編集時のみ)
		int MarkerMode {get;set;}				//マーカ表示モード
		int MarkerSize { get; set; }			//マーカサイズ
		bool RightClickOnDrawingArea { get; set; }	//動態検知描画エリアのところを右クリックしたかどうか
		int AutoTrackSetting { get; set; } //自動追跡ズーム機能のプロパティ
		int FishEyeDecodeEnabled { get; set; }		//歪み補正表示属性
		/// <summary>
		/// Typed as int; FishEyeDecodeModeValue lists the values 0 to 10.
		/// </summary>
		int FishEyeDecodeMode { get; set; }		//歪み補正表示デコードモード
		int FishEyeCropMode { get; set; }		//歪み補正動作モード
		/// <summary>
		/// Read-only; FishEyeReceiveModeValue lists the values 0 to 10.
		/// </summary>
		int FishEyeReceiveMode { get; }			//歪み補正受信モード
		int FishEyeImageDecodeWidth { get; }	//画像デコードの横サイズ
		int FishEyeImageDecodeHeight { get; }	//画像デコードの縦サイズ
		int VmdEnable { get; set; }				//動態検知
		int VMDAreaMax { get; set; }			//動態検知エリア設定数を変更
		int FishCropType { get; set; }			//歪み補正クロップ種別
		/// <summary>
		/// Write-only switches for visibility enhancement; the Set methods below supply their
		/// parameters.
		/// </summary>
		bool VisibilityEnhancementSettingMode { set; }	   	//見えない化補正モードON/OFF(機能22)
		bool VisibilityEnhancementSnowEnable { set; }			//雪つぶれ補正機能の有効/無効を設定(機能24)
		bool VisibilityEnhancementDtccEnable { set; }			//白とび補正機能の有効/無効を設定(機能25)
		bool VisibilityEnhancementFrmsynEnable { set; }			//時間軸ゴースト除去機能の有効/無効を設定(機能26)
		bool UsedNetworkMic { get; set; }
		bool ExtractionAudioIconMode { get; set; }
		int FishEyeInstallationStyle { get; }					//歪み補正アシスト機能の設置形態取得
		int H264ColorRangeMode { get; set; }					//H.264の色域モード
		bool FrameBorder { get; set; }				//映像の枠線表示の有無
		int DebugOutputMode { get; set; }					//デバッグ出力
		#endregion

		#region メソッド
		/// <summary>
		/// 動態検知枠設定
		/// </summary>
		/// <param name="lFrameType">枠種別</param>
		/// <param name="lID">ID</param>
		int SetAvmdFrameConfig(int lFrameType, int lID);
		 
		/// <summary>
		/// 動態検知枠色設定
		/// </summary>
		/// <param name="lFrameType">枠種別</param>
		/// <param name="lColor">色</param>
		int SetAvmdFrameColor(int lFrameType, int lColor);
		 
		/// <summary>
		///  動態検知枠データ設定
		/// </summary>
		/// <param name="lFrameType">枠種別</param>
		/// <param name="lWidth">幅</param>
		int SetAvmdFrameEdgeSize(int lFrameType, int lWidth);
		#endregion
		#region イベント
		/// <summary>
		/// ActiveXコントロール上で発生するイベントを処理します。
		/// </summary>
		event EventHandler Click;
		event EventHandler DoubleClick;
		event System.Windows.Forms.MouseEventHandler MouseDown;
		event System.Windows.Forms.MouseEventHandler MouseMove;
		event System.Windows.Forms.MouseEventHandler MouseUp;
		event System.Windows.Forms.MouseEventHandler MouseWheel;
		event System.Windows.Forms.MouseEventHandler MouseClick;
		event System.Windows.Forms.PreviewKeyDownEventHandler PreviewKeyDown;
		event EventHandler BlackImage;
		/// <summary>
		/// These event argument types come from the ASM970.Lib.EvApi library.
		/// </summary>
		event EventHandler<ErrorArgs> EvError;
		event EventHandler<PlayStatusArgs> EvPlayStatus;
		event EventHandler<RecordStatus> EvRecordStatus;
		event EventHandler<DownloadStatus> EvDownloadStatus;
		event EventHandler<AlarmType> EvAlarm;
		event EventHandler<SearchStatus> EvSearchStatus;
		#endregion

		#region UpdateApi
		/// <summary>
		/// 字幕描画
		/// </summary>
		/// <param name="id">ID番号</param>
		/// <param name="text">描画テキスト</param>
		/// <param name="x">表示位置X座標</param>
		/// <param name="y">表示位置Y座標</param>
		/// <param name="align">配置。0:左上、1:左中、2:左下、3:中上、4:中中、5:中下、6:右上、7:右中、8:右下</param>
		/// <param name="font">表示フォント名</param>
		/// <param name="size">フォントサイズ</param>
		/// <param name="foreColor">フォント色</param>
		/// <param name="borderColor">枠色</param>
		/// <param name="style">スタイル。0:通常、1:標準縁取り、2:太字縁取り</param>
		int SetTitle(int id, string text, int x, int y, int align, string font, int size, int foreColor, int borderColor, int style);

		/// <summary>
		/// 字幕削除
		/// </summary>
		/// <param name="id">ID番号</param>
		int DeleteTitle(int id);

		/// <summary>
		/// 移動領域の取得
		/// </summary>
		/// <param name="sx"> 移動範囲となる左上のX座標(出力値)</param>
		/// <param name="sy"> 移動範囲となる左上のY座標(出力値)</param>
		/// <param name="ex"> 移動範囲となる右下のX座標(出力値)</param>
		/// <param name="ey"> 移動範囲となる右下のY座標(出力値)</param>
		bool GetPosition(ref int sx, ref int sy, ref int ex, ref int ey);

		/// <summary>
		/// 移動領域のクリア
		/// </summary>
		void ClearPosition();

		/// <summary>
		///  動態検知結果枠描画
		/// </summary>
		/// <param name="color">矩形色</param>
		int DisplayAvmdSensingFrame(int color);

		/// <summary>
		/// 動態検知結果枠描画消去
		/// </summary>
		int DeleteAvmdSensingFrame();

		/// <summary>
		/// 4分割ﾌﾟﾗｲﾊﾞｼｰﾏｽｸのサイズ設定
		/// </summary>
		/// <param name="id">ID番号 </param>
		/// <param name="width">ﾏｽｸｻｲｽﾞ（横方向）</param>
		/// <param name="height">ﾏｽｸｻｲｽﾞ（縦方向）</param>
		int SetFishEyeCropSize(int id, int width, int height);

		/// <summary>
		/// 4分割ﾌﾟﾗｲﾊﾞｼｰﾏｽｸのサイズ条件取得
		/// </summary>
		/// <param name="id">ID番号 </param>
		/// <param name="sizeType">ｻｲｽﾞ取得条件 </param>
		int GetFishEyeCropSize(int id, int sizeType);

		/// <summary>
		/// 4分割ﾌﾟﾗｲﾊﾞｼｰﾏｽｸの中心座標の設定
		/// </summary>
		/// <param name="cropNumber"> 切り出し位置 </param>
		/// <param name="x">中心座標(変換前)(X座標) </param>
		/// <param name="y">中心座標(変換前)(Y座標) </param>
		/// <param name="mode">受け渡し座標のモード指定(0:切出し用(4:3用)、1:4:3パノラマ用、2:16:9パノラマ用) </param>
		int SetFishEyeCropPos(int cropNumber, int x, int y, int mode);

		/// <summary>
		/// 4分割ﾌﾟﾗｲﾊﾞｼｰﾏｽｸの中心座標の取得
		/// </summary>
		/// <param name="cropNumber"> 切り出し位置 </param>
		/// <param name="xyType">座標取得条件 </param>
		/// <param name="mode">受け渡し座標のモード指定(0:切出し用(4:3用)、1:4:3パノラマ用、2:16:9パノラマ用) </param>
		int GetFishEyeCropPos(int cropNumber, int xyType, int mode);

		/// <summary>
		/// 動態検知のノイズ（指定領域）検知フレーム設定
		/// </summary>
		/// <param name="minX">動態検知ノイズ指定範囲の左上頂点の最小X座標（左端は0から）</param>
		/// <param name="minY">動態検知ノイズ指定範囲の左上頂点の最小Y座標（上端は0から）</param>
		/// <param name="maxX">動態検知ノイズ指定範囲の右下端頂点の最大X座標（右端は121から）</param>
		/// <param name="maxY">動態検知ノイズ指定範囲の右下端頂点の最大Y座標（下端は31から）</param>
		int SetVMDScaleMAX(int minX, int minY, int maxX, int maxY);

		/// <summary>
		/// 歪み補正切出し中心のピッチ操作
		/// </summary>
		/// <param name="cropNumber">切出し位置</param>
		/// <param name="roll">回転角 [度単位] </param>
		/// <param name="pitch">ピッチ角[度単位] </param>
		/// <param name="yaw">ヨー角[度単位] </param>
		int SetFishEyeCropPitching(int cropNumber, double roll, double pitch, double yaw);

		/// <summary>
		/// 歪み補正切出し中心のピッチ値取得
		/// </summary>
		/// <param name="cropNumber">切出し位置</param>
		/// <param name="getType">取得する値のタイプ（0：roll、1：pitch、2：yaw）</param>
		double GetFishEyeCropPitching(int cropNumber, int getType);

		/// <summary>
		/// 歪み補正切出し中心のズーム率操作
		/// </summary>
		/// <param name="cropNumber">切出し位置</param>
		/// <param name="rate">ズーム率</param>
		int SetFishEyeZoomRatio(int cropNumber, double rate);

		/// <summary>
		/// 歪み補正切出し中心のズーム率取得
		/// </summary>
		/// <param name="cropNumber">切出し位置</param>
		double GetFishEyeZoomRatio(int cropNumber);

		/// <summary>
		/// 歪み補正プリセット情報取得
		/// </summary>
		/// <param name="presetNo">プリセット番号（プリセット番号1～8）</param>
		PresetInfo GetFishEyePresetInfo(int presetNo);

		/// <summary>
		/// 歪み補正PTZF情報取得
		/// </summary>
		/// <param name="cropNo">歪み補正のクロップ番号（0～9）</param>
		PtzInfo GetFishEyePtzInfo(int cropNo);

		/// <summary>
		/// 歪み補正プリセット情報セット
		/// </summary>
		/// <param name="presetNo">プリセット番号（プリセット番号1～8）</param>
		/// <param name="roll">歪み補正ロール値</param>
		/// <param name="pitch">歪み補正ピッチ値</param>
		/// <param name="yaw">歪み補正ヨー値</param>
		/// <param name="zoom">歪み補正ズーム値</param>
		void SetFishEyePresetInfo(int presetNo, double roll, double pitch, double yaw, double zoom);

		/// <summary>
		/// 歪み補正PTZF情報セット
		/// </summary>
		/// <param name="cropNo">歪み補正のクロップ番号（0～9）</param>
		/// <param name="pan">パンの値</param>
		/// <param name="tilt">チルトの値</param>
		/// <param name="zoom">歪み補正ズーム値</param>
		void SetFishEyePtzInfo(int cropNo, double pan, double tilt, double zoom);

		/// <summary>
		/// 歪み補正プリセット情報削除
		/// </summary>
		void DeleteFishEyePresetInfo();

		/// <summary>
		/// 歪み補正PTZF情報削除
		/// </summary>
		void DeleteFishEyePtzInfo();		 

		/// <summary>
		///   動態検知エリアの色指定
		/// </summary>
		/// <param name="lAreaNo">エリアの番号(0～8)</param>
		/// <param name="lColor">色</param>
		int SetVMDAreaColor(int lAreaNo, int lColor);
		 
		/// <summary>
		///   動態検知パターンの設定
		/// </summary>
		/// <param name="lAreaNo">パターンの番号(0～8)</param>
		/// <param name="lPatternNo"> パターン番号</param>
		/// <param name="lOrder"> 変化検出量/80フレーム内の2フレーム以上の動体検出数の判定(0:変化検出量 1:80フレーム内に2フレームの動体)</param>
		/// <param name="lReserved"> 予約</param>
		int SetVMDAreaPattern(int lAreaNo, int lPatternNo, int lOrder, int lReserved);

		/// <summary>
		/// 動態検知エリアの設定
		/// </summary>
		/// <param name="lAreaNo"> 動態検知エリアの番号(0～8)</param>
		/// <param name="lULX"> 動態検知領域の左上頂点の最小X座標（左端は0から）</param>
		/// <param name="lULY"> 動態検知領域の左上頂点の最小Y座標（上端は0から）</param>
		/// <param name="lDRX">動態検知領域の右下端頂点の最大X座標（右端は121から）</param>
		/// <param name="lDRY"> 動態検知領域の右下端頂点の最大Y座標（下端は31から）</param>
		/// <param name="ptn"> パターン</param>
		int SetVMDArea(int lAreaNo, int lULX, int lULY, int lDRX, int lDRY, int ptn);

		/// <summary>
		/// 動態検知エリアの削除
		/// </summary>
		/// <param name="lAreaNo">動態検知エリアの番号(0～8)</param>
		int DeleteVMDArea(int lAreaNo);

		/// <summary>
		/// 歪み補正4PTZ枠描画
		/// </summary>
		/// <param name="cropNo"> クロップ番号（0～9）</param>
		/// <param name="fourPtzFrameDisp">枠を表示するかどうか</param>
		void Draw4PtzFrame(int cropNo, bool fourPtzFrameDisp);

		/// <summary>
		/// 歪み補正4PTZ枠削除
		/// </summary>
		void Delete4PtzFrame();

		/// <summary>
		/// 画面全ての歪み補正表示クロップサイズ切替(全設定値をセット)
		/// </summary>
		/// <param name="cropType">歪み補正1倍切り出し時のクロップサイズ</param>
		bool SetFishEyeCropSizeAll(int cropType);

		/// <summary>
		/// 検出領域枠描画
		/// </summary>
		/// <param name="color">色</param> 
		/// <param name="size">枠サイズ</param> 
		/// <param name="shapenumber">図形番号</param> 
		/// <param name="basicwidth">画像の横サイズ</param>
		/// <param name="basicheight">画像の縦サイズ</param> 
		/// <param name="x">左上X座標</param> 
		/// <param name="y">左上Y座標</param> 
		/// <param name="width">横幅</param> 
		/// <param name="height">縦幅</param>
		int DrawFaceFrame(int color, int size, int shapenumber, int basicwidth, int basicheight, int x, int y, int width, int height);

		/// <summary>
		/// 検出領域枠設定の削除
		/// </summary>
		/// <param name="shapenumber">図形番号</param>
		int DeleteFaceFrame(int shapenumber);

		/// <summary>
		/// 雪つぶれ補正設定
		/// </summary>
		/// <param name="mode"> 0：無し、1：有り</param>
		/// <param name="level"> 補正強度（1～3）</param>
		int SetVisibilityEnhancementSnow(int mode, int level);

		/// <summary>
		/// DTTC設定
		/// </summary>
		/// <param name="mode"> 0：無し、1：有り</param>
		/// <param name="level"> 補正強度（1～3）</param>
		/// <param name="brightness"> 補正目標値（1～3）</param>
		/// <param name="colorLevel"> 彩度補正レベル（1～3）</param>
		/// <param name="size"> DTTCパラメータ対象領域サイズ（1～3）</param>
		int SetVisibilityEnhancementDtcc(int mode, int level, int brightness, int colorLevel, int size);

		/// <summary>
		/// 時間軸ゴースト除去設定
		/// </summary>
		/// <param name="type">自動／手動モード指定（  0：自動モード、 1：強度指定）</param>
		/// <param name="precision"> 処理精度指定（精度優先／速度優先）</param>
		/// <param name="range"> 時間方向補正範囲（2～15）</param>
		/// <param name="detectMode"> 静止検出モード（ 0：色情報検出モード、 1：YC情報検出モード）</param>
		/// <param name="detectLevel"> 静止検出強度（0～19）</param>
		/// <param name="noiseLevel"> 残像ノイズ除去強度（0～19）</param>
		int SetVisibilityEnhancementFrmsyn(int type, int precision, int range, int detectMode, int detectLevel, int noiseLevel);
	
		/// <summary>
		/// 見えない化補正（ビジビリティエンハンスメント）の実施／解除
		/// </summary>
		/// <param name="isStart">機能実施（0：解除、 1：実行）</param>
		/// <param name="isReset"> リセット制御（0：解除、 1：リセット）</param>
		int VisibilityEnhancement(bool isStart, bool isReset);

		/// <summary>
		/// 補正マスク領域設定
		/// </summary>
		/// <param name="sx">左上X座標（0～121）</param>
		/// <param name="sy"> 左上Y座標（0～31）</param>
		/// <param name="ex"> 右下X座標（4～125）</param>
		/// <param name="ey"> 右下Y座標（4～35）</param>
		int SetVisibilityEnhancementMaskArea(int sx, int sy, int ex, int ey);

		/// <summary>
		/// 補正マスク領域解除
		/// </summary>
		int ClearVisibilityEnhancementMaskArea();

		/// <summary>
		/// Takes no arguments, so the movable area it applies has to be set up elsewhere.
		/// </summary>
		void SetVmdMovableArea(); //動態検知機能のモジュール化
		
		/// <summary>
		/// H.264のデコード最大レートを設定する
		/// </summary>
		/// <param name="no">接続設定のno</param>
		/// <param name="resolution">解像度</param>
		/// <param name="limit">レート制限</param>
		int SetH264DecodeMaxRate(int no, int resolution, int limit);
		#endregion
	}
	
	#endregion
}
