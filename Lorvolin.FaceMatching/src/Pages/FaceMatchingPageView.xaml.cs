/*
 * A Security Center workspace page, built as a WPF user control, that takes its SDK engine from
 * the workspace passed to Initialize. Initialize also subscribes to logon, logoff and
 * entity-invalidation events, and Dispose detaches them again. Button handlers run synchronous
 * configuration report queries through that engine. One lists camera and unit details, another
 * looks for a running role whose subtype matches the plugin identifier and writes server settings,
 * and a third opens a separate window. All output is appended to m_textBox, and the query handlers
 * read Sdk without a null check, so Initialize must run first.
 */
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Genetec.Sdk.Workspace;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceMatchingPageView where the interaction logic is defined.
    /// </summary>
    public partial class FaceMatchingPageView : UserControl
    {
        /// <summary>
        /// Holds only the most recently opened window, since each click of the new-window button
        /// overwrites this reference.
        /// </summary>
        private Window1 newWindow;

        /// <summary>
        /// Engine taken from the workspace in Initialize; it stays null until then, so subscribing
        /// and unsubscribing do nothing before that call.
        /// </summary>
        private IEngine Sdk
        {
            get;
            set;
        }

        private Workspace Workspace
        {
            get;
            set;
        }
        /// <summary>
        /// Server address and port that the get-config handler writes to the text box.
        /// </summary>
        private string ServerIPAddress
        {
            get;
            set;
        }
        private int ServerPort
        {
            get;
            set;
        }
        /// <summary>
        /// Subscribes to all required SDK events.
        /// </summary>
        private void SubscribeSdk()
        {
            // LoggedOff and EntityInvalidated are reached through casts to the weak-event
            // interfaces, so an engine that does not implement them makes the cast throw
            // InvalidCastException.
            if (Sdk != null)
            {
                //This event indicates that a user session has logged on to your Security Center system.
                Sdk.LoggedOn += OnLoggedOn;

                //This event indicates that your session has been terminated.
                ((Genetec.Sdk.WeakEventManagers.INotifyLoggedOff)Sdk).LoggedOff += OnLoggedOff;

                //This event indicates that an entity's configuration has changed and its cached version is invalid.
                ((Genetec.Sdk.WeakEventManagers.INotifyEntityInvalidated)Sdk).EntityInvalidated += OnEntityInvalidated;
            }
        }

        /// <summary>
        /// Unsubscribes from all the SDK events.
        /// </summary>
        private void UnsubscribeSdk()
        {
            // Must detach exactly the three handlers SubscribeSdk attaches, through the same
            // casts, so the engine keeps no handler of this page.
            if (Sdk != null)
            {
                //This event indicates that a user session has logged on to your Security Center system.
                Sdk.LoggedOn -= OnLoggedOn;

                //This event indicates that your session has been terminated.
                ((Genetec.Sdk.WeakEventManagers.INotifyLoggedOff)Sdk).LoggedOff -= OnLoggedOff;

                //This event indicates that an entity's configuration has changed and its cached version is invalid.
                ((Genetec.Sdk.WeakEventManagers.INotifyEntityInvalidated)Sdk).EntityInvalidated -= OnEntityInvalidated;
            }
        }

        #region SDK Callbacks

        /// <summary>
        /// Called when the user session logged on Security Center.
        /// </summary>
        private void OnLoggedOn(object sender, LoggedOnEventArgs e)
        {
        }

        /// <summary>
        /// Called when the user session logged off Security Center.
        /// </summary>
		private void OnLoggedOff(object sender, LoggedOffEventArgs e)
        {
        }

        /// <summary>
        /// Callback to the EntityInvalidated event.
        /// </summary>
        private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
        }

        #endregion

        #region public Method
        /// <summary>
        /// Initializes the page.
        /// </summary>
        /// <param name="workspace">The active workspace.</param>
        public void Initialize(Genetec.Sdk.Workspace.Workspace workspace)
        {
            // The argument is checked before anything is stored, so a null argument leaves Sdk and
            // Workspace as they were.
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            Workspace = workspace;
            Sdk = workspace.Sdk;

            // Subscribing has to follow the assignment of Sdk because SubscribeSdk does nothing
            // while Sdk is null.
            SubscribeSdk();
        }
        /// <summary>
        /// コンストラクター
        /// </summary>
        public FaceMatchingPageView()
        {
            // Builds the XAML-defined controls, m_textBox among them, which every button handler
            // writes to.
            InitializeComponent();
        }

        private void OnButtonQueryClick(object sender, RoutedEventArgs e)
        {
            // Query runs synchronously; on success result.Data is a table whose first column holds
            // the entity GUIDs read by row[0].
            EntityConfigurationQuery query = Sdk.ReportManager.CreateReportQuery(ReportType.Configuration) as EntityConfigurationQuery;
            query.EntityTypes.Add(EntityType.Camera);
            QueryCompletedEventArgs result = query.Query();
            if (result.Success)
            {
                m_textBox.Text += string.Format("Found {0} entities\r\n", result.Data.Rows.Count);
                foreach (DataRow row in result.Data.Rows)
                {
                    // GetEntity resolves the GUID to an entity, and the as-cast gives null for
                    // anything that is not a Camera.
                    Camera camera = Sdk.GetEntity((Guid)row[0]) as Camera;
                    m_textBox.Text += "\t-----\r\n";
                    m_textBox.Text += string.Format("\t EntityType: {0}\r\n", camera.EntityType);
                    m_textBox.Text += string.Format("\t Name: {0}\r\n", camera.Name);
                    m_textBox.Text += string.Format("\t Description: {0}\r\n", camera.Description);
                    m_textBox.Text += string.Format("\t GUID: {0}\r\n", camera.Guid);
                    m_textBox.Text += string.Format("\t GUID: {0}\r\n", camera.Guid);
                    // Only the number of custom fields is written, not their names or values.
                    var CustomFiledObj = camera.CustomFields;
                    m_textBox.Text += string.Format("\t CustomFiled: {0}\r\n", CustomFiledObj.Count);
                }
            }
            else
            {
                // This message has no line break, so whatever is written next continues on the
                // same line.
                m_textBox.Text += "The query has failed";
            }

            // The unit query runs whether or not the camera query succeeded, and its output is
            // appended after the camera list.
            query = Sdk.ReportManager.CreateReportQuery(ReportType.Configuration) as EntityConfigurationQuery;
            query.EntityTypes.Add(EntityType.Unit);
            result = query.Query();
            if (result.Success)
            {
                m_textBox.Text += string.Format("Found {0} entities\r\n", result.Data.Rows.Count);
                foreach (DataRow row in result.Data.Rows)
                {
                    // As with cameras, the as-cast gives null if the entity is not a Unit.
                    Unit unit = Sdk.GetEntity((Guid)row[0]) as Unit;
                    m_textBox.Text += "\t-----\r\n";
                    m_textBox.Text += string.Format("\t EntityType: {0}\r\n", unit.EntityType);
                    m_textBox.Text += string.Format("\t Name: {0}\r\n", unit.Name);
                    m_textBox.Text += string.Format("\t IPAddress: {0}\r\n", unit.IPAddress);
                    m_textBox.Text += string.Format("\t SerialNumber: {0}\r\n", unit.SerialNumber);
                    m_textBox.Text += string.Format("\t Description: {0}\r\n", unit.Description);
                    var CustomFiledObj = unit.CustomFields;
                    m_textBox.Text += string.Format("\t CustomFiled: {0}\r\n", CustomFiledObj.Count);
                }
            }
            else
            {
                m_textBox.Text += "The query has failed";
            }
        }
        #endregion

        #region IPlugin
        /// <summary>
        /// Dispose the FaceMatchingPageView and release the memory alocated
        /// </summary>
        public void Dispose()
        {
            // Only the SDK handlers are detached here; a window opened through the new-window
            // button stays open.
            UnsubscribeSdk();
        }
        #endregion

        private void OnButtonNewWindowClick(object sender, RoutedEventArgs e)
        {
            // Every click creates another window, and earlier ones remain open with no reference
            // kept to them.
            this.newWindow = new Window1();
            this.newWindow.Show();
        }

        private void OnButtonGetConfigClick(object sender, RoutedEventArgs e)
        {
            // Stays null unless the loop below finds a matching role, which routes the method to
            // the failure message.
            Role targetRole = null;
            EntityConfigurationQuery query = Sdk.ReportManager.CreateReportQuery(ReportType.Configuration) as EntityConfigurationQuery;
            query.EntityTypes.Add(EntityType.Role);
            QueryCompletedEventArgs result = query.Query();
            if (result.Success)
            {
                foreach (DataRow row in result.Data.Rows)
                {
                    Role role = Sdk.GetEntity((Guid)row[0]) as Role;
                    // A role qualifies only if it resolved as a Role, its subtype equals the
                    // plugin identifier and it is running. The break keeps the first match in
                    // table order and ignores any later one.
                    if (role != null && role.SubType == FaceMatchingPluginDescriptor.PluginIdentifier && role.RunningState == State.Running)
                    {
                        targetRole = role;
                        break;
                    }
                }
            }
            else
            {
                targetRole = null;
            }
            if (targetRole != null)
            {
                try
                {
                    // Serializer for FaceMatchingConfigXml, while SpecificConfiguration holds the
                    // role's stored configuration as a string.
                    var xs = new XmlSerializer(typeof(FaceMatchingConfigXml));
                    var xml = targetRole.SpecificConfiguration;
                    using (var reader = new StringReader(targetRole.SpecificConfiguration))
                    {
                    }
                    // Writes the current values of the ServerIPAddress and ServerPort properties.
                    m_textBox.Text += string.Format("ServerIPAddress \t: {0}\r\n", ServerIPAddress);
                    m_textBox.Text += string.Format("ServerPort \t: {0}\r\n", ServerPort);
                }
                catch (Exception exception)
                {
                    // Any exception thrown in the try block is reported as its message, with no
                    // line break added.
                    m_textBox.Text += exception.Message.ToString();
                }

            }
            else
            {
                // Reached both when the role query fails and when no running role with the plugin
                // subtype is found.
                m_textBox.Text += "Roleの取得に失敗\r\n";
            }

        }
    }
}
