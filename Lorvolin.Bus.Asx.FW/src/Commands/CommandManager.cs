/*
 * Loads command definitions from an XML file into two lookup tables and answers queries against
 * them. CommandManager is a single, lazily created instance whose constructor calls Load. Load
 * reads each command_category element, and for every command element inside it, adds the command
 * name to that category's list. It also records a CommandItem holding the category, the equipment
 * flag and a CommandType built from the element. QueryCommand looks up that item and either
 * forwards to EquipmentManager for the given or parent equipment, or creates the command directly.
 * CommandCategory wraps a category name that compares and converts like a string, with a caption
 * that resources can replace.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.Equipments;

namespace Lorvolin.Bus.Asx.FW.Commands
{
    /// <summary>
    ///  コマンド機器フラグ
    /// </summary>
    public enum EquipmentFlg
    {
        /// <summary>
        /// 機器対応
        /// </summary>
        USE_EQUIPMENT,
        /// <summary>
        /// 親機器対応
        /// </summary>
        USE_PARENT_EQUIPMENT,
        /// <summary>
        /// 非機器対応
        /// </summary>
        NOT_USE_EQUIPMENT,
    };

    /// <summary>
    /// コマンドカテゴリ名を格納し、文字列のような操作を行う
    /// 例：string hoge = new コマンドカテゴリ("name")
    /// のようにしてみれば格納され
    /// string huwa = hoge + "_suffix";
    /// としてみれば"name_suffix"となるといった感じである
    /// 
    /// カテゴリだからといって上位・下位関係があるわけではないので注意
    /// </summary>
    public class CommandCategory
    {
        private string _commandCategoryName;
        private string _caption;


        /// <summary>
        /// Internal, so instances come from CommandManager.GetCommandCategoryList, which passes
        /// dictionary keys; the caption equals the name until GetCaptionFromResource replaces it.
        /// </summary>
        internal CommandCategory(string commandCategoryName)
        {
            _commandCategoryName = commandCategoryName;
            _caption = _commandCategoryName;
        }

        /// <summary>
        /// カテゴリ名を文字列でもらう
        /// </summary>
        public string CommandCategoryName
        {
            get
            {
                return _commandCategoryName;
            }
        }

        /// <summary>
        /// 表示名を文字列でもらう
        /// </summary>
        public string Caption
        {
            get
            {
                return _caption;
            }
        }

        /// <summary>
        /// 文字列化する際に呼ばれる。
        /// </summary>
        /// <returns>カテゴリ名を返す</returns>
        public override string ToString()
        {
            return _commandCategoryName;
        }

        /// <summary>
        /// カテゴリ名に対応する表示文字列をリソースから取得する
        /// </summary>
        /// <param name="resourceManager"></param>
        public void GetCaptionFromResource(System.Resources.ResourceManager resourceManager)
        {
            if (resourceManager != null)
            {
                // ResourceManager.GetString returns null when no resource has this name, so
                // Caption can become null after this call.
                _caption = resourceManager.GetString(_commandCategoryName);
            }
            else
            {
                throw new System.ArgumentNullException("resourceManager");
            }
        }

        /// <summary>
        /// オブジェクトが等しいかどうか調べる
        /// 正確にはカテゴリ名が等しいかどうか調べる
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                // Accepts either another CommandCategory or a plain string and compares their
                // ToString results, so a category named "a" equals the string "a"; any other type
                // gives false, while null throws instead of returning false.
                if (obj is CommandCategory || obj is string)
                {
                    return (obj.ToString() == ToString());
                }
                return false;
            }
            throw new System.ArgumentNullException("obj");
        }

        /// <summary>
        /// ハッシュ値を返す。このとき、カテゴリ名のハッシュ値を返している
        /// </summary>
        /// <returns>カテゴリ名のハッシュ値を返している</returns>
        public override int GetHashCode()
        {
            // Hashing the name keeps this consistent with Equals, and gives a category the same
            // hash as its name string.
            return _commandCategoryName.GetHashCode();
        }

        /// <summary>
        /// 文字列への暗黙の変換演算子
        /// </summary>
        /// <param name="cc"></param>
        /// <returns></returns>
        public static implicit operator string(CommandCategory cc)
        {
            // A null category throws here rather than converting to a null string.
            if (cc != null)
            {
                return cc.CommandCategoryName;
            }
            throw new System.ArgumentNullException("cc");
        }
    }

    /// <summary>
    /// コマンドの情報を保持するクラス。
    /// CommandManagerクラスが保持するディクショナリの値として
    /// 使われている。
    /// </summary>
    internal class CommandItem
    {
        private string _categoryName;
        private EquipmentFlg _equipmentFlg;
        /// <summary>
        /// Built from the command's XML element in CommandManager.Load; QueryCommand calls its
        /// NewCommand for commands not bound to equipment.
        /// </summary>
        private CommandType _commandType;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="categoryName">カテゴリ名</param>
        /// <param name="equipmentFlg">機器対応フラグ</param>
        /// <param name="commandType">コマンドの型を格納するCommandTypeクラス</param>
        public CommandItem(string categoryName, EquipmentFlg equipmentFlg, CommandType commandType)
        {
            _categoryName = categoryName;
            _equipmentFlg = equipmentFlg;
            _commandType = commandType;
        }

        /// <summary>
        /// カテゴリ名を返す。
        /// </summary>
        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
        }

        /// <summary>
        /// 機器対応フラグ
        /// </summary>
        public EquipmentFlg EquipmentFlg
        {
            get
            {
                return _equipmentFlg;
            }
        }

        /// <summary>
        /// コマンドの型クラス。
        /// </summary>
        public CommandType CommandType
        {
            get
            {
                return _commandType;
            }
        }
    }

    /// <summary>
    /// コマンドカテゴリとコマンドの管理を行うクラス。
    /// XMLにあるコマンドカテゴリ、コマンド情報を読み込んで
    /// 保持している。
    /// インスタンスは一つしか作らない。
    /// </summary>
    public class CommandManager
    {
        private XmlDocument _reader;
        /// <summary>
        /// Maps each category name to its command names, in the order Load met them in the file.
        /// </summary>
        private Dictionary<string, Collection<string>> _commandCategories;
        /// <summary>
        /// Maps each command name to its item; command names must be unique across all categories,
        /// because Load adds them with Dictionary.Add.
        /// </summary>
        private Dictionary<string, CommandItem> _commands;
        /// <summary>
        /// Lock object used only while creating the single instance.
        /// </summary>
        private static object _syncRoot = new object();
        private static CommandManager _commandManager;
        /// <summary>
        /// Static and read by each Load call; by default it is commands.xml under the application
        /// XML directory.
        /// </summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + "\\commands.xml";

        /// <summary>
        /// コンストラクタ。XMLのロードを行う。
        /// </summary>
        private CommandManager()
        {
            Load();
        }

        /// <summary>
        /// CommandManagerインスタンスを取得するプロパティ
        /// </summary>
        public static CommandManager Instance
        {
            get
            {
                // Double-checked creation: the unlocked test skips the lock once an instance
                // exists, and the test inside the lock stops two threads that both saw null from
                // each building one.
                if (_commandManager == null)
                {
                    lock (_syncRoot)
                    {
                        if (_commandManager == null)
                        {
                            _commandManager = new CommandManager();
                        }
                    }
                }

                return _commandManager;
            }
        }

        /// <summary>
        /// コマンドXMLのパスを取得する。
        /// </summary>
        public static string XmlPathName
        {
            get
            {
                return _fileName;
            }

            set
            {
                // Only later Load calls use the new path; an instance already created keeps its
                // data until Load runs again, so set this before first reading Instance.
                _fileName = value;
            }
        }


        /// <summary>
        /// XMLからカテゴリ、コマンドのロードを行い、ディクショナリへ格納を行う。
        /// </summary>
        public void Load()
        {
            // Both tables are replaced before the file is read, so if loading or parsing throws,
            // the manager is left with empty or partly filled tables.
            _commandCategories = new Dictionary<string, Collection<string>>();
            _commands = new Dictionary<string, CommandItem>();
            // XMLの読み込み
            _reader = new XmlDocument();
            // With no resolver, external DTDs and entities that the file references are not
            // fetched.
            _reader.XmlResolver = null;

            _reader.Load(_fileName);

            XmlDocument cloned = (XmlDocument)_reader.Clone();

            // GetElementsByTagName searches the whole document, so categories are found at any
            // depth.
            XmlNodeList commandCategoryNodeList = cloned.GetElementsByTagName("command_category");

            for (int i = 0; i < commandCategoryNodeList.Count; i++)
            {
                XmlElement commandCategoryNode = (XmlElement)commandCategoryNodeList.Item(i);

                string categoryName = commandCategoryNode.GetAttribute("name");
                Collection<string> commandCategoryList = new Collection<string>();

                // Returns every command descendant of this category element, not only its direct
                // children.
                XmlNodeList commandNodeList = commandCategoryNode.GetElementsByTagName("command");

                for (int j = 0; j < commandNodeList.Count; j++)
                {
                    XmlElement commandNode = (XmlElement)commandNodeList.Item(j);

                    string commandName = commandNode.GetAttribute("name");
                    commandCategoryList.Add(commandName);

                    // Anything other than the two recognised values, including a missing
                    // attribute, keeps NOT_USE_EQUIPMENT; for example
                    // equipment_flg="use_parent_equipment" gives USE_PARENT_EQUIPMENT.
                    EquipmentFlg equipmentFlg = EquipmentFlg.NOT_USE_EQUIPMENT;
                    string equipment_flg = commandNode.GetAttribute("equipment_flg");
                    if ("use_equipment".Equals(equipment_flg))
                    {
                        equipmentFlg = EquipmentFlg.USE_EQUIPMENT;
                    }
                    else if ("use_parent_equipment".Equals(equipment_flg))
                    {
                        equipmentFlg = EquipmentFlg.USE_PARENT_EQUIPMENT;
                    }

                    CommandType ct = new CommandType(commandNode);

                    CommandItem cmdItem = new CommandItem(categoryName, equipmentFlg, ct);

                    // Dictionary.Add throws ArgumentException when a command name appears twice
                    // anywhere in the file, even under different categories.
                    _commands.Add(commandName, cmdItem);
                }

                // A repeated category name also throws here, after its commands have already been
                // added to _commands.
                _commandCategories.Add(categoryName, commandCategoryList);
            }

        }

        /// <summary>
        /// コマンド名とパラメータでコマンドを問い合わせ、
        /// 結果をCommandInfoで返す
        /// 返されたCommandInfo::Propertyはnullが返ることもあるので要注意
        /// </summary>
        /// <param name="commandName"></param>
        /// <param name="queryCommandParameter"></param>
        /// <returns></returns>
        public CommandInfo QueryCommand(string commandName, QueryCommandParameter queryCommandParameter)
        {
            // Throws ArgumentNullException for a null name and ArgumentException for an unknown
            // one, before the parameter is looked at.
            CommandItem item = GetCommand(commandName);

            switch (item.EquipmentFlg)
            {
                case EquipmentFlg.USE_EQUIPMENT:
                case EquipmentFlg.USE_PARENT_EQUIPMENT:
                    {
                        // Both equipment-bound flags need a parameter with an EquipmentId; a
                        // missing parameter or ID throws ArgumentNullException.
                        if (queryCommandParameter != null)
                        {
                            if (queryCommandParameter.EquipmentId != null)
                            {
                                if (item.EquipmentFlg == EquipmentFlg.USE_EQUIPMENT)
                                {
                                    return EquipmentManager.Instance.QueryCommand(queryCommandParameter.EquipmentId.Value, commandName, queryCommandParameter.QueryParameter);
                                }

                                //機器からコマンドを検索する。
                                int equipmentId = EquipmentManager.GetParentEquipmentId(queryCommandParameter.EquipmentId.Value);

                                // For USE_PARENT_EQUIPMENT the given ID is first mapped to its
                                // parent, so the command is queried on the parent equipment rather
                                // than the one passed in.
                                return EquipmentManager.Instance.QueryCommand(equipmentId, commandName, queryCommandParameter.QueryParameter);
                            }
                            throw new System.ArgumentNullException("queryCommandParameter.EquipmentId");
                        }
                        throw new System.ArgumentNullException("queryCommandParameter");
                    }

                default:
                    {
                        // Commands not bound to equipment get a new instance on every call and
                        // always report Ok; here the parameter is not used and may be null.
                        ICommand command = item.CommandType.NewCommand();

                        return new CommandInfo(CommandStatus.Ok, command, null);
                    }
            }
        }


        /// <summary>
        /// カテゴリのコレクションを返す。
        /// </summary>
        /// <returns></returns>
        public Collection<CommandCategory> GetCommandCategoryList()
        {
            Collection<CommandCategory> list = new Collection<CommandCategory>();

            // New CommandCategory objects are created on each call, so captions loaded into an
            // earlier list are not carried over.
            foreach (string key in _commandCategories.Keys)
            {
                CommandCategory commandCategory = new CommandCategory(key);
                list.Add(commandCategory);
            }

            return list;
        }

        /// <summary>
        /// 引数で指定された名前のカテゴリに含まれるコマンドのコレクションを返す。
        /// </summary>
        /// <param name="commandCategoryName">カテゴリの名前</param>
        /// <returns></returns>
        public Collection<string> GetCommandList(string commandCategoryName)
        {
            if (commandCategoryName != null)
            {
                if (_commandCategories.ContainsKey(commandCategoryName))
                {
                    // Returns the stored collection itself, so changes the caller makes alter the
                    // manager's category list.
                    return _commandCategories[commandCategoryName];
                }
                throw new System.ArgumentException("コマンドカテゴリ名:" + commandCategoryName + "は登録されていない");
            }
            throw new System.ArgumentNullException("commandCategoryName");
        }

        /// <summary>
        /// 引数で渡されたコマンド名のカテゴリ名を返す
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public string GetCategoryName(string commandName)
        {
            if (commandName != null)
            {
                if (_commands.ContainsKey(commandName))
                {
                    return _commands[commandName].CategoryName;
                }
                throw new System.ArgumentException("コマンド名:" + commandName + "は登録されていない");
            }
            throw new System.ArgumentNullException("commandName");
        }

        /// <summary>
        /// 引数で渡されたコマンド名のCommandItemを返す
        /// CommandItemはここからしか取り出せないことに注意
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        private CommandItem GetCommand(string commandName)
        {
            // Same checks as GetCategoryName: null throws ArgumentNullException, and an
            // unregistered name throws ArgumentException.
            if (commandName != null)
            {
                if (_commands.ContainsKey(commandName))
                {
                    return _commands[commandName];
                }
                throw new System.ArgumentException("コマンド名:" + commandName + "は登録されていない");
            }
            throw new System.ArgumentNullException("commandName");
        }
    }
}
