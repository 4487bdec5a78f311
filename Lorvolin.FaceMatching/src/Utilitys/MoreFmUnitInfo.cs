using System;

namespace Lorvolin.FaceMatching.Utilitys
{
	/// <summary>
	/// M1Hソフト用FMユニット情報
	/// </summary>
	public class MoreFmUnitInfo
	{
		#region プロパティ
		/// <summary>
		/// 暗号化フラグ
		/// </summary>
		public Boolean NeedEncrypt { get; set; }
		/// <summary>
		/// 動作モード
		/// </summary>
		public String OperationMode { get; set; }
		/// <summary>
		/// FMサーバーバージョン
		/// </summary>
		public String ServerVersion { get; set; }
		/// <summary>
		/// インタフェースバージョン
		/// </summary>
		public int InterfaceVersion { get; set; }
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MoreFmUnitInfo()
		{
			// Defaults ensure a fresh instance never exposes null version or mode strings.
			this.NeedEncrypt = false;
			this.OperationMode = string.Empty;
			this.ServerVersion = string.Empty;
			// Interface version starts at zero until a unit reports one; callers comparing
			// versions see zero first.
			this.InterfaceVersion = 0;
		}
		#endregion
	}
}
