namespace Lorvolin.Bus.Asx.FW.DateLib
{
	/// <summary>
	/// システム日付表記方法列挙
	/// </summary>
    public enum AsDateFormat{
        /// <summary>YYYY/MM/DD</summary>
        Yyyymmdd,
        /// <summary>MM/DD/YYYY</summary>
        Mmddyyyy,
        /// <summary>MM月/DD日/YYYY</summary>
        Mmmddyyyy,
        /// <summary>DD/MM/YYYY</summary>
        Ddmmyyyy,
        /// <summary>DD日/MM月/YYYY</summary>
        Ddmmmyyyy
    }
}
