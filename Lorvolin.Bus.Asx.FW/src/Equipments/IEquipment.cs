using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
	#region 設備インターフェース
	
	/// <summary>
	/// 設備インターフェースです。<p/>
	/// 全ての設備はこのインターフェースを継承して作成します。
	/// </summary>
	public interface IEquipment
	{
		#region メソッド
		/// <summary>
		/// 設定情報を読み込みます。
		/// </summary>
        /// <param name="id">設備ID</param>
        /// <param name="equipmentType">設備種別</param>
		/// <param name="version">ソフトウェアバージョン</param>
        void Load(int id, EquipmentType equipmentType, string version);
        /// <summary>
        /// Overload of Load that also takes a connection string; each equipment implementation
        /// decides how to use it.
        /// </summary>
        void Load(int id, EquipmentType equipmentType, string version,string connection);

		/// <summary>
		/// ログオン成功直後の処理を行います。
		/// </summary>
		/// <param name="allFrameRate">画像最大転送レート</param> 
        void AfterLogOn(int allFrameRate);
		
		/// <summary>
		/// ActiveXコントロールを生成します。
		/// </summary>
		/// <param name="cameraId">カメラID</param>
		/// <param name="type">描画領域の種類</param>
		/// <returns>ActiveXコントロール</returns>
		IVideoActiveX NewVideoActiveX(int cameraId, string type);
		
		/// <summary>
		/// 生成したActiveXコントロールに対して、
		/// イベントの割り当てを解除します。
		/// </summary>
		/// <param name="activeX"></param>
		/// <param name="cameraId"></param>
		void DeleteActiveXEvent(IVideoActiveX activeX, int cameraId);

		/// <summary>
		/// 生成したActiveXコントロールに対して、
		/// イベントを割り当てます。
		/// </summary>
		/// <param name="activeX"></param>
		/// <param name="cameraId"></param>
		void AddActiveXEvent(IVideoActiveX activeX, int cameraId);

		/// <summary>
		/// 指定したコマンド情報の詳細情報を取得します。
		/// </summary>
		/// <param name="name">コマンド名</param>
		/// <param name="queryParameter">問合せ情報</param>
		/// <returns>指定したコマンド情報の詳細情報</returns>
		CommandInfo QueryCommand(string name, IQueryParameter queryParameter);

		/// <summary>
		/// 指定したコマンド情報を取得します。
		/// </summary>
		/// <param name="name">コマンド名</param>
		/// <param name="additionalInfo">付加情報</param>
		/// <returns>指定したコマンド情報</returns>
		string GetInfo(string name, object additionalInfo);

		/// <summary>
		/// 指定したコマンド情報の詳細情報を取得します。
		/// </summary>
		/// <param name="name">コマンド名</param>
		/// <param name="queryParameter">問合せ情報</param>
		/// <returns>指定したコマンド情報の詳細情報</returns>
		bool IsQueryCommand(string name, IQueryParameter queryParameter);
		#endregion	 
	}
	#endregion
}
