/*
 * Lists the optional functions that a licence can enable.
 */
namespace Lorvolin.Bus.Asx.FW.Common.LicenceKeyManage
{
    /// <summary>
    /// ライセンスで有効になるオプション機能です。
    /// </summary>
    public enum OptionFunction
    {
        Reporting,
        FaceSearch,
        MultiPicture
    }
}
