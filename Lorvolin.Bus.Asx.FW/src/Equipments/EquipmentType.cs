/*
 * Reads one equipment definition from an XML element and turns it into lookup tables for creating
 * equipment, controls and commands. The constructor reads the name, version, assembly and class
 * attributes. It then fills four dictionaries from the first controls, type, commands and
 * informations elements it finds, throwing on any duplicate key. After construction the object is
 * only read. NewEquipment creates the named class, NewControl, NewCommand and NewTypeCommand hand
 * off to the stored ControlType or CommandType, and GetInfo and TryGetInfo look up plain string
 * values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// 機器の型が定義してあるXMLファイルの型管理クラス.
    /// </summary>
    public class EquipmentType
    {
        /// <summary>機器のタイプ情報の情報名(ネゴする際に使用)</summary>
        public const string INFO_NAME_TYPE = "Type";
        /// <summary>情報の値.レコーダータイプ.</summary>
        public const string INFO_VALUE_TYPE_REC = "Recorder";
        /// <summary>情報の値.カメラタイプ.</summary>
        public const string INFO_VALUE_TYPE_CAM = "Camera";
        /// <summary>情報の値.エンコーダータイプ.</summary>
        public const string INFO_VALUE_TYPE_ENC = "Encoder";
        /// <summary>情報の値.デコーダータイプ.</summary>
        public const string INFO_VALUE_TYPE_DEC = "Decoder";
        /// <summary>情報の値.FM Serverタイプ.</summary>
        public const string INFO_VALUE_TYPE_FMS = "FMServer";
        /// <summary>情報の値.Network Micタイプ.</summary>
        public const string INFO_VALUE_TYPE_MIC = "NetworkMic";

        /// <summary>
        /// 情報の値.独立タイプの機器.<para />
        /// 例：NWカメラ/NWコンバ/NWエンコ/NWデコ.
        /// </summary>
        public const string INFO_NAME_INDEPENDENCE_TYPE = "IndependenceType";
        /// <summary>情報の値.独立タイプの機器.</summary>
        public const string INFO_VALUE_INDEPENDENCE_TYPE_INDEPENDENCE = "True";
        /// <summary>
        /// 情報の値.レコーダー配下の機器.<para />
        /// 例：RS-485カメラ.
        /// </summary>
        public const string INFO_VALUE_INDEPENDENCE_TYPE_UNDER_RECORDER = "False";

        /// <summary>
        /// GetAttribute returns an empty string for a missing attribute, so these four fields are
        /// empty rather than null when the XML omits them.
        /// </summary>
        private string _catalogName;
        private string _version;
        private string _assembly;
        private string _class;
        /// <summary>
        /// Keyed by each control element's type attribute and filled only by the constructor.
        /// </summary>
        private Dictionary<string, ControlType> _controls = new Dictionary<string, ControlType>();
        /// <summary>
        /// Normal commands keyed by name. They are kept apart from _typeCommands, so the same name
        /// can exist in both, and NewCommand and NewTypeCommand never see each other's entries.
        /// </summary>
        private Dictionary<string, CommandType> _commands = new Dictionary<string, CommandType>();
        /// <summary>
        /// Plain name/value strings from information elements. The INFO_NAME_* constants above can
        /// be passed to GetInfo, and the INFO_VALUE_* constants are values to compare the result
        /// against.
        /// </summary>
        private Dictionary<string, string> _infos = new Dictionary<string, string>();
        /// <summary>
        /// Commands from the type section, created through CommandType.NewTypeCommand, which takes
        /// no equipment.
        /// </summary>
        private Dictionary<string, CommandType> _typeCommands = new Dictionary<string, CommandType>();

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="pathNavigate">対象のXMLドキュメント</param>
        /// <exception cref="System.ArgumentNullException">引数にnullが入っている.</exception>
        public EquipmentType(IXPathNavigable pathNavigate)
        {
            // Null is rejected with ArgumentNullException before the cast below.
            if (pathNavigate == null) {
                throw (new ArgumentNullException("pathNavigate"));
            }

            // The argument must really be an XmlElement. Any other IXPathNavigable, such as an
            // XPathDocument, throws InvalidCastException here.
            XmlElement equipment = (XmlElement)pathNavigate;
            _catalogName = equipment.GetAttribute("name");
            _version = equipment.GetAttribute("version");
            _assembly = equipment.GetAttribute("assembly");
            _class = equipment.GetAttribute("class");
            // GetElementsByTagName searches all descendants, not just direct children, and returns
            // an empty list when nothing matches. A missing section therefore leaves the
            // dictionary empty. Only the first controls element is used; later ones are ignored.
            XmlNodeList controlNodeList = equipment.GetElementsByTagName("controls");
            if (controlNodeList != null && 0 < controlNodeList.Count) {
                XmlElement controlsElement = (XmlElement)controlNodeList[0];
                XmlNodeList controlElementList = controlsElement.GetElementsByTagName("control");
                if (controlElementList != null) {
                    for (int i = 0; i < controlElementList.Count; i++) {
                        XmlElement controlElement = (XmlElement)controlElementList.Item(i);
                        ControlType controlType = new ControlType(controlElement);
                        // A control without a type attribute is keyed by the empty string, so two
                        // such controls count as duplicates.
                        string type = controlElement.GetAttribute("type");
                        // A duplicate key aborts the whole constructor with ArgumentException, so
                        // no partly filled object reaches the caller.
                        if (_controls.ContainsKey(type)) {
                            throw (new ArgumentException("control type:" + type + "は重複している"));
                        }
                        _controls.Add(type, controlType);
                    }
                }
            }

            // TypeはCommandsタグの手前に記載する
            controlNodeList = equipment.GetElementsByTagName("type");
            // Only the first element named type is read here. This is the element tag, not the
            // type attribute of controls. Its command descendants go into _typeCommands, never
            // into _commands.
            if (controlNodeList != null && 0 < controlNodeList.Count) {
                XmlElement typesElement = (XmlElement)controlNodeList[0];
                XmlNodeList commandElementList = typesElement.GetElementsByTagName("command");
                if (commandElementList != null) {
                    for (int i = 0; i < commandElementList.Count; i++) {
                        XmlElement commandElement = (XmlElement)commandElementList.Item(i);
                        CommandType commandType = new CommandType(commandElement);
                        string name = commandElement.GetAttribute("name");
                        if (_typeCommands.ContainsKey(name)) {
                            throw (new ArgumentException("コマンド名:" + name + "は重複している"));
                        }
                        _typeCommands.Add(name, commandType);
                    }
                }
            }

            // The first commands element in document order supplies the normal commands.
            // Duplicates within it throw, but a name already used under type is accepted.
            controlNodeList = equipment.GetElementsByTagName("commands");
            if (controlNodeList != null && 0 < controlNodeList.Count) {
                XmlElement commandsElement = (XmlElement)controlNodeList[0];
                XmlNodeList commandElementList = commandsElement.GetElementsByTagName("command");
                if (commandElementList != null) {
                    for (int i = 0; i < commandElementList.Count; i++) {
                        XmlElement commandElement = (XmlElement)commandElementList.Item(i);
                        CommandType commandType = new CommandType(commandElement);
                        string name = commandElement.GetAttribute("name");
                        if (_commands.ContainsKey(name)) {
                            throw (new ArgumentException("コマンド名:" + name + "は重複している"));
                        }
                        _commands.Add(name, commandType);
                    }
                }
            }

            controlNodeList = equipment.GetElementsByTagName("informations");
            if (controlNodeList != null && 0 < controlNodeList.Count) {
                XmlElement informationsElement = (XmlElement)controlNodeList[0];
                XmlNodeList informationElementList = informationsElement.GetElementsByTagName("information");
                if (informationElementList != null) {
                    for (int i = 0; i < informationElementList.Count; i++) {
                        XmlElement informationElement = (XmlElement)informationElementList.Item(i);
                        // A missing value attribute is stored as an empty string, and a missing
                        // name becomes the empty-string key.
                        string name = informationElement.GetAttribute("name");
                        string value = informationElement.GetAttribute("value");
                        if (_infos.ContainsKey(name)) {
                            throw (new ArgumentException("情報名:" + name + "は重複している"));
                        }
                        _infos.Add(name, value);
                    }
                }
            }
        }

        /// <summary>
        /// カタログ上の名前(型名).
        /// </summary>
        public string CatalogName
        {
            get
            {
                return _catalogName;
            }
        }

        /// <summary>
        /// バージョン情報.
        /// </summary>
        public string Version
        {
            get
            {
                return _version;
            }
        }

        /// <summary>追加情報のプロパティ.</summary>
        public Dictionary<string, string> Infos
        {
            get
            {
                // Returns the internal dictionary itself, not a copy. Entries a caller adds or
                // removes are therefore seen by GetInfo and TryGetInfo.
                return _infos;
            }
        }

        /// <summary>
        /// IEquipment interfaceの機器を生成する.
        /// </summary>
        /// <returns>生成した機器のIEquipment.</returns>
        /// <exception cref="System.ArgumentException">クラス名がIEquipmentではない.</exception>
        public IEquipment NewEquipment()
        {
            // The path is GetAssemblyPath joined to the assembly attribute with a backslash. For
            // example, C:\App and Cam.dll give C:\App\Cam.dll. The as cast turns any object that
            // is not an IEquipment into null.
            IEquipment equipment = InstanceCreator.FromName(ConstantManager.GetAssemblyPath() + "\\" + _assembly, _class) as IEquipment;
            // A null result, whether the object is not an IEquipment or nothing was created, ends
            // in the ArgumentException below.
            if (equipment != null) {
                return equipment;
            }
                
            throw (new System.ArgumentException("クラス名：" + _class + "はIEquipmentを継承していない"));
        }

        /// <summary>
        /// 機器情報名より情報の値を取得する.
        /// </summary>
        /// <param name="name">機器情報名.</param>
        /// <returns>機器情報の値.</returns>
        /// <exception cref="System.ArgumentException">引数nameで登録されていない場合.</exception>
        public string GetInfo(string name)
        {
            // A null name makes ContainsKey throw ArgumentNullException. An unknown name throws
            // ArgumentException, so TryGetInfo suits cases where the entry may be absent.
            if (_infos.ContainsKey(name)) {
                return _infos[name];
            }

            throw (new ArgumentException("情報名：" + name + "は登録されていない"));
        }

        /// <summary>
        /// 機器情報の値を取得する.(例外無し).
        /// </summary>
        /// <param name="name">機器情報名.</param>
        /// <param name="value">機器情報の値.</param>
        /// <returns>true:取得成功<br />false:取得失敗（指定された情報無し）</returns>
        public bool TryGetInfo(string name, out string value)
        {
            // value is null whenever false is returned.
            value = null;

            if (_infos.ContainsKey(name)) {
                value = _infos[name];
                return true;
            }

            return false;
        }

        /// <summary>
        /// 対応するコントロールを生成する.
        /// </summary>
        /// <param name="type">コントロールのタイプ.</param>
        /// <returns>生成したコントロール.</returns>
        /// <exception cref="System.ArgumentException">typeで指定したコントロールが登録されてない.</exception>
        public object NewControl(string type)
        {
            // Unknown types throw ArgumentException. Controls have no Contains or Try method, so
            // the exception is the only signal of an unregistered type.
            if (_controls.ContainsKey(type)) {
                return _controls[type].NewControl();
            }

            throw (new ArgumentException("タイプ：" + type + "のActiveXは登録されていない"));
        }

        /// <summary>
        /// nameで指定されたコマンドを生成する.
        /// </summary>
        /// <param name="name">コマンド名.</param>
        /// <param name="equipment">該当コマンドの実行を指示する機器.type commandの場合はnullで良い.</param>
        /// <returns>生成したコマンド.</returns>
        /// <exception cref="System.ArgumentException">nameで指定したコマンドが実装されていない.</exception>
        public ICommand NewCommand(string name, IEquipment equipment)
        {
            // equipment is handed unchanged to CommandType.NewCommand. Checking
            // ContainsCommandName first avoids the exception for unknown names.
            if (_commands.ContainsKey(name)) {
                return _commands[name].NewCommand(equipment);
            }
                
            throw (new ArgumentException("コマンド名：" + name + "のコマンドは実装されていない"));
        }

        /// <summary>
        /// 型情報コマンドを生成する.
        /// </summary>
        /// <param name="name">コマンド名.</param>
        /// <returns>生成したコマンド.</returns>
        /// <exception cref="System.ArgumentException">nameで指定した型情報コマンドが実装されていない.</exception>
        public ICommand NewTypeCommand(string name)
        {
            // Looks only in _typeCommands, so a name present only in the commands section still
            // throws here.
            if (_typeCommands.ContainsKey(name)) {
                return _typeCommands[name].NewTypeCommand();
            }

            throw (new ArgumentException("型毎のコマンド名：" + name + "のコマンドは実装されていない"));
        }

        /// <summary>
        /// 指定したコマンドが存在するかを確認する.
        /// </summary>
        /// <param name="name">コマンド名.</param>
        /// <returns>true:存在する<br />false:存在しない</returns>
        public bool ContainsCommandName(string name)
        {
            // Checks only _commands. ContainsTypeCommandName covers the type section.
            return _commands.ContainsKey(name);
        }

        /// <summary>
        /// 指定した型情報コマンドが存在するかを確認する.
        /// </summary>
        /// <param name="name">コマンド名.</param>
        /// <returns>true:存在する<br />false:存在しない</returns>
        public bool ContainsTypeCommandName(string name)
        {
            return _typeCommands.ContainsKey(name);
        }
    }
}
