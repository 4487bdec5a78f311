using System;
using System.Collections.Generic;
using System.IO;
using A9EKM_SME_XT02;

namespace PersonRegist
{
    /// <summary>
    /// 起動オプション: the command line that the plug-in (CommonUtil.StartPersonRegist) starts PersonRegist.exe with.
    /// -a servers, -p ports, -k encrypted keys (comma separated, one per server), -n {server,node}, -d detail settings
    /// (CSV), -t face select list, -u image URL, -f image file in %TEMP%, -o result file, -i registered person,
    /// -e eye and lip positions, -r face rectangle, -x user, -z visitor registration, -s registration button,
    /// -g snapshot file. A value runs to the next option, so a user name may hold spaces.
    /// </summary>
    public class StartOptions
    {
        /// <summary>
        /// The settings of -d in the order the plug-in writes them (UCRegistFaceImage.setRegistProcessDetailOption),
        /// then the certificate check flag (four times). AlarmSensitivity comes scaled by 100, unlike the constant: it
        /// is left as the constant has it.
        /// </summary>
        private static readonly string[] DetailNames =
        {
            "DisplayFaceMaxNum", "FaceDetectMaxSize", "FaceExcessRegion", "FaceImageEvaluation", "EyeMove", "EyesDistance",
            "JpegRegist", "JpegQuality", "FaceFileSaveLoad", null, "MouseDisp", "FacePosDisp",
            "RegistFaceWidth", "RegistFaceHeight", "VaridityPeriodHours", "SimpleRegistSeach", "SimpleRegistEvaluation",
            "ShowSimpleRegistCamSetup"
        };

        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The value of an option ("-a"), "" for an option without value, null when it was not given.
        /// </summary>
        public string this[string option]
        {
            get { return values.TryGetValue(option, out string value) ? value : null; }
        }

        /// <summary>
        /// 画面区分 (UCRegistFaceImage.REGIST_CLASS): an image (-u, -f) is registered as shown, else picked from a file;
        /// a registered person (-i) gets faces added, else a new person is registered.
        /// </summary>
        public int ScreenClass
        {
            get
            {
                bool shown = this["-u"] != null || this["-f"] != null;
                bool add = this["-i"] != null;
                return shown ? (add ? 3 : 0) : (add ? 2 : 1);
            }
        }

        /// <summary>
        /// The image file of -f, which the plug-in leaves in the temporary folder.
        /// </summary>
        public string ImageFile
        {
            get { return this["-f"] == null ? null : Path.Combine(Path.GetTempPath(), this["-f"]); }
        }

        public static StartOptions Parse(string[] args)
        {
            var options = new StartOptions();
            string option = null;
            foreach (string arg in args)
            {
                if (arg.Length == 2 && arg[0] == '-' && char.IsLetter(arg[1]))
                {
                    option = arg;
                    options.values[option] = "";
                }
                else if (option != null)
                {
                    options.values[option] = options.values[option].Length == 0 ? arg : options.values[option] + " " + arg;
                }
            }
            return options;
        }

        /// <summary>
        /// Puts the options where the code reads them: each server in XmlConfig (server ids from 1, in the given
        /// order) with its key decrypted as the plug-in encrypted it, the first server as broker and for the check
        /// key, the detail settings over the constants, the certificate check flag, the user and the categories the
        /// plug-in handed over.
        /// </summary>
        public void Apply()
        {
            string[] servers = Split(this["-a"]);
            string[] ports = Split(this["-p"]);
            string[] keys = Split(this["-k"]);
            string[] node = Split((this["-n"] ?? "").Trim('{', '}'));
            string passphrase = string.Empty;
            AE9K.selpc(1, ref passphrase);
            for (int i = 0; i < servers.Length; i++)
            {
                var info = new XmlConfig.ServerInfo(servers[i], ports[i], (i + 1).ToString());
                info.EncryptionKey = i < keys.Length ? CryptgraphyAES.Decrypt(keys[i], passphrase) : null;
                if (node.Length == 2 && node[0] == servers[i])
                {
                    info.FMNodeList = new List<string> { node[1] };
                }
                XmlConfig.SetServer(info);
            }
            if (servers.Length > 0)
            {
                XmlConfig.SetBrokerNode(servers[0], ports[0]);
                JsonUtil.SetCheckKey(servers[0]);
            }

            string[] detail = Split(this["-d"]);
            Dictionary<string, string> constants = XmlConfig.GetConstantsDic();
            for (int i = 0; i < detail.Length && i < DetailNames.Length; i++)
            {
                if (DetailNames[i] != null)
                {
                    constants[DetailNames[i]] = detail[i];
                }
            }
            if (detail.Length > DetailNames.Length)
            {
                CommonUtil.SettingNotifyItem.IsCertValidation = detail[DetailNames.Length] == "1";
            }

            CommonUtil.OperationUserName = this["-x"];
            CommonUtil.GetCategoryFile();
        }

        private static string[] Split(string value)
        {
            return string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
        }
    }
}
