namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// コマンドを表すインターフェースです。
    /// </summary>
    /// <remarks>Command classes are created by reflection from commands.xml and Equipments.xml; callers cast
    /// to the command's own interface.</remarks>
    public interface ICommand
    {
    }
}
