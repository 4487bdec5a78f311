/*
 * Dialog code-behind that adds or edits one face-matching server entry in the role's
 * configuration. The caller passes in the sorted server and category lists, the index of the entry
 * being edited (-1 for a new entry) and two flags, and the constructor fills the fields from that
 * entry. Check must succeed before export: it validates the inputs, queries the server for its
 * interface version, derives model, version and mode into the Disp* fields, rejects model
 * combinations that clash with other entries, and verifies any encryption key. Save then writes
 * the entry into the shared list and serializes the whole list into the role's
 * SpecificConfiguration inside an SDK transaction. Any edit to the server fields disables export
 * until Check passes again.
 */
using A9EKM_SME_XT02;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// ConfigPageSaveWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfigPageSaveWindow
    {
        /// <summary>
        /// Model names that GetASFModelByIFVer returns and that CheckCanRegister compares against
        /// each entry's ServerModel.
        /// </summary>
        private const string MODELTYPE_ASF900 = "ASF900";
        private const string MODELTYPE_ASF950 = "ASF950";
        /// <summary>
        /// Server entries keyed by server ID; the constructor replaces this with the caller's list
        /// object, so Save's changes to it are seen by the caller.
        /// </summary>
        private SortedList<int, FaceMatchingConfigDetailV4> m_sortList = new SortedList<int, FaceMatchingConfigDetailV4>();

        //Genetecロール
        private Role m_roleEntity;

        //アプリケーション
        private Workspace m_workspace;

        /// <summary>
        /// Position, not key, of the edited entry in m_sortList, or -1 when a new entry is added;
        /// the constructor, CheckCanRegister and Save index Values and Keys by it.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Category list that Save passes to ExecSyncCategory and serializes next to the servers.
        /// </summary>
        private SortedList<int, FaceCategoryDetail> m_sortCateList = new SortedList<int, FaceCategoryDetail>();
        /// <summary>
        /// Saved to the XML as "1" or "0"; Save replaces it with the result of ExecSyncCategory
        /// before serializing.
        /// </summary>
        private bool m_SyncCategoryToASF = false;
        /// <summary>
        /// Copied into the shared notify settings before each server query in Check, and saved as
        /// "1" or "0" in the XML.
        /// </summary>
        private bool m_CertValidation = false;

        //コンストラクタ
        public ConfigPageSaveWindow(Role roleEntity, Workspace workspace, SortedList<int, FaceMatchingConfigDetailV4> sortList, int index, SortedList<int, FaceCategoryDetail> sortCateList, bool syncCategoryToASF, bool certValidation)
        {
            InitializeComponent();

            m_roleEntity = roleEntity;
            m_workspace = workspace;
            // Kept in a shared static so later CommonUtil calls can see the operating user.
            CommonUtil.OperationUserName = workspace.Sdk.LoggedUser.Name;
            m_sortList = sortList;
            selectedIndex = index;
            m_sortCateList = sortCateList;
            m_SyncCategoryToASF = syncCategoryToASF;
            m_CertValidation = certValidation;

            // The optional fields start hidden; they are shown below only if the edited entry
            // already has values, and Check shows or hides them again from what the server
            // reports.
            this.KnowWhoServerNameLabel.Visibility = Visibility.Hidden;
            this.KnowWhoServerName.Visibility = Visibility.Hidden;
            this.EncryptionKeyTextBoxLabel.Visibility = Visibility.Hidden;
            this.EncryptionKeyTextBox.Visibility = Visibility.Hidden;

            // Values[selectedIndex] reads by position in key order, so for keys 3, 7 and 9 an
            // index of 1 reads the entry with key 7.
            if (selectedIndex != -1 && m_sortList.Count > 0)
            {
                ServerIPAddress1.Text = m_sortList.Values[selectedIndex].ServerIPAddress;
                ServerPort1.Text = m_sortList.Values[selectedIndex].ServerPort;
                ServerName1.Text = m_sortList.Values[selectedIndex].ServerName;
                KnowWhoServerName.Text = m_sortList.Values[selectedIndex].KnowWhoServerName;

                if (!string.IsNullOrEmpty(KnowWhoServerName.Text))
                {
                    KnowWhoServerNameLabel.Visibility = Visibility.Visible;
                    KnowWhoServerName.Visibility = Visibility.Visible;
                }

                //暗号鍵
                string serverEncryptionKey = m_sortList.Values[selectedIndex].ServerEncryptionKey;
                // The stored key is encrypted; AE9K.selpc fills text by reference and that text is
                // the key given to CryptgraphyAES.Decrypt. An empty stored value skips decryption
                // and leaves the box empty.
                if (!string.IsNullOrEmpty(serverEncryptionKey))
                {
                    int row = 0;
                    string text = "";
                    AE9K.selpc(row, ref text);
                    serverEncryptionKey = CryptgraphyAES.Decrypt(serverEncryptionKey, text);
                }
                EncryptionKeyTextBox.Password = serverEncryptionKey;

                if (string.IsNullOrEmpty(EncryptionKeyTextBox.Password))
                {
                    EncryptionKeyTextBoxLabel.Visibility = Visibility.Hidden;
                    EncryptionKeyTextBox.Visibility = Visibility.Hidden;
                }
                else
                {
                    EncryptionKeyTextBoxLabel.Visibility = Visibility.Visible;
                    EncryptionKeyTextBox.Visibility = Visibility.Visible;
                }
            }
        }

        //全ロール用OK時処理
        private void ExportClicked(object sender, RoutedEventArgs e)
        {
            // Export is enabled only after a successful Check, so Save relies on the Disp* fields
            // that Check left.
            Save();
        }

        //キャンセル時処理
        private void CancleClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The result of Check is discarded here; its outcome shows only through the status label,
        /// dialogs and the export button.
        /// </summary>
        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            Check();
        }

        /// <summary>
        /// Set around text changes made by Check itself, so the TextChanged handlers below do not
        /// disable export for them.
        /// </summary>
        private bool changeByCode = false;
        /// <summary>
        /// Any user edit to a server field makes the last check stale, so export stays disabled
        /// until Check runs again and succeeds.
        /// </summary>
        private void ServerInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!changeByCode)
                this.exportButton.IsEnabled = false;
        }

        private void EncryptionKeyTextBox_PWTextChanged(object sender, EventArgs e)
        {
            if (!changeByCode)
                this.exportButton.IsEnabled = false;
        }

        /// <summary>
        /// Returns false when input validation, the server query, the KnowWho name length, the
        /// registration rules or the key format fail. It returns true when the server rejects the
        /// encryption key but leaves export disabled then, so the button state, not the return
        /// value, decides whether Save can run.
        /// </summary>
        private bool Check()
        {
            // 情報取得
            exportButton.IsEnabled = false;
            labelStatus.Text = "";

            // 入力情報チェック
            if (false == checkInputInfo(ServerIPAddress1.Text, ServerPort1.Text, ServerName1.Text))
            {
                return false;
            }

            // The certificate validation flag is applied to the SSL policy before the first
            // request to the server.
            CommonUtil.SettingNotifyItem.IsCertValidation = m_CertValidation;
            CertValidation.Instanse.UpdateSslPlocyMode();

            int ifVer = 0;
            try
            {
                // Any exception leaves ifVer at 0, which falls to the generic failure text below.
                ifVer = CommonUtil.CheckServerAuthAndGetVer(ServerIPAddress1.Text, ServerPort1.Text);
            }
            catch
            {
            }

            if (ifVer <= 0)
            {
                // -1 shows the certificate dialog; values below -1 are matched against three
                // configured error codes read with a default of 0; 0 and unmatched negative codes
                // only set the generic status text.
                if (ifVer == -1)
                {
                    labelStatus.Text = Properties.Resources.STR_09_037;

                    string cert_text = Properties.Resources.STR_09_041;
                    string close_text = Properties.Resources.STR_01_045;
                    UCDialog dialog = new UCDialog();
                    dialog.AddMessage(cert_text, false);
                    dialog.SetBtnName(close_text);
                    dialog.ExcIconVisibility(Visibility.Visible);
                    dialog.ShowDialog();
                    return false;
                }
                else if (ifVer < -1)
                {
                    string cert_text = string.Empty;
                    string cert_text_s = string.Empty;

                    if (ifVer == CommonUtil.GetInt(FaceMatchingConst.REG_FACE_CERTIFICATION_ERROS, 0))
                    {
                        cert_text = Properties.Resources.STR_FAILED_FOR_RESULT_CERTIFICATE;
                        cert_text_s = Properties.Resources.STR_FAILED_FOR_RESULT_CERTIFICATE_S;
                    }
                    else if (ifVer == CommonUtil.GetInt(FaceMatchingConst.REG_FACE_EXPIRED_DATE, 0))
                    {
                        cert_text = Properties.Resources.STR_FAILED_FOR_RESULT_CERTIFICATE_EXPIRED_DATE;
                        cert_text_s = Properties.Resources.STR_FAILED_FOR_RESULT_CERTIFICATE_EXPIRED_DATE_S;
                    }
                    else if (ifVer == CommonUtil.GetInt(FaceMatchingConst.REG_FACE_NAME_MISMATCH, 0))
                    {
                        cert_text = Properties.Resources.STR_FAILED_FOR_RESULT_CERTIFICATE_NAME_MISMATCH;
                        cert_text_s = Properties.Resources.STR_FAILED_FOR_RESULT_CERTIFICATE_NAME_MISMATCH_S;
                    }

                    if (!string.IsNullOrEmpty(cert_text))
                    {
                        labelStatus.Text = cert_text_s;

                        string close_text = Properties.Resources.STR_01_045;
                        UCDialog dialog = new UCDialog();
                        dialog.AddMessage(cert_text, false);
                        dialog.SetBtnName(close_text);
                        dialog.ExcIconVisibility(Visibility.Visible);
                        dialog.ShowDialog();
                        return false;
                    }
                    else
                    {
                        labelStatus.Text = Properties.Resources.STR_09_037;
                        return false;
                    }
                }
                else
                {
                    labelStatus.Text = Properties.Resources.STR_09_037;
                    return false;
                }
            }

            // Stored before the version and registration queries; CheckCanRegister saves and
            // restores this same field around its own calls to those helpers.
            CommonUtil.SettingNotifyItem.FMUnitVersion = ifVer;

            labelStatus.Text = Properties.Resources.STR_09_036;
            this.DispServerModel = string.Empty;
            this.DispOperationMode = string.Empty;
            this.DispServerVersion = string.Empty;

            bool unReged = false;
            // Version string and registration state are queried only from interface version 500
            // on; below that DispServerVersion stays empty.
            if (ifVer >= 500)
            {
                this.DispServerVersion = CommonUtil.GetASFServerVersion(ServerIPAddress1.Text, ServerPort1.Text);
                unReged = CommonUtil.GetServerUnRegistered(ServerIPAddress1.Text, ServerPort1.Text);
            }
            // Example: ifVer 610 with the server reporting unregistered gives ASF950 and mode "1";
            // ifVer 450 gives ASF900 and an empty mode.
            this.DispServerModel = this.GetASFModelByIFVer(ifVer);
            this.DispOperationMode = this.GetASFOperationMode(ifVer, unReged);
            this.DisplayModelVersionMode();

            // SHA-256 is chosen only when the converted server version is 200 or more and the mode
            // is "1", which needs ifVer 600 or more; every other case, including the empty version
            // below 500, uses MD5.
            if (CommonUtil._versionStringToInt(this.DispServerVersion) >= 200 &&
                this.DispOperationMode == "1")        //1:モードA
            {
                CommonUtil.EncryptHashType = CommonUtil.EHASHTYPE.E_SHA256;
            }
            else
            { 
                CommonUtil.EncryptHashType = CommonUtil.EHASHTYPE.E_MD5;
            }


            bool peopleServer = false;
            // People-server support is asked only from interface version 300 on; otherwise the
            // KnowWho field is hidden and cleared.
            if (ifVer >= 300)
            {
                peopleServer = CommonUtil.GetPeopleServerSupport(ServerIPAddress1.Text, ServerPort1.Text);
            }
            if (peopleServer)
            {
                this.KnowWhoServerNameLabel.Visibility = Visibility.Visible;
                this.KnowWhoServerName.Visibility = Visibility.Visible;
                // An empty KnowWho name is filled with a default resource text, set under
                // changeByCode so the export button is not disabled by it.
                if (string.IsNullOrEmpty(this.KnowWhoServerName.Text))
                {
                    changeByCode = true;
                    KnowWhoServerName.Text = Properties.Resources.STR_09_112;
                    changeByCode = false;
                }
                // The KnowWho name is limited to 32 characters; 33 or more shows a dialog, focuses
                // the field and returns false with export still disabled.
                int knowWhoServerNameMaxLength = 32;
                if (KnowWhoServerName.Text.Length > knowWhoServerNameMaxLength)
                {
                    string info = string.Format(Properties.Resources.STR_09_040, knowWhoServerNameMaxLength);
                    string dialog_exit = Properties.Resources.STR_01_045;

                    UCDialog dialog = new UCDialog();
                    dialog.AddMessage(info, false);
                    dialog.SetBtnName(dialog_exit);
                    dialog.ExcIconVisibility(Visibility.Visible);
                    dialog.ShowDialog();
                    KnowWhoServerName.Focus();
                    return false;
                }
            }
            else
            {
                this.KnowWhoServerNameLabel.Visibility = Visibility.Hidden;
                this.KnowWhoServerName.Visibility = Visibility.Hidden;
                changeByCode = true;
                KnowWhoServerName.Text = string.Empty;
                changeByCode = false;
            }

            // Registration rules run only after model and mode are known, because CheckCanRegister
            // compares DispServerModel and DispOperationMode with the other entries.
            if (false == CheckCanRegister())
            {
                return false;
            }

            // Servers below interface 500 take no encryption key, so any typed key is cleared and
            // export is enabled at once.
            if (ifVer < 500)
            {
                // 暗号鍵非表示
                changeByCode = true;
                this.EncryptionKeyTextBox.Password = "";
                changeByCode = false;
                this.EncryptionKeyTextBox.Visibility = Visibility.Hidden;
                this.EncryptionKeyTextBoxLabel.Visibility = Visibility.Hidden;
                exportButton.IsEnabled = true;
                return true;
            }
            else
            {
                // 暗号化フラグ判別
                bool serverEncryptionValue = CommonUtil.GetServerEncryptionValue(ServerIPAddress1.Text, ServerPort1.Text);
                // When the server reports encryption off, the key is cleared and export enabled in
                // the same way.
                if (false == serverEncryptionValue)
                {
                    changeByCode = true;
                    this.EncryptionKeyTextBox.Password = "";
                    changeByCode = false;
                    this.EncryptionKeyTextBox.Visibility = Visibility.Hidden;
                    this.EncryptionKeyTextBoxLabel.Visibility = Visibility.Hidden;
                    exportButton.IsEnabled = true;
                    return true;
                }

                // 暗号鍵表示
                this.EncryptionKeyTextBox.Visibility = Visibility.Visible;
                this.EncryptionKeyTextBoxLabel.Visibility = Visibility.Visible;
                // The format is checked locally first, so an ill-formed key is never sent to
                // CheckEncryptionKey.
                if (false == CheckInputEncryptionKey(EncryptionKeyTextBox.Password))
                {
                    string cert_text = Properties.Resources.STR_09_039;
                    string close_text = Properties.Resources.STR_01_045;
                    UCDialog dialog = new UCDialog();
                    dialog.AddMessage(cert_text, false);
                    dialog.SetBtnName(close_text);
                    dialog.ExcIconVisibility(Visibility.Visible);
                    dialog.ShowDialog();
                    return false;
                }

                // 暗号処理
                if (CommonUtil.CheckEncryptionKey(ServerIPAddress1.Text, ServerPort1.Text, EncryptionKeyTextBox.Password))
                {
                    labelStatus.Text = Properties.Resources.STR_09_033;
                    exportButton.IsEnabled = true;
                }
                else
                {
                    labelStatus.Text = Properties.Resources.STR_09_034;
                    exportButton.IsEnabled = false;
                }
                return true;
            }
        }

        /// <summary>
        /// Maps the interface version to a model: 500 and above gives ASF950, anything lower,
        /// including 0 and negatives, gives ASF900. For example 520 gives ASF950 and 300 gives
        /// ASF900.
        /// </summary>
        private string GetASFModelByIFVer(int ifVer)
        {
            string modelType = string.Empty;
            if (ifVer >= 600)
            {
                modelType = MODELTYPE_ASF950;
            }
            else if (ifVer >= 500)
            {
                modelType = MODELTYPE_ASF950;
            }
            else if (ifVer >= 400)
            {
                modelType = MODELTYPE_ASF900;
            }
            else if (ifVer >= 300)
            {
                modelType = MODELTYPE_ASF900;
            }
            else if (ifVer >= 202)
            {
                modelType = MODELTYPE_ASF900;
            }
            else if (ifVer >= 200)
            {
                modelType = MODELTYPE_ASF900;
            }
            else
            {
                modelType = MODELTYPE_ASF900;
            }
            return modelType;
        }

        /// <summary>
        /// A mode exists only from interface version 600: "1" when the server reports unregistered,
        /// else "0". Below 600 the result is empty, so 550 gives "" whatever unreg is.
        /// </summary>
        private string GetASFOperationMode(int ifVer, bool unreg)
        {
            string operationMode = string.Empty;
            if (ifVer >= 600)
            {
                operationMode = unreg ? "1" : "0";
            }
            return operationMode;
        }

        /// <summary>
        /// Model, version and mode found by the last Check; Save stores them in the entry and
        /// CheckCanRegister tests them against the other entries.
        /// </summary>
        private string DispServerModel = string.Empty;
        private string DispServerVersion = string.Empty;
        private string DispOperationMode = string.Empty;

        //m_sortList.Keyに変更があるかないかで、検閲可能か判定する
        private bool CheckCanRegister()
        {
            try
            {
                // flag1 is true for a new entry; then no stored entry is refreshed and every entry
                // counts as another server.
                bool flag1 = false;
                if (selectedIndex == -1)
                {
                    flag1 = true;
                }
                // Collects the other entries that the new settings must not clash with.
                List<FaceMatchingConfigDetailV4> serverList = new List<FaceMatchingConfigDetailV4>();
                foreach (KeyValuePair<int, FaceMatchingConfigDetailV4> keyValuePair in m_sortList)
                {
                    FaceMatchingConfigDetailV4 server = keyValuePair.Value;
                    // An entry's model is looked up only when it has no stored model and it is the
                    // entry being edited (selectedIndex is not -1 and its key equals the key at
                    // position selectedIndex). Other entries keep whatever model they already hold.
                    if (string.IsNullOrEmpty(server.ServerModel) && (!flag1 && keyValuePair.Key == m_sortList.Keys[selectedIndex]))
                    {
                        string ver = string.Empty;
                        string serverModel = string.Empty;
                        string operationMode = string.Empty;
                        try
                        {
                            bool unReged = false;
                            string svrIPAddress = server.ServerIPAddress;
                            string svrPort = server.ServerPort;
                            // The entry's stored IP and port are queried, not the typed ones; a
                            // failure or a version below 500 leaves serverModel empty, which
                            // blocks registration with a dialog below.
                            int ifVer = CommonUtil.CheckServerAuthAndGetVer(svrIPAddress, svrPort);
                            if (ifVer >= 500)
                            {
                                // FMUnitVersion is switched to this server's version for the two
                                // queries and then put back, so the value Check stored stays in
                                // place.
                                int save = CommonUtil.SettingNotifyItem.FMUnitVersion;
                                CommonUtil.SettingNotifyItem.FMUnitVersion = ifVer;
                                ver = CommonUtil.GetASFServerVersion(svrIPAddress, svrPort);
                                unReged = CommonUtil.GetServerUnRegistered(svrIPAddress, svrPort);
                                CommonUtil.SettingNotifyItem.FMUnitVersion = save;

                                serverModel = this.GetASFModelByIFVer(ifVer);
                                operationMode = this.GetASFOperationMode(ifVer, unReged);
                            }
                        }
                        catch
                        {
                        }
                        if (string.IsNullOrEmpty(serverModel))
                        {
                            labelStatus.Text = Properties.Resources.STR_09_037;
                            UCDialog dialog = new UCDialog();
                            dialog.AddMessage(Properties.Resources.STR_01_084, false);
                            dialog.SetBtnName(Properties.Resources.STR_01_045);
                            dialog.ExcIconVisibility(Visibility.Visible);
                            dialog.ShowDialog();
                            return false;
                        }
                        // The results are written into the list's own entry object, so the
                        // refreshed model, version and mode also reach the list that Save
                        // serializes.
                        server.ServerModel = serverModel;
                        server.ServerVersion = ver;
                        server.OperationMode = operationMode;
                    }
                    if (flag1)
                    {
                        serverList.Add(server);
                    }
                    else if (keyValuePair.Key != CommonUtil.GetInt(m_sortList.Values[selectedIndex].ServerID, 0))
                    {
                        // When editing, each entry whose key differs from the edited entry's
                        // ServerID, parsed with a default of 0, counts as another server.
                        serverList.Add(server);
                    }
                }
                // An ASF900 is refused while any other entry is an ASF950.
                if (this.DispServerModel == MODELTYPE_ASF900)
                {
                    FaceMatchingConfigDetailV4 v7 = serverList.Where(x => x.ServerModel == MODELTYPE_ASF950).FirstOrDefault();
                    if (v7 != null)
                    {
                        labelStatus.Text = Properties.Resources.STR_09_037;
                        UCDialog dialog = new UCDialog();
                        dialog.AddMessage(Properties.Resources.COM_MSG_TEXT_FACESERVER_COLLISION, false);
                        dialog.SetBtnName(Properties.Resources.STR_01_045);
                        dialog.ExcIconVisibility(Visibility.Visible);
                        dialog.ShowDialog();
                        return false;
                    }
                }
                // For an ASF950: if an ASF900 is present, mode "1" is refused; else if an ASF950
                // in mode "1" is present, any other mode is refused; else if other entries exist
                // at all, mode "1" is refused. Example: the only other entry is an ASF950 in mode
                // "0"; a new mode "1" is refused by the last rule, a new mode "0" passes.
                if (this.DispServerModel == MODELTYPE_ASF950)
                {
                    FaceMatchingConfigDetailV4 v1 = serverList.Where(x => x.ServerModel == MODELTYPE_ASF900).FirstOrDefault();
                    if (v1 != null)
                    {
                        //登録予定の ASFデータ種別が"A9EK-M"の場合
                        if (this.DispOperationMode == "1")
                        {
                            //参照バージョン情報のデータ種別が"A9EK-S"は登録できない
                            labelStatus.Text = Properties.Resources.STR_09_037;
                            UCDialog dialog = new UCDialog();
                            dialog.AddMessage(Properties.Resources.COM_MSG_TEXT_FACESERVER_COLLISION_BMODE, false);
                            dialog.SetBtnName(Properties.Resources.STR_01_045);
                            dialog.ExcIconVisibility(Visibility.Visible);
                            dialog.ShowDialog();
                            return false;
                        }
                    }
                    else
                    {
                        FaceMatchingConfigDetailV4 v2 = serverList.Where(x => x.ServerModel == MODELTYPE_ASF950 && x.OperationMode == "1").FirstOrDefault();
                        if (v2 != null)
                        {
                            //登録予定の ASFデータ種別が"A9EK-S"の場合
                            if (this.DispOperationMode != "1")
                            {
                                //参照バージョン情報のデータ種別が"A9EK-M"は登録できない
                                labelStatus.Text = Properties.Resources.STR_09_037;
                                UCDialog dialog = new UCDialog();
                                dialog.AddMessage(Properties.Resources.COM_MSG_TEXT_FACESERVER_COLLISION_AMODE, false);
                                dialog.SetBtnName(Properties.Resources.STR_01_045);
                                dialog.ExcIconVisibility(Visibility.Visible);
                                dialog.ShowDialog();
                                return false;
                            }
                        }
                        else if (serverList.Count > 0)
                        {
                            if (this.DispOperationMode == "1")
                            {
                                //登録予定の ASFデータ種別が"A9EK-M"の場合
                                //参照バージョン情報のファイル情報取得時に失敗している場合は登録できない

                                labelStatus.Text = Properties.Resources.STR_09_037;
                                UCDialog dialog = new UCDialog();
                                dialog.AddMessage(Properties.Resources.COM_MSG_TEXT_FACESERVER_COLLISION_BMODE, false);
                                dialog.SetBtnName(Properties.Resources.STR_01_045);
                                dialog.ExcIconVisibility(Visibility.Visible);
                                dialog.ShowDialog();
                                return false;
                            }
                            else
                            {
                                //登録予定の ASFデータ種別が"A9EK-S"の場合
                                //参照バージョン情報のファイル情報取得時に失敗している場合は登録できる

                            }
                        }
                    }
                }
                serverList.Clear();
            }
            catch
            {
            }
            // Any exception in the checks above is caught, and the method then returns true.
            return true;
        }

        /// <summary>
        /// Builds the label as the model, then " / " and the version when known, then the mode text
        /// on a new line when GetOpeModeString returns one; an ASF900 with no version or mode shows
        /// just "ASF900".
        /// </summary>
        private void DisplayModelVersionMode()
        {
            try
            {
                string dispText = this.DispServerModel;
                dispText += string.IsNullOrEmpty(DispServerVersion) ? "" : " / " + DispServerVersion;
                string verModeStr = CommonUtil.GetOpeModeString(this.DispOperationMode);
                if (!string.IsNullOrEmpty(verModeStr))
                {
                    dispText = dispText + Environment.NewLine + verModeStr;
                }
                this.labelInformation.Text = dispText;
            }
            catch
            {
            }
        }

        // 暗号鍵の入力確認
        private bool CheckInputEncryptionKey(string encryptionKey)
        {
            // Keys must be 8 to 32 characters inclusive; a 7-character key fails here before any
            // pattern is tried.
            if (encryptionKey.Length < 8 ||
                encryptionKey.Length > 32)
            {
                return false;
            }

            // Whole-string pattern: only digits, ASCII letters, space and the listed symbols are
            // allowed, so any other character, such as a non-ASCII letter, rejects the key.
            String expression = "^[0-9a-zA-Z~!@" + "#" + @"\$%\" + "^" + @"&\*\(\)_\+\|\}\{\]\[<>.,/\? `"
                                                                  + @"]+" + "$";

            //英小文字、英大文字、番号、記号
            String[] expressions = new String[]{@"[0-9]+", @"[a-z]+", @"[A-Z]+", @"[~!@" + "#" + @"\$%\" + "^" + @"&\*\(\)_\+\|\}\{\]\[<>.,/\? `" + @"]+"};

            if (Regex.IsMatch(encryptionKey, expression))
            {
                // Counts how many of the four classes (digit, lower case, upper case, symbol)
                // occur; three are needed. "abcDEF12" has three and passes, "abcdefgh12" has two
                // and fails.
                int count = 0;
                foreach (var exp in expressions)
                {
                    if (Regex.IsMatch(encryptionKey, @exp))
                    {
                        count++;
                    }
                }
                if (count >= 3)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        private void Save()
        {
            // IP, port and name are stored as typed; only the KnowWho name and key are trimmed
            // here, while checkInputInfo trimmed the others only to validate them.
            string svrIPAddress = ServerIPAddress1.Text;
            string svrPort = ServerPort1.Text;
            string svrName = ServerName1.Text;
            string knowWhoServerName = KnowWhoServerName.Text.Trim();
            string encryptionKey = EncryptionKeyTextBox.Password.Trim();

            // Model, version and mode come from the last Check, not from a fresh server query.
            string serverModel = this.DispServerModel;
            string serverVersion = this.DispServerVersion;
            string OperationMode = this.DispOperationMode;

            // Without a role nothing is saved and the window simply closes.
            if (null != m_roleEntity)
            {
                int savedId = -1;
                FaceMatchingConfigDetailV4 savedInfo = null;
                try
                {
                    //ConfigXMLオブジェクト生成
                    XmlSerializer serializer = new XmlSerializer(typeof(FaceMatchingConfigV6Xml));
                    //メモリストリーム上にシリアル化用のStreamWriter生成
                    using (StringWriter textWriter = new StringWriter())
                    {
                        //入力情報の追加
                        //他がなかった際、先頭に要素追加
                        int serverId = 1;

                        //リストに設定が入っていた場合
                        if (m_sortList.Count > 0)
                        {
                            //新規登録の場合
                            //前IDの設定が削除済みの場合
                            //存在IDの中から一番大きいIDをリストカウントに加算
                            if (selectedIndex == -1)
                            {
                                // SortedList keeps keys ascending, so the last key is the largest:
                                // keys 1, 2 and 5 give a new ID of 6. An empty list keeps ID 1; an
                                // edit reuses the key at position selectedIndex.
                                serverId = m_sortList.Keys[m_sortList.Count - 1] + 1;
                            }
                            //上記以外の場合
                            else
                            {
                                //次のIDに渡すための存在IDを取得
                                serverId = m_sortList.Keys[selectedIndex];
                            }
                        }

                        //暗号鍵
                        int row = 0;
                        string text = "";
                        // The text filled here is the key for encrypting, as the constructor's
                        // matching call gives the key for decrypting, so both must obtain it the
                        // same way.
                        AE9K.selpc(row, ref text);

                        //IDは新規登録時以外、リストのINDEXを利用する
                        FaceMatchingConfigDetailV4 configInfo = new FaceMatchingConfigDetailV4
                        {
                            ServerID = serverId.ToString(),
                            ServerIPAddress = svrIPAddress,
                            ServerPort = svrPort,
                            ServerName = svrName,
                            KnowWhoServerName = knowWhoServerName,
                            ServerEncryptionKey = !string.IsNullOrEmpty(encryptionKey) ? CryptgraphyAES.Encrypt(encryptionKey, text) : "",

                            ServerModel = serverModel,
                            ServerVersion = serverVersion,
                            OperationMode = OperationMode
                        };

                        // The previous entry under this key, or null when the key is new, is kept
                        // so the catch block can put the list back.
                        savedId = serverId;
                        m_sortList.TryGetValue(serverId, out savedInfo);
                        m_sortList[serverId] = configInfo;
                        // The category sync flag is recomputed from the updated server list before
                        // serializing.
                        m_SyncCategoryToASF = CommonUtil.ExecSyncCategory(m_sortList, m_sortCateList, 10);

                        //リストの内容を更新
                        FaceMatchingConfigV6Xml input = new FaceMatchingConfigV6Xml();

                        // All entries are written in key order, so the XML holds the full list and
                        // not only the edited entry.
                        foreach (FaceMatchingConfigDetailV4 serverInfo in m_sortList.Values)
                        {
                            input.FaceMatchingConfigXmls.Add(serverInfo);
                        }
                        foreach (FaceCategoryDetail cate in m_sortCateList.Values)
                        {
                            input.FaceCategoryXmls.Add(cate);
                        }
                        input.SyncCategoryToASF = m_SyncCategoryToASF ? "1" : "0";
                        input.CertValidation = m_CertValidation ? "1" : "0";

                        //情報をシリアル化して出力
                        serializer.Serialize(textWriter, input);

                        // SpecificConfiguration is written inside an SDK transaction so that it is
                        // committed to the role. Any exception in this block puts the list entry
                        // back, rolls back an open transaction and keeps the window open.
                        m_workspace.Sdk.TransactionManager.CreateTransaction();
                        //XMLデータの書き出し
                        m_roleEntity.SpecificConfiguration = textWriter.ToString();
                        m_workspace.Sdk.TransactionManager.CommitTransaction();
                    }
                }
                catch (Exception)
                {
                    // savedId is still -1 only when the failure came before the list changed;
                    // otherwise the old entry is restored, or the new one removed.
                    if (savedId != -1)
                    {
                        if (savedInfo != null) m_sortList[savedId] = savedInfo;
                        else m_sortList.Remove(savedId);
                    }
                    // Rollback runs only when a transaction is open, since the failure may come
                    // before CreateTransaction.
                    if (m_workspace.Sdk.TransactionManager.IsTransactionActive)
                    {
                        m_workspace.Sdk.TransactionManager.RollbackTransaction();
                    }
                    labelStatus.Text = Properties.Resources.STR_09_037;
                    return;
                }
            }
            //画面クローズ
            this.Close();
        }

        //入力情報チェック
        private bool checkInputInfo(string svrIPAddress, string svrPort, string svrName)
        {
            // Values are trimmed only for validation; Save stores the untrimmed text.
            string ipAddress = svrIPAddress.Trim();
            string name = svrName.Trim();
            string tmpPort = svrPort.Trim();

            //名称の文字数チェック（17文字以上はNG）
            if (name.Length > 16)
            {
                string info = Properties.Resources.STR_09_040;
                string dialog_exit = Properties.Resources.STR_01_045;

                UCDialog dialog = new UCDialog();
                dialog.AddMessage(info, false);
                dialog.SetBtnName(dialog_exit);
                dialog.ExcIconVisibility(Visibility.Visible);
                dialog.ShowDialog();
                ServerName1.Focus();
                return false;
            }

            //IPアドレスの入力必須チェック
            if (string.IsNullOrEmpty(ipAddress))
            {
                // Only the presence of the address is checked here, not its format.
                string dialog_info = Properties.Resources.COM_MSG_CAPTION_INPUTERR;
                string dialog_exit = Properties.Resources.STR_01_045;

                UCDialog dialog = new UCDialog();
                dialog.AddMessage(dialog_info, false);
                dialog.SetBtnName(dialog_exit);
                dialog.ExcIconVisibility(Visibility.Visible);
                dialog.ShowDialog();
                ServerIPAddress1.Focus();
                return false;
            }

            //ポート番号の入力必須チェック
            //1～65535
            int port = this.GetInt(tmpPort);

            // GetInt gives 0 for text that does not parse, so "abc" fails as port <= 0 and "70000"
            // fails the upper bound; the failed field is focused and the check stops.
            if (string.IsNullOrEmpty(tmpPort) || port <= 0 || port > 65535)
            {
                string dialog_info = Properties.Resources.COM_MSG_CAPTION_INPUTERR;
                string dialog_exit = Properties.Resources.STR_01_045;

                UCDialog dialog = new UCDialog();
                dialog.AddMessage(dialog_info, false);
                dialog.SetBtnName(dialog_exit);
                dialog.ExcIconVisibility(Visibility.Visible);
                dialog.ShowDialog();
                ServerPort1.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Int32.TryParse sets result to 0 when parsing fails, so the -1 start value never comes
        /// back and callers see 0 for unparsable text.
        /// </summary>
        private int GetInt(string numstr)
        {
            int result = -1;
            Int32.TryParse(numstr, out result);
            return result;
        }
    }
}
