/*
 * Describes one command implementation by an assembly file name and a type name, both read from
 * attributes of an XML element, and creates instances of that type on demand. Each factory method
 * builds the assembly path by joining ConstantManager.GetAssemblyPath() and the file name with a
 * backslash. It then asks InstanceCreator.FromName for an object and returns it only if it
 * implements ICommand, throwing ArgumentException otherwise.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
  /// <summary>
  /// コマンド種別
  /// </summary>
  public class CommandType
  {
    #region finding

    //アセンブリ名
    private string _assembly;

    //型名
    private string _class;

    #endregion

    #region constructor

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="pathNavigate">XML要素</param>
    public CommandType(IXPathNavigable pathNavigate) {
      if (pathNavigate == null)
        throw new ArgumentNullException("pathNavigate");

      // The argument must be an XmlElement, or this cast throws InvalidCastException. A missing
      // attribute yields an empty string from GetAttribute.
      var element = (XmlElement)pathNavigate;
      this._assembly = element.GetAttribute("assembly");
      this._class = element.GetAttribute("class");
    }

    #endregion

    #region public method
    /// <summary>
    /// コマンドインスタンスを作成する
    /// </summary>
    /// <param name="equipment">IEquipment</param>
    /// <returns>ICommandインスタンス</returns>
    public ICommand NewCommand(IEquipment equipment) {
      var assemblyPath = ConstantManager.GetAssemblyPath() + "\\" + _assembly;
      var typeName = _class;
      // The equipment is passed as the single constructor argument, matched by the IEquipment
      // parameter type.
      var instance = InstanceCreator.FromName(assemblyPath, typeName, new Type[] { typeof(IEquipment) }, new Object[] { equipment });
      var command = instance as ICommand;
      if (command != null)
        return command;

      throw new ArgumentException("型:" + _class + "はICommandを継承していない");
    }

    /// <summary>
    /// コマンドインスタンスを作成する(コマンドタイプ指定版)
    /// </summary>
    /// <returns>ICommandインスタンス</returns>
    public ICommand NewTypeCommand() {
      var instance = InstanceCreator.FromName(ConstantManager.GetAssemblyPath() + "\\" + this._assembly, this._class);
       
      var command = instance as ICommand;
      if (command != null) {
        return command;
      }

      throw new ArgumentException("型:" + this._class + "はICommandを継承していない");
    }

    /// <summary>
    /// コマンドインスタンスを作成する(コマンドタイプ指定版)
    /// </summary>
    /// <returns>ICommandインスタンス</returns>
    public ICommand NewCommand()
    {
        // Same steps as NewTypeCommand: no constructor arguments are passed.
        var instance = InstanceCreator.FromName(ConstantManager.GetAssemblyPath() + "\\" + this._assembly, this._class);

        var command = instance as ICommand;
        if (command != null)
        {
            return command;
        }

        throw new ArgumentException("型:" + this._class + "はICommandを継承していない");
    }

    #endregion
  }
}
