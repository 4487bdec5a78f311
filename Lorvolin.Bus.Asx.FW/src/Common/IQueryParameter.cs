namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// コマンド問い合わせのパラメータを表すインターフェースです。
    /// </summary>
    public interface IQueryParameter
    {
    }
}
