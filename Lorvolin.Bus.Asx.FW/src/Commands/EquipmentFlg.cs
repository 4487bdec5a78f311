namespace Lorvolin.Bus.Asx.FW.Commands
{
    /// <summary>
    /// URL生成メソッドの引数に設定する、
    /// カメラの設備IDをURLに組込むか判別するフラグを表す列挙型
    /// </summary>
	enum EquipmentFlg
	{
        /// <summary>カメラの設備を意識しないCGIを作成</summary>
        NOT_USE_EQUIPMENT = 0,
        /// <summary>カメラの設備を用いたCGIを作成</summary>
        USE_EQUIPMENT = 1,
        /// <summary>カメラの親の設備を用いたCGIを作成</summary> 
        USE_PARENT_EQUIPMENT = 2
	}
}
