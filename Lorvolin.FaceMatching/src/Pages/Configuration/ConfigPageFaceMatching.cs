/*
 * Shows and edits a face matching plugin role's settings, which are stored as XML in the role's
 * SpecificConfiguration, on a page with a server list, a category list and a general tab.
 * setDispData reads that XML in any of six formats, chosen by a marker string, and fills two
 * SortedLists keyed by numeric ID, two flags and the rows the views bind to. Button handlers
 * either open a modal edit window, whose closing triggers a reload, or change the lists in memory
 * and call updateItems, which writes the whole state back as one V6 document inside an SDK
 * transaction; most callers then reload. The list selection index is used directly as a position
 * in the sorted lists, so the rows shown must stay in ascending ID order. The CertValidation flag
 * is also copied into a shared setting object each time it is loaded or saved.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.IO;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching.Properties;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
namespace Lorvolin.FaceMatching.Pages.Configuration
{
    /// <summary>
    /// The configuration page of the face matching plugin.
    /// </summary>
    public class ConfigPageFaceMatching : ConfigPage
    {
        #region Private Fields

        /// <summary>
        /// The role whose SpecificConfiguration is read and written; null when the watched entity
        /// is not a role, and then setDispData only clears the in-memory lists and flags.
        /// </summary>
        private Role m_roleEntity;
        /// <summary>
        /// The view that owns every control used below; created once in the constructor and reused
        /// across every Refresh.
        /// </summary>
        private ConfigPaveView m_view;
        /// <summary>
        /// Upper bound on the number of categories: btnRegistrationCategory refuses to open the add
        /// window once categoryList holds this many, and the value is also passed to the category
        /// window and to CommonUtil.ExecSyncCategory.
        /// </summary>
        public const int MAX_CATEGORIES = 10;

        /// <summary>
        /// Row shown in the server list, built from one stored server entry; ServerMode holds the
        /// display text from CommonUtil.GetOpeModeString, while ServerModeCode keeps the raw
        /// OperationMode value.
        /// </summary>
        public class ServerInfo
        {
            public string ServerName { get; set; }
            public string ServerIPAddress { get; set; }
            public string ServerPort { get; set; }
            public string PepleServerName { get; set; }
            public string ServerEncryptionKey { get; set; }
            public string ServerModel { get; set; }
            public string ServerVersion { get; set; }
            public string ServerMode { get; set; }
            public string ServerModeCode { get; set; }
        }
        /// <summary>
        /// Row shown in the category list; CateColor is a brush decoded in setDispData from the
        /// stored packed ARGB integer.
        /// </summary>
        public class CateInfo
        {
            public string CateId { get; set; }
            public string CateName { get; set; }
            public Brush CateColor { get; set; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the entity to watch.
        /// </summary>
        protected override EntityType EntityType
        {
            get
            {
                return EntityType.Role;
            }
        }

        /// <summary>
        /// Sets the ID of the entity to watch.
        /// </summary>
        protected override System.Guid Entity
        {
            // Looks the GUID up through the SDK and shows the page only for a plugin role whose
            // SubType is this plugin's identifier; for any other entity, or an ID that does not
            // resolve to a Role, m_roleEntity is null and the page is hidden.
            set
            {
                m_roleEntity       = Workspace.Sdk.GetEntity(value) as Role;
                IsVisible           = m_roleEntity != null && m_roleEntity.Type == RoleType.PluginRole && m_roleEntity.SubType == FaceMatchingPluginDescriptor.PluginIdentifier;
            }
        }

        /// <summary>
        /// Servers read from the stored XML, keyed by int.Parse(ServerID), so Values are in
        /// ascending ID order; entries from older formats are widened to FaceMatchingConfigDetailV4
        /// before being added. Replaced with a new instance by every setDispData call.
        /// </summary>
        private SortedList<int, FaceMatchingConfigDetailV4> sortList = new SortedList<int, FaceMatchingConfigDetailV4>();
        /// <summary>
        /// Categories keyed by int.Parse(CateID), so Values are in ascending ID order; also rebuilt
        /// by each setDispData call.
        /// </summary>
        private SortedList<int, FaceCategoryDetail> categoryList = new SortedList<int, FaceCategoryDetail> { };
        /// <summary>
        /// Stored as '1' or '0'; only the V6 and V5 formats carry it. When true the sync button is
        /// shown and deleting a server also re-runs the category sync.
        /// </summary>
        private bool SyncCategoryToASF = false;
        /// <summary>
        /// Value of CertValidation as last loaded or saved, not the checkbox state;
        /// IsGeneralChanged compares the two to tell whether the General tab has an unsaved edit.
        /// Only the V6 format carries it.
        /// </summary>
        private bool CertValidation = false;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigPageFaceMatching"/> class.
        /// </summary>
        public ConfigPageFaceMatching() : base()
        {
            // The view gets a reference back to this page; event handlers are attached later in
            // Refresh, not here.
            m_view = new ConfigPaveView(this);
            View = m_view;
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Called when the entity changes and the page needs to refresh itself.
        /// </summary>
        protected override void Refresh()
        {
            // Each handler is removed before it is added, so repeated Refresh calls leave exactly
            // one subscription per event; removing a handler that is not attached does nothing, so
            // the first call works the same way.
            m_view.btnRegistration.Click -= btnRegistration_Click;
            m_view.btnUpdate.Click       -= btnUpdate_Click;
            m_view.btnDelete.Click       -= btnDelete_Click;
            m_view.serverList.SelectionChanged -= listView_SelectionChanged;

            m_view.btnRegistration.Click += btnRegistration_Click;
            m_view.btnUpdate.Click       += btnUpdate_Click;
            m_view.btnDelete.Click       += btnDelete_Click;
            m_view.serverList.SelectionChanged += listView_SelectionChanged;

            m_view.btnRegistrationCategory.Click -= btnRegistrationCategory_Click;
            m_view.btnUpdateCategory.Click       -= btnUpdateCategory_Click;
            m_view.btnDeleteCategory.Click       -= btnDeleteCategory_Click;
            m_view.btnSyncCategotyToASF.Click    -= BtnSyncCategotyToASF_Click;
            m_view.categoryList.SelectionChanged -= categoryList_SelectionChanged;

            m_view.btnRegistrationCategory.Click += btnRegistrationCategory_Click;
            m_view.btnUpdateCategory.Click       += btnUpdateCategory_Click;
            m_view.btnDeleteCategory.Click       += btnDeleteCategory_Click;
            m_view.btnSyncCategotyToASF.Click    += BtnSyncCategotyToASF_Click;
            m_view.categoryList.SelectionChanged += categoryList_SelectionChanged;

            // The General tab's update button and the checkbox both feed IsGeneralChanged, which
            // decides whether that button is enabled.
            m_view.btnUpdateGeneral.Click -= btnUpdateGeneral_Click;
            m_view.btnUpdateGeneral.Click += btnUpdateGeneral_Click;
            m_view.checkBoxCertValidation.Checked -= CheckBoxCertValidation_Checked;
            m_view.checkBoxCertValidation.Checked += CheckBoxCertValidation_Checked;
            m_view.checkBoxCertValidation.Unchecked -= CheckBoxCertValidation_Unchecked;
            m_view.checkBoxCertValidation.Unchecked += CheckBoxCertValidation_Unchecked;

            // A preview event, so the handler sees a tab click before the TabControl switches tabs
            // and can cancel it.
            m_view.SettingTabControl.PreviewMouseLeftButtonDown -= SettingTabControl_PreviewMouseLeftButtonDown;
            m_view.SettingTabControl.PreviewMouseLeftButtonDown += SettingTabControl_PreviewMouseLeftButtonDown;

            // The reload runs after the handlers are attached, so setting the checkbox inside
            // setDispData already goes through the Checked and Unchecked handlers; the page is
            // then marked clean because nothing has been edited yet.
            setDispData();
            IsDirty  = false;
        }
        /// <summary>
        /// Rebuilds all page state from m_roleEntity.SpecificConfiguration: both sorted lists, both
        /// flags, the bound rows and the enabled state of the general update button. It is the
        /// single reload path, called after saves, deletes, edit window closes and discarded tab
        /// changes, so anything held in memory but not committed is thrown away here.
        /// </summary>
        private void setDispData()
        {
            //format set
            sortList = new SortedList<int, FaceMatchingConfigDetailV4>();
            categoryList = new SortedList<int, FaceCategoryDetail> { };
            // The flags are reset first because the V5 and older branches below never assign
            // CertValidation and the V4 and older branches never assign SyncCategoryToASF, so
            // those formats load both as false.
            SyncCategoryToASF = false;
            CertValidation = false;
            // Rows for the two list views, filled in stored document order; they are separate from
            // the sorted lists, which are ordered by ID.
            List<ServerInfo> items = new List<ServerInfo>();
            List<CateInfo> itemsCate = new List<CateInfo>();

            // With no role nothing more is read and the views keep the rows they had.
            if (m_roleEntity != null)
            {
                // Any exception while parsing or filling, such as a non-numeric ServerID or
                // CateID, a repeated ID rejected by SortedList.Add, or XML the serializer cannot
                // read, is caught and dropped below; the lists keep the entries added so far, and
                // the remaining view updates, including the flags applied at the end, do not run.
                try
                {
                    try
                    {
                        // An empty or missing configuration: the stored flag counts as false while
                        // the checkbox is shown ticked and the shared setting is set to true, so
                        // IsGeneralChanged returns true and the general update button starts
                        // enabled; pressing it stores a V6 document with CertValidation '1'.
                        if (string.IsNullOrEmpty(m_roleEntity.SpecificConfiguration))
                        {
                            CertValidation = false;
                            m_view.checkBoxCertValidation.IsChecked = true;
                            var CommonUtil = Utilitys.CommonUtil.SettingNotifyItem;
                            CommonUtil.IsCertValidation = true;
                            m_view.btnUpdateGeneral.IsEnabled = this.IsGeneralChanged();

                            // Returning here skips every format branch and the flag handling at
                            // the end of the try block.
                            return;
                        }
                    }
                    catch
                    {
                    }

                    // The format is chosen by searching the whole XML text for a marker, newest
                    // first; the first marker found decides which root type is deserialized, and
                    // text with none of the markers is read as the base FaceMatchingConfigXml
                    // format.
                    if (m_roleEntity.SpecificConfiguration.Contains("ASE231ConfigV6"))
                    {
                        // V6 is the format updateItems writes, and the only one that carries both
                        // flags.
                        XmlSerializer xs = new XmlSerializer(typeof(FaceMatchingConfigV6Xml));
                        using (StringReader sr = new StringReader(m_roleEntity.SpecificConfiguration))
                        {
                            //デシリアライズ
                            FaceMatchingConfigV6Xml deserializeParameter = xs.Deserialize(sr) as FaceMatchingConfigV6Xml;
                            if (deserializeParameter != null)
                            {
                                // Each server entry is already in the V4 detail shape, so it goes
                                // into sortList unchanged; entries with an empty ServerIPAddress
                                // are skipped in both the rows and sortList, which keeps the two
                                // the same length.
                                foreach (FaceMatchingConfigDetailV4 config in deserializeParameter.FaceMatchingConfigXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.ServerIPAddress))
                                    {
                                        items.Add(new ServerInfo
                                        {
                                            ServerName = config.ServerName,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            PepleServerName = config.KnowWhoServerName,
                                            ServerEncryptionKey = config.ServerEncryptionKey,
                                            ServerModel = config.ServerModel,
                                            ServerVersion = config.ServerVersion,
                                            ServerMode = CommonUtil.GetOpeModeString(config.OperationMode),
                                            ServerModeCode = config.OperationMode,
                                        });
                                        // The key is the numeric ServerID; a non-numeric ID throws
                                        // FormatException and a repeated ID throws
                                        // ArgumentException, and either one ends the load through
                                        // the outer catch.
                                        sortList.Add(int.Parse(config.ServerID), config);
                                    }
                                }
                                //出力
                                m_view.serverList.ItemsSource = items;

                                // Categories with an empty CateID are skipped, as in the server
                                // loop; CateColor is stored as a signed decimal integer holding
                                // packed ARGB.
                                foreach (FaceCategoryDetail config in deserializeParameter.FaceCategoryXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.CateID))
                                    {
                                        int itemColor = 0;
                                        // If CateColor does not parse, TryParse leaves itemColor
                                        // at 0, so all four channels are 0 and the category brush
                                        // is fully transparent.
                                        int.TryParse(config.CateColor, out itemColor);
                                        // Each mask picks one byte of the 32-bit value, from alpha
                                        // in the top byte down to blue in the low byte. Example:
                                        // CateColor '-16776961' is 0xFF0000FF, giving A=255, R=0,
                                        // G=0, B=255, an opaque blue. The uint mask promotes the
                                        // int to long, so a negative value still yields the
                                        // correct top byte.
                                        byte itemInColorA = (byte)((itemColor & 0xff000000) >> 24 & 0xff);
                                        byte itemInColorR = (byte)((itemColor & 0x00ff0000) >> 16 & 0xff);
                                        byte itemInColorG = (byte)((itemColor & 0x0000ff00) >> 8 & 0xff);
                                        byte itemInColorB = (byte)((itemColor & 0x000000ff));

                                        itemsCate.Add(new CateInfo
                                        {
                                            CateId = config.CateID,
                                            CateName = config.CateName,
                                            CateColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                                                itemInColorA, itemInColorR, itemInColorG, itemInColorB))
                                        });

                                        // Same key rules as for servers: CateID must parse as an
                                        // int and must not repeat.
                                        categoryList.Add(int.Parse(config.CateID), config);
                                    }
                                }
                                //出力
                                m_view.categoryList.ItemsSource = itemsCate;

                                // Flags are stored as the strings '1' and '0'; anything other than
                                // exactly '1', including a missing element, reads as false.
                                this.SyncCategoryToASF = deserializeParameter.SyncCategoryToASF == "1";
                                this.CertValidation = deserializeParameter.CertValidation == "1";
                            }
                        }
                    }
                    else if (m_roleEntity.SpecificConfiguration.Contains("ASE231ConfigV5"))
                    {
                        // V5 carries the sync flag but not CertValidation, which therefore stays
                        // false; the checkbox is shown unticked and the next save writes '0'.
                        XmlSerializer xs = new XmlSerializer(typeof(FaceMatchingConfigV5Xml));
                        using (StringReader sr = new StringReader(m_roleEntity.SpecificConfiguration))
                        {
                            //デシリアライズ
                            FaceMatchingConfigV5Xml deserializeParameter = xs.Deserialize(sr) as FaceMatchingConfigV5Xml;
                            if (deserializeParameter != null)
                            {
                                foreach (FaceMatchingConfigDetailV4 config in deserializeParameter.FaceMatchingConfigXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.ServerIPAddress))
                                    {
                                        items.Add(new ServerInfo
                                        {
                                            ServerName = config.ServerName,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            PepleServerName = config.KnowWhoServerName,
                                            ServerEncryptionKey = config.ServerEncryptionKey,
                                            ServerModel = config.ServerModel,
                                            ServerVersion = config.ServerVersion,
                                            ServerMode = CommonUtil.GetOpeModeString(config.OperationMode),
                                            ServerModeCode = config.OperationMode,
                                        });
                                        sortList.Add(int.Parse(config.ServerID), config);
                                    }
                                }
                                //出力
                                m_view.serverList.ItemsSource = items;

                                foreach (FaceCategoryDetail config in deserializeParameter.FaceCategoryXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.CateID))
                                    {
                                        int itemColor = 0;
                                        int.TryParse(config.CateColor, out itemColor);
                                        byte itemInColorA = (byte)((itemColor & 0xff000000) >> 24 & 0xff);
                                        byte itemInColorR = (byte)((itemColor & 0x00ff0000) >> 16 & 0xff);
                                        byte itemInColorG = (byte)((itemColor & 0x0000ff00) >> 8 & 0xff);
                                        byte itemInColorB = (byte)((itemColor & 0x000000ff));

                                        itemsCate.Add(new CateInfo
                                        {
                                            CateId = config.CateID,
                                            CateName = config.CateName,
                                            CateColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                                                itemInColorA, itemInColorR, itemInColorG, itemInColorB))
                                        });

                                        categoryList.Add(int.Parse(config.CateID), config);
                                    }
                                }
                                //出力
                                m_view.categoryList.ItemsSource = itemsCate;

                                this.SyncCategoryToASF = deserializeParameter.SyncCategoryToASF == "1";
                            }
                        }

                    }
                    else if (m_roleEntity.SpecificConfiguration.Contains("ASE231ConfigV4"))
                    {
                        // V4 carries neither flag, so both stay false and the sync button is
                        // collapsed.
                        XmlSerializer xs = new XmlSerializer(typeof(FaceMatchingConfigV4Xml));
                        using (StringReader sr = new StringReader(m_roleEntity.SpecificConfiguration))
                        {
                            //デシリアライズ
                            FaceMatchingConfigV4Xml deserializeParameter = xs.Deserialize(sr) as FaceMatchingConfigV4Xml;
                            if (deserializeParameter != null)
                            {
                                foreach (FaceMatchingConfigDetailV4 config in deserializeParameter.FaceMatchingConfigXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.ServerIPAddress))
                                    {
                                        items.Add(new ServerInfo
                                        {
                                            ServerName = config.ServerName,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            PepleServerName = config.KnowWhoServerName,
                                            ServerEncryptionKey = config.ServerEncryptionKey,
                                            ServerModel = config.ServerModel,
                                            ServerVersion = config.ServerVersion,
                                            ServerMode = CommonUtil.GetOpeModeString(config.OperationMode),
                                            ServerModeCode = config.OperationMode,
                                        });
                                        sortList.Add(int.Parse(config.ServerID), config);
                                    }
                                }
                                //出力
                                m_view.serverList.ItemsSource = items;

                                foreach (FaceCategoryDetail config in deserializeParameter.FaceCategoryXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.CateID))
                                    {
                                        int itemColor = 0;
                                        int.TryParse(config.CateColor, out itemColor);
                                        byte itemInColorA = (byte)((itemColor & 0xff000000) >> 24 & 0xff);
                                        byte itemInColorR = (byte)((itemColor & 0x00ff0000) >> 16 & 0xff);
                                        byte itemInColorG = (byte)((itemColor & 0x0000ff00) >> 8 & 0xff);
                                        byte itemInColorB = (byte)((itemColor & 0x000000ff));

                                        itemsCate.Add(new CateInfo
                                        {
                                            CateId = config.CateID,
                                            CateName = config.CateName,
                                            CateColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                                                itemInColorA, itemInColorR, itemInColorG, itemInColorB))
                                        });
                                        categoryList.Add(int.Parse(config.CateID), config);
                                    }
                                }
                                //出力
                                m_view.categoryList.ItemsSource = itemsCate;
                            }
                        }

                    }
                    else if (m_roleEntity.SpecificConfiguration.Contains("ASE231ConfigV3"))
                    {
                        // Only ID, address, port, name, KnowWho server name and encryption key are
                        // taken from a V3 entry; model, version and operation mode are set empty.
                        XmlSerializer xs = new XmlSerializer(typeof(FaceMatchingConfigV3Xml));
                        using (StringReader sr = new StringReader(m_roleEntity.SpecificConfiguration))
                        {
                            //デシリアライズ
                            FaceMatchingConfigV3Xml deserializeParameter = xs.Deserialize(sr) as FaceMatchingConfigV3Xml;
                            if (deserializeParameter != null)
                            {
                                foreach (FaceMatchingConfigDetailV3 config in deserializeParameter.FaceMatchingConfigXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.ServerIPAddress))
                                    {

                                        // Formats V3 and older lack some server fields. They
                                        // are widened to the V4 shape with empty strings, so a
                                        // later save writes every server as V4 inside a V6
                                        // document.
                                        FaceMatchingConfigDetailV4 itemV4 = new FaceMatchingConfigDetailV4
                                        {
                                            ServerID = config.ServerID,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            ServerName = config.ServerName,
                                            KnowWhoServerName = config.KnowWhoServerName,
                                            ServerEncryptionKey = config.ServerEncryptionKey,
                                            ServerModel = "",
                                            ServerVersion = "",
                                            OperationMode = "",
                                        };

                                        sortList.Add(int.Parse(config.ServerID), itemV4);

                                        // The row mirrors the widened entry, so an empty operation
                                        // mode shows as an empty mode column instead of going
                                        // through GetOpeModeString.
                                        items.Add(new ServerInfo
                                        {
                                            ServerName = config.ServerName,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            PepleServerName = config.KnowWhoServerName,
                                            ServerEncryptionKey = config.ServerEncryptionKey,
                                            ServerModel = "",
                                            ServerVersion = "",
                                            ServerMode = "",
                                            ServerModeCode = "",
                                        });
                                    }
                                }
                                //出力
                                m_view.serverList.ItemsSource = items;

                                foreach (FaceCategoryDetail config in deserializeParameter.FaceCategoryXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.CateID))
                                    {
                                        int itemColor = 0;
                                        int.TryParse(config.CateColor, out itemColor);
                                        byte itemInColorA = (byte)((itemColor & 0xff000000) >> 24 & 0xff);
                                        byte itemInColorR = (byte)((itemColor & 0x00ff0000) >> 16 & 0xff);
                                        byte itemInColorG = (byte)((itemColor & 0x0000ff00) >> 8 & 0xff);
                                        byte itemInColorB = (byte)((itemColor & 0x000000ff));

                                        itemsCate.Add(new CateInfo
                                        {
                                            CateId = config.CateID,
                                            CateName = config.CateName,
                                            CateColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                                                itemInColorA, itemInColorR, itemInColorG, itemInColorB))
                                        });
                                        categoryList.Add(int.Parse(config.CateID), config);
                                    }
                                }
                                //出力
                                m_view.categoryList.ItemsSource = itemsCate;
                            }
                        }

                    }
                    else if (m_roleEntity.SpecificConfiguration.Contains("ASE231ConfigV2"))
                    {
                        // V2 and the base format use FaceMatchingConfigDetail, from which only ID,
                        // address, port and name are taken; the KnowWho server name and encryption
                        // key also start empty.
                        XmlSerializer xs = new XmlSerializer(typeof(FaceMatchingConfigV2Xml));
                        using (StringReader sr = new StringReader(m_roleEntity.SpecificConfiguration))
                        {
                            //デシリアライズ
                            FaceMatchingConfigV2Xml deserializeParameter = xs.Deserialize(sr) as FaceMatchingConfigV2Xml;
                            if (deserializeParameter != null)
                            {
                                foreach (FaceMatchingConfigDetail config in deserializeParameter.FaceMatchingConfigXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.ServerIPAddress))
                                    {
                                        FaceMatchingConfigDetailV4 itemV4 = new FaceMatchingConfigDetailV4
                                        {
                                            ServerID = config.ServerID,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            ServerName = config.ServerName,
                                            KnowWhoServerName = "",
                                            ServerEncryptionKey = "",
                                            ServerModel = "",
                                            ServerVersion = "",
                                            OperationMode = "",
                                        };

                                        sortList.Add(int.Parse(config.ServerID), itemV4);

                                        items.Add(new ServerInfo
                                        {
                                            ServerName = config.ServerName,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            PepleServerName = "",
                                            ServerEncryptionKey = "",
                                            ServerModel = "",
                                            ServerVersion = "",
                                            ServerMode = "",
                                            ServerModeCode = "",
                                        });
                                    }
                                }
                                //出力
                                m_view.serverList.ItemsSource = items;

                                foreach (FaceCategoryDetail config in deserializeParameter.FaceCategoryXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.CateID))
                                    {
                                        int itemColor = 0;
                                        int.TryParse(config.CateColor, out itemColor);
                                        byte itemInColorA = (byte)((itemColor & 0xff000000) >> 24 & 0xff);
                                        byte itemInColorR = (byte)((itemColor & 0x00ff0000) >> 16 & 0xff);
                                        byte itemInColorG = (byte)((itemColor & 0x0000ff00) >> 8 & 0xff);
                                        byte itemInColorB = (byte)((itemColor & 0x000000ff));

                                        itemsCate.Add(new CateInfo
                                        {
                                            CateId = config.CateID,
                                            CateName = config.CateName,
                                            CateColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                                                itemInColorA, itemInColorR, itemInColorG, itemInColorB))
                                        });
                                        categoryList.Add(int.Parse(config.CateID), config);
                                    }
                                }
                                //出力
                                m_view.categoryList.ItemsSource = itemsCate;
                            }
                        }

                    }
                    else
                    {
                        // Base format with servers only: no category list is read, so categoryList
                        // stays empty and the category view is bound to an empty list.
                        XmlSerializer xs = new XmlSerializer(typeof(FaceMatchingConfigXml));
                        using (StringReader sr = new StringReader(m_roleEntity.SpecificConfiguration))
                        {
                            //デシリアライズ
                            FaceMatchingConfigXml deserializeParameter = xs.Deserialize(sr) as FaceMatchingConfigXml;
                            if (deserializeParameter != null)
                            {
                                foreach (FaceMatchingConfigDetail config in deserializeParameter.FaceMatchingConfigXmls)
                                {
                                    if (!string.IsNullOrEmpty(config.ServerIPAddress))
                                    {
                                        FaceMatchingConfigDetailV4 itemV4 = new FaceMatchingConfigDetailV4
                                        {
                                            ServerID = config.ServerID,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            ServerName = config.ServerName,
                                            KnowWhoServerName = "",
                                            ServerEncryptionKey = "",
                                            ServerModel = "",
                                            ServerVersion = "",
                                            OperationMode = "",
                                        };
                                        sortList.Add(int.Parse(config.ServerID), itemV4);

                                        items.Add(new ServerInfo
                                        {
                                            ServerName = config.ServerName,
                                            ServerIPAddress = config.ServerIPAddress,
                                            ServerPort = config.ServerPort,
                                            PepleServerName = "",
                                            ServerEncryptionKey = "",
                                            ServerModel = "",
                                            ServerVersion = "",
                                            ServerMode = "",
                                            ServerModeCode = "",
                                        });
                                    }
                                }
                                //出力
                                m_view.serverList.ItemsSource = items;
                                m_view.categoryList.ItemsSource = itemsCate;
                            }
                        }

                    }
 

                    // Applied after whichever branch ran; because CertValidation and the checkbox
                    // are set from the same value here, IsGeneralChanged returns false and the
                    // general update button ends disabled.
                    m_view.btnSyncCategotyToASF.Visibility = (SyncCategoryToASF ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
                    m_view.checkBoxCertValidation.IsChecked = CertValidation;
                    m_view.btnUpdateGeneral.IsEnabled = IsGeneralChanged();

                    // The shared setting mirrors the loaded stored value, not the checkbox state.
                    var util = Utilitys.CommonUtil.SettingNotifyItem;
                    util.IsCertValidation = CertValidation;
                }
                catch (Exception ex)
                { }
            }
        }

        /// <summary>
        /// Called when user save (in IsDirty state an user change tab or page) and 
        /// Called when IsDirty state and user click Apply button.
        /// </summary>
        protected override void Save()
        {
        }

        /// <summary>
        /// Called when page is activated.
        /// </summary>
        protected override void Activate()
        {
        }

        /// <summary>
        /// Called when page is deactivated.
        /// </summary>
        protected override void Deactivate()
        {
        }

        /// <summary>
        /// Called when page needs to initialize itself.
        /// This method is called once.
        /// </summary>
        protected override void Initialize()
        {
            // Hands the workspace to the view once; event wiring is left to Refresh, which can run
            // many times.
            m_view.Initialize(Workspace);
        }

        #endregion

        #region Virtual events

        /// <summary>
        /// Called when the plugin configuration has changed.
        /// </summary>
        public void OnPluginSampleConfigChaneged()
        {
            // Sets IsDirty, the same flag Refresh clears after a reload.
            IsDirty = true;
        }

        /// <summary>
        /// Called when the plugin config property has changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnPluginSampleConfigPropertyChaneged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The dependency object is cast back to the page; any other object is ignored.
            ConfigPageFaceMatching configPage = d as ConfigPageFaceMatching;

            if (configPage != null)
            {
                configPage.OnPluginSampleConfigChaneged();
            }
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
        }
        #endregion

        #region ↑サーバーイベント
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which disables Update and Delete; any
            // selection enables both.
            int i = m_view.serverList.SelectedIndex;
            bool bol = i == -1 ? false : true;
            m_view.btnUpdate.IsEnabled = bol;
            m_view.btnDelete.IsEnabled = bol;
        }

        /// <summary>
        /// Handle the click on the "Registration" button
        /// </summary>
        /// <param name="sender">The object which triggered the event</param>
        /// <param name="e">Event arguments</param>
        private void btnRegistration_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Same call as btnUpdate_Click except that the index is -1 instead of a selected
                // row position; the window also gets the current sorted lists and both flags.
                ConfigPageSaveWindow formA = new ConfigPageSaveWindow(this.m_roleEntity, this.Workspace, sortList,  -1, categoryList, SyncCategoryToASF, CertValidation);
                formA.Closing -= formA_Closing;
                // Closing reloads the page from the role, so whatever the window committed appears
                // in the lists.
                formA.Closing += formA_Closing;
                // Owned by and centered on the window hosting the view; ShowDialog blocks until
                // the window closes.
                formA.Owner = System.Windows.Window.GetWindow(m_view);
                formA.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                formA.ShowDialog();

            }
            catch (Exception ex)
            {
                //例外処理
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        private void btnUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                // The selected row position is passed as an index into sortList, so it picks the
                // right server only while the rows are in ascending ServerID order, as in every
                // document written by updateItems.
                int i = m_view.serverList.SelectedIndex;
                if (i == -1)
                {
                    // With no selection an information dialog is shown and no edit window opens.
                    UCDialog message = new UCDialog();
                    message.AddMessage(Resources.STR_09_007, false);
                    message.SetBtnName(Resources.STR_CLOSE_BUTTON);
                    message.ExcIconVisibility(System.Windows.Visibility.Visible);
                    message.ShowDialog();
                }
                else
                {
                    ConfigPageSaveWindow formA = new ConfigPageSaveWindow(this.m_roleEntity, this.Workspace, sortList,  i, categoryList, SyncCategoryToASF, CertValidation);
                    formA.Closing -= formA_Closing;
                    formA.Closing += formA_Closing;
                    formA.Owner = System.Windows.Window.GetWindow(m_view);
                    formA.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    formA.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                //例外処理
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                int i = m_view.serverList.SelectedIndex;
                if (i == -1)
                {
                    UCDialog message = new UCDialog();
                    message.AddMessage(Resources.STR_09_007, false);
                    message.SetBtnName("close");
                    message.ExcIconVisibility(System.Windows.Visibility.Visible);
                    message.ShowDialog();
                }
                else
                {
                    // The confirmation names the server at the same position in sortList; the
                    // delete itself happens only when OK is clicked, through deleteItem.
                    UCDialog message = new UCDialog();
                    message.AddMessage(string.Format(Resources.STR_09_008, sortList.Values[i].ServerName), true);
                    message.ExcIconVisibility(System.Windows.Visibility.Visible);
                    message.buttonOK.Click -= deleteItem;
                    message.buttonOK.Click += deleteItem;
                    message.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                //例外処理
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        ///更新処理
        /// </summary>
        private void updateItems()
        {
            // Writes the whole in-memory state back to the role as one V6 document, whatever
            // format was loaded: every server in ascending ServerID order, every category in
            // ascending CateID order, and both flags. It reloads only on failure, so callers that
            // changed the lists call setDispData afterwards.
            if (m_roleEntity != null)
            {
                try
                {
                    //シリアライズ
                    XmlSerializer xs = new XmlSerializer(typeof(FaceMatchingConfigV6Xml));

                    using (StringWriter sw = new StringWriter())
                    {
                        FaceMatchingConfigV6Xml configV6 = new FaceMatchingConfigV6Xml();
                        // Values come out in key order, which is what keeps later selection
                        // indexes lined up with sortList.
                        foreach (var value in sortList.Values)
                        {
                            configV6.FaceMatchingConfigXmls.Add(value);
                        }

                        foreach (var value in categoryList.Values)
                        {
                            // Only colour, ID and name are copied into a new FaceCategoryDetail
                            // for each category.
                            FaceCategoryDetail item = new FaceCategoryDetail
                            {
                                CateColor = value.CateColor,
                                CateID = value.CateID,
                                CateName = value.CateName,
                            };
                            configV6.FaceCategoryXmls.Add(item);
                        }

                        // Encoded as '1' or '0' to match how setDispData parses them back.
                        configV6.SyncCategoryToASF = this.SyncCategoryToASF ? "1" : "0";
                        configV6.CertValidation = this.CertValidation ? "1" : "0";
                        var util = Utilitys.CommonUtil.SettingNotifyItem;
                        // The shared setting is updated before the write. If serializing or the
                        // commit fails, the reload in the catch puts it back to what is stored.
                        util.IsCertValidation = CertValidation;

                        // Serializing before the transaction opens means a serializer failure
                        // leaves no transaction to roll back.
                        xs.Serialize(sw, configV6);

                        //Role情報更新
                        Workspace.Sdk.TransactionManager.CreateTransaction();
                        // The role change sits between CreateTransaction and CommitTransaction, so
                        // the SDK applies it as one committed change.
                        m_roleEntity.SpecificConfiguration = sw.ToString();
                        Workspace.Sdk.TransactionManager.CommitTransaction();
                        // Recomputed because CertValidation may have just been saved from the
                        // checkbox; once they match, the button is disabled.
                        m_view.btnUpdateGeneral.IsEnabled = IsGeneralChanged();
                    }
                }
                catch (Exception ex)
                {
                    //例外処理
                    if (Workspace.Sdk.TransactionManager.IsTransactionActive)
                    {
                        // A failure before the commit leaves the transaction open, so it is rolled
                        // back first; then the error is reported and setDispData reloads from the
                        // stored XML, discarding the unsaved list changes.
                        Workspace.Sdk.TransactionManager.RollbackTransaction();
                    }
                    Utilitys.ExceptionAfterProc.AfterProc(ex);
                    setDispData();
                }
            }
        }
        /// <summary>
        /// Runs from the confirmation dialog's OK button; SelectedIndex is read again at that
        /// moment and used as a position in sortList.
        /// </summary>
        private void deleteItem(object sender, System.Windows.RoutedEventArgs e)
        {
            int i = m_view.serverList.SelectedIndex;
            //Listから削除
            sortList.RemoveAt(i);
            // On a server delete the category sync re-runs only when it is enabled, and the value
            // it returns becomes the new flag.
            if (SyncCategoryToASF)
            {
                this.SyncCategoryToASF = CommonUtil.ExecSyncCategory(
                    this.sortList,
                    this.categoryList,
                    MAX_CATEGORIES
                    );
            }
            // Saves, then reloads, so the rows and sortList are rebuilt from what was just stored.
            updateItems();
            //画面に反映
            setDispData();
        }
        /// <summary>
        /// Reloads from the role whether the window saved or not, so the page shows committed
        /// state; this also replaces sortList and categoryList with new instances.
        /// </summary>
        private void formA_Closing(object sender, EventArgs e)
        {
            setDispData();
        }
        #endregion


        #region カテゴリーイベント
        private void btnRegistrationCategory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Example: with 10 categories, Count >= MAX_CATEGORIES is true, so the limit
                // message is shown and no window opens.
                if (categoryList.Count >= MAX_CATEGORIES)
                {
                    UCDialog message = new UCDialog();
                    message.AddMessage(Resources.STR_09_030, false);
                    message.SetBtnName("close");
                    message.ExcIconVisibility(System.Windows.Visibility.Visible);
                    message.ShowDialog();
                    return;
                }

                // The argument order differs from the server window: the category list and index
                // come first, then the limit and the server list.
                ConfigPageSaveCategoryWindow formA = new ConfigPageSaveCategoryWindow(this.m_roleEntity, this.Workspace, categoryList, -1, MAX_CATEGORIES, sortList, this.SyncCategoryToASF, this.CertValidation);
                formA.Closing -= configPageSaveCategoryWindow_Closing;
                formA.Closing += configPageSaveCategoryWindow_Closing;
                formA.Owner = System.Windows.Window.GetWindow(m_view);
                formA.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                formA.ShowDialog();

            }
            catch (Exception ex)
            {
                //例外処理
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        private void btnUpdateCategory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                // As with servers, the row position indexes categoryList, which is ordered by
                // numeric CateID.
                int i = m_view.categoryList.SelectedIndex;
                if (i == -1)
                {
                    UCDialog message = new UCDialog();
                    message.AddMessage(Resources.STR_09_007, false);
                    message.SetBtnName(Resources.STR_CLOSE_BUTTON);
                    message.ExcIconVisibility(System.Windows.Visibility.Visible);
                    message.ShowDialog();
                    return;
                }

                ConfigPageSaveCategoryWindow formA = new ConfigPageSaveCategoryWindow(this.m_roleEntity, this.Workspace, categoryList, i, MAX_CATEGORIES, sortList, this.SyncCategoryToASF, this.CertValidation);
                formA.Closing -= configPageSaveCategoryWindow_Closing;
                formA.Closing += configPageSaveCategoryWindow_Closing;
                formA.Owner = System.Windows.Window.GetWindow(m_view);
                formA.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                formA.ShowDialog();

            }
            catch (Exception ex)
            {
                //例外処理
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        private void btnDeleteCategory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                int i = m_view.categoryList.SelectedIndex;
                if (i == -1)
                {
                    UCDialog message = new UCDialog();
                    message.AddMessage(Resources.STR_09_007, false);
                    message.SetBtnName("close");
                    message.ExcIconVisibility(System.Windows.Visibility.Visible);
                    message.ShowDialog();
                }
                else
                {
                    UCDialog message = new UCDialog();
                    // The confirmation names the category at that position; OK runs
                    // deleteCategoryItem.
                    message.AddMessage(string.Format(Resources.STR_09_008, categoryList.Values[i].CateName), true);
                    message.ExcIconVisibility(System.Windows.Visibility.Visible);
                    message.buttonOK.Click -= deleteCategoryItem;
                    message.buttonOK.Click += deleteCategoryItem;
                    message.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                //例外処理
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
        private void categoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule as the server list: -1 disables Update and Delete, any selection enables
            // them.
            int i = m_view.categoryList.SelectedIndex;
            bool bol = i == -1 ? false : true;
            m_view.btnUpdateCategory.IsEnabled = bol;
            m_view.btnDeleteCategory.IsEnabled = bol;
        }
        /// <summary>
        /// Unlike deleteItem, the category sync runs on every category delete whatever the flag is,
        /// and its result becomes the stored flag.
        /// </summary>
        private void deleteCategoryItem(object sender, System.Windows.RoutedEventArgs e)
        {
            int i = m_view.categoryList.SelectedIndex;
            //Listから削除
            categoryList.RemoveAt(i);

            this.SyncCategoryToASF = CommonUtil.ExecSyncCategory(
                this.sortList,
                this.categoryList,
                MAX_CATEGORIES
                );

            updateItems();
            //画面に反映
            setDispData();
        }
        /// <summary>
        /// Reloads after the category window closes, whether or not it saved.
        /// </summary>
        private void configPageSaveCategoryWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            setDispData();
        }
        /// <summary>
        /// The button is shown only while SyncCategoryToASF is true; it runs the sync with the
        /// current lists, stores the returned value as the flag, saves and reloads.
        /// </summary>
        private void BtnSyncCategotyToASF_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SyncCategoryToASF = CommonUtil.ExecSyncCategory(
                this.sortList,
                this.categoryList,
                MAX_CATEGORIES
                );
            updateItems();
            //画面に反映
            setDispData();
        }
        #endregion

        #region 表示情報イベント
        /// <summary>
        /// Copies the checkbox into CertValidation and saves; IsChecked is a nullable bool, so an
        /// indeterminate state counts as false. There is no reload here; if the save fails,
        /// updateItems reloads and the checkbox returns to the stored value.
        /// </summary>
        private void btnUpdateGeneral_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.CertValidation = (m_view.checkBoxCertValidation.IsChecked == true);
            updateItems();

            m_view.btnUpdateGeneral.IsEnabled = IsGeneralChanged();
            return;
        }
        /// <summary>
        /// Asks before leaving the General tab while the checkbox differs from the stored value.
        /// </summary>
        private void SettingTabControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                //TAB(General以外)からの変更の意思確認実施
                if (e.Source is TabItem && (((TabItem)e.Source).Name != "GeneralTab"))
                {
                    // Only clicks whose source is a TabItem other than GeneralTab are checked, so
                    // clicks inside the General tab's own content pass through.
                    if (IsGeneralChanged() == true)
                    {
                        string msg = Resources.STR_CONFIG_GENERAL_CONFIRM_TABCHANGE;
                        if (MessageBox.Show(msg, Resources.STR_CONFIG_GENERAL_CONFIRM_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                        {
                            // Handling the click stops the TabControl from switching, so the
                            // current tab stays selected with the edit kept.
                            e.Handled = true;
                        }
                        else
                        {
                            // OK also handles the click but selects the clicked tab directly, then
                            // setDispData resets the checkbox to the stored value, discarding the
                            // edit.
                            e.Handled = true;
                            ((TabItem)e.Source).IsSelected = true;
                            setDispData();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 切替え時に例外が発生してもタブ切替確認でのアプリ終了を抑止するためにcatchする。
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

        }
        /// <summary>
        /// Also fires when setDispData sets IsChecked, which is harmless because it only recomputes
        /// the button state.
        /// </summary>
        private void CheckBoxCertValidation_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // チェックボックス状態変更時
            TouchGeneralSettings();
        }
        private void CheckBoxCertValidation_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // チェックボックス状態変更時
            TouchGeneralSettings();
        }
        private void TouchGeneralSettings()
        {
            m_view.btnUpdateGeneral.IsEnabled = IsGeneralChanged();
        }
        /// <summary>
        /// True when the checkbox differs from the last loaded or saved CertValidation, with a null
        /// IsChecked counted as unticked. Example: stored false and box ticked gives true, which
        /// enables the update button and triggers the tab-change prompt.
        /// </summary>
        private bool IsGeneralChanged()
        {
            bool temp = m_view.checkBoxCertValidation.IsChecked == true;
            return (temp != CertValidation);
        }
        #endregion
    }
}
