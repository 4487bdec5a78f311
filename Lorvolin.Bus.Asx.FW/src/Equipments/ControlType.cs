/*
 * Reads a control's assembly file name and class name from an XML element, then creates an
 * instance of that class on request, looking for the assembly under the path returned by
 * ConstantManager.
 */
namespace Lorvolin.Bus.Asx.FW.Equipments {
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using Lorvolin.Bus.Asx.FW.Common;


    /// <summary>
    /// コントロール情報を保持するクラス
    /// </summary>
    public class ControlType {

        private string _assembly;
        private string _class;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pathNavigate">コントロール情報Navigatorオブジェクト</param>
        public ControlType(IXPathNavigable pathNavigate) {
            // The navigator must be an XmlElement, because any other implementation makes this
            // cast throw InvalidCastException.
            XmlElement element = (XmlElement)pathNavigate;
            this._assembly = element.GetAttribute("assembly");
            this._class =    element.GetAttribute("class"); 
        }

        /// <summary>
        /// インスタンスを生成するメソッド
        /// </summary>
        /// <returns>インスタンス</returns>
        public object NewControl() {
            // When InstanceCreator returns null, the creation is treated as failed and an
            // ArgumentException naming the class is thrown.
            object inatance = InstanceCreator.FromName(ConstantManager.GetAssemblyPath() + "\\" + this._assembly, this._class);
            if (inatance != null) {
                return inatance;
            }
            //コントロールの生成に失敗
            throw new ArgumentException("クラス名:" + this._class + "の生成に失敗");
        }
    }
}
