/*
 * Shows a WPF dialog that creates or edits one face-matching category, made of a name and an ARGB
 * color, and then writes the whole configuration back to an SDK role entity. The constructor takes
 * the caller's category list, server list, selected position and highest category ID. When a
 * position is given, it fills the name box and the color circle from that entry. Saving packs the
 * color into a decimal integer string and picks or reuses a category ID. It then updates the
 * shared list, serializes servers and categories to XML, and stores that XML on the role inside an
 * SDK transaction. On failure it restores the list entry and rolls the transaction back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;
using WinMedia = System.Windows.Media;

using HRESULT = System.Int32;

using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Pages.Configuration;
using System.Collections.Concurrent;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// ConfigPageSaveCategoryWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfigPageSaveCategoryWindow : Window
    {
        private Role m_roleEntity;
        private Workspace m_workspace;
        /// <summary>
        /// Keyed by category ID. The constructor replaces this with the caller's own list object,
        /// so changes made in Save are visible to the caller.
        /// </summary>
        private SortedList<int, FaceCategoryDetail> m_sortList = new SortedList<int, FaceCategoryDetail>();
        private SortedList<int, FaceMatchingConfigDetailV4> m_sortSrvList = new SortedList<int, FaceMatchingConfigDetailV4>();

        /// <summary>
        /// -1 means a new category is being added. Any other value is a position in
        /// m_sortList.Values, not a key.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Upper bound for the search for a free category ID in Save.
        /// </summary>
        private int maxCategoryID;
        /// <summary>
        /// Save overwrites this with the result of CommonUtil.ExecSyncCategory before it is written
        /// to the XML.
        /// </summary>
        private bool m_SyncCategoryToASF = false;
        private bool m_CertValidation = false;

        public ConfigPageSaveCategoryWindow()
        {
            InitializeComponent();
        }

        public ConfigPageSaveCategoryWindow(Role roleEntity, Workspace workspace,
            SortedList<int, FaceCategoryDetail> sortList, int index, int maxID,
            SortedList<int, FaceMatchingConfigDetailV4> sortSrvList, bool syncCategoryToASF, bool certValidation)
        {
            InitializeComponent();
            m_roleEntity = roleEntity;
            m_workspace = workspace;
            m_sortList = sortList;
            selectedIndex = index;
            maxCategoryID = maxID;
            m_sortSrvList = sortSrvList;
            m_SyncCategoryToASF = syncCategoryToASF;
            m_CertValidation = certValidation;

            // With -1 or an empty list, the name box and color circle keep their XAML defaults.
            if (selectedIndex != -1 && m_sortList.Count > 0)
            {
                CategoryName1.Text = m_sortList.Values[selectedIndex].CateName;
                int tmp = 0;
                // CateColor holds a signed decimal ARGB value. If parsing fails, tmp is 0 and the
                // color becomes fully transparent black.
                int.TryParse(m_sortList.Values[selectedIndex].CateColor, out tmp);
                // Example: "-16776961" is 0xFF0000FF, which gives A=255, R=0, G=0, B=255. The
                // trailing mask keeps a single byte after the shift.
                byte A = (byte)((tmp & 0xff000000) >> 24 & 0xff);
                byte R = (byte)((tmp & 0x00ff0000) >> 16 & 0xff);
                byte G = (byte)((tmp & 0x0000ff00) >> 8 & 0xff);
                byte B = (byte)((tmp & 0x000000ff) >> 0 & 0xff);
                colorCircle.Background = new WinMedia.SolidColorBrush(WinMedia.Color.FromArgb(A, R, G, B));
            }
        }

        /// <summary>
        /// The export button is the save action for this dialog.
        /// </summary>
        private void exportButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // Button event: when you click the color setting button
        private void colorSelectButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                ColorDialog dlg = new ColorDialog();

                dlg.AllowFullOpen = true;
                // Seeds the picker with the current color only when the circle is painted with a
                // solid brush.
                if ((colorCircle.Background as SolidColorBrush) is SolidColorBrush)
                {
                    SolidColorBrush brush = (SolidColorBrush)colorCircle.Background;
                    // ColorDialog is a Windows Forms control, so the WPF color is copied into a
                    // System.Drawing.Color.
                    dlg.Color = System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
                    dlg.SolidColorOnly = false;
                }

                // show color dialog.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    // Converts the chosen System.Drawing.Color back into a WPF color for the
                    // circle.
                    brush.Color = WinMedia.Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B);
                    colorCircle.Background = brush;
                }
            }
            catch { }
        }

        private void Save()
        {
            string name = CategoryName1.Text;
            // Stays empty if the circle has no solid brush. The constructor would later parse an
            // empty value as 0.
            string color = string.Empty;

            if ((colorCircle.Background as WinMedia.SolidColorBrush) is WinMedia.SolidColorBrush)
            {
                WinMedia.SolidColorBrush brush = (WinMedia.SolidColorBrush)colorCircle.Background;
                // Each byte is promoted to int before shifting, and the fields don't overlap, so
                // the sum equals a bitwise OR. An alpha of 128 or more sets the sign bit: A=255,
                // R=0, G=0, B=255 gives -16776961, which matches the constructor's parsing.
                Int32 intA = (brush.Color.A) << 24;
                Int32 intR = (brush.Color.R) << 16;
                Int32 intG = (brush.Color.G) << 8;
                Int32 intB = (brush.Color.B) << 0;
                color = (intA + intR + intG + intB).ToString();
            }

            // An empty name only shows an input-error dialog, and the window stays open.
            if (string.IsNullOrEmpty(name) == true)
            {
                string headerTitle = Properties.Resources.COM_MSG_CAPTION_INPUTERR;
                string okButton = Properties.Resources.STR_01_045;
                UCDialog dlg = new UCDialog();

                // Add message
                dlg.AddMessage(headerTitle, false);
                dlg.SetBtnName(okButton);
                dlg.ExcIconVisibility(Visibility.Visible);
                dlg.ShowDialog();
            }
            else
            {
                // With no role entity, nothing is written and the window simply closes.
                if (m_roleEntity != null)
                {
                    // Remember the ID and its previous entry so that the catch block can undo the
                    // list change.
                    int savedId = -1;
                    FaceCategoryDetail savedCate = null;
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(FaceMatchingConfigV6Xml));
                        using (StringWriter stringWriter = new StringWriter())
                        {
                            // Serial number of person category information
                            int cateId = 1;
                            // An empty list always gets ID 1.
                            if (m_sortList.Count > 0)
                            {
                                if (selectedIndex == -1)
                                {
                                    // Takes the smallest unused ID from 1 upward. With keys {1, 2,
                                    // 4} and maxCategoryID 4, cateId becomes 3. If maxCategoryID
                                    // is 0, the loop doesn't run and cateId stays 1.
                                    for (int i = 0; i < maxCategoryID; i++)
                                    {
                                        cateId = i + 1;
                                        if (m_sortList.ContainsKey(cateId) == false)
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Editing keeps the existing key at the selected position.
                                    cateId = m_sortList.Keys[selectedIndex];
                                }
                            }

                            FaceCategoryDetail faceCate = new FaceCategoryDetail()
                            {
                                CateID = cateId.ToString(),
                                CateName = name,
                                CateColor = color
                            };
                            savedId = cateId;
                            // savedCate becomes null when the ID is new, which tells the catch
                            // block to remove the entry instead of restoring it.
                            m_sortList.TryGetValue(cateId, out savedCate);
                            m_sortList[cateId] = faceCate;

                            m_SyncCategoryToASF = CommonUtil.ExecSyncCategory(m_sortSrvList, m_sortList, 10);

                            // The configuration is rebuilt from both full lists, so the role's
                            // stored XML is replaced as a whole, not patched.
                            FaceMatchingConfigV6Xml ctrl = new FaceMatchingConfigV6Xml();
                            foreach (FaceMatchingConfigDetailV4 srv in m_sortSrvList.Values)
                            {
                                ctrl.FaceMatchingConfigXmls.Add(srv);
                            }
                            foreach (FaceCategoryDetail cate in m_sortList.Values)
                            {
                                ctrl.FaceCategoryXmls.Add(cate);
                            }
                            // Flags are stored as "1" or "0" strings.
                            ctrl.SyncCategoryToASF = m_SyncCategoryToASF ? "1" : "0";
                            ctrl.CertValidation = m_CertValidation ? "1" : "0";

                            // Serialize
                            serializer.Serialize(stringWriter, ctrl);

                            // Setting SpecificConfiguration between create and commit makes the
                            // role update a single SDK transaction.
                            m_workspace.Sdk.TransactionManager.CreateTransaction();
                            m_roleEntity.SpecificConfiguration = stringWriter.ToString();
                            m_workspace.Sdk.TransactionManager.CommitTransaction();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Undoes the in-place list change, so the caller's list again matches the
                        // role configuration that was not saved.
                        if (savedId != -1)
                        {
                            if (savedCate != null) m_sortList[savedId] = savedCate;
                            else m_sortList.Remove(savedId);
                        }
                        // The failure may happen before CreateTransaction runs, so a rollback is
                        // attempted only when a transaction is open.
                        if (m_workspace.Sdk.TransactionManager.IsTransactionActive)
                        {
                            m_workspace.Sdk.TransactionManager.RollbackTransaction();
                        }
                        UCDialog errDlg = new UCDialog();
                        errDlg.AddMessage(ex.Message, false);
                        errDlg.SetBtnName(Properties.Resources.STR_01_045);
                        errDlg.ExcIconVisibility(Visibility.Visible);
                        errDlg.ShowDialog();
                        return;
                    }
                }
                // The window closes after a successful save; on an error it stays open.
                Close();
            }
        }

    }
}
