// Example of the host's part (the host program that loads the plug-in cannot be had): it creates the
// host stand-in's engine and workspace with the plug-in's role pointing at a face-matching server, loads
// the plug-in's ClientModule and opens every page it registers in one window. WPF: runs on Windows only.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;
using Genetec.Sdk.Workspace.Extensions;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching;

namespace HostExample
{
    public static class Program
    {
        /// <summary>
        /// HostExample [server address] [server port] [config]: the server the plug-in's role points at
        /// (default 127.0.0.1 and 80); "config" plays the Config Tool, which adds the configuration page.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application application = new Application();

            // The plug-in's role holds the server list in the format the configuration page writes.
            FaceMatchingConfigV6Xml config = new FaceMatchingConfigV6Xml();
            config.FaceMatchingConfigXmls.Add(new FaceMatchingConfigDetailV4
            {
                ServerID = "1",
                ServerName = "Face matching server",
                ServerIPAddress = args.Length > 0 ? args[0] : "127.0.0.1",
                ServerPort = args.Length > 1 ? args[1] : "80",
            });
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(FaceMatchingConfigV6Xml)).Serialize(xml, config);
            Role role = new Role
            {
                Name = "Face matching",
                Type = RoleType.PluginRole,
                SubType = FaceMatchingPluginDescriptor.PluginIdentifier,
                RunningState = State.Running,
                SpecificConfiguration = xml.ToString(),
            };

            Engine engine = new Engine();
            engine.AddEntity(role);
            engine.LogOn(Environment.UserName);
            Workspace workspace = new Workspace
            {
                Sdk = engine,
                ApplicationType = args.Length > 2 && args[2] == "config" ? ApplicationType.ConfigTool : ApplicationType.Client,
            };
            new ClientModule { Workspace = workspace }.Load();

            // Open each registered page, as a user would from the host's page list.
            TabControl tabs = new TabControl();
            foreach (PageExtension extension in workspace.PageExtensions)
            {
                if (!extension.IsGroup && extension.CanExecute())
                {
                    extension.Execute();
                    var page = workspace.ActiveMonitor.ActivePage;
                    tabs.Items.Add(new TabItem { Header = page.GetType().Name, Content = page.View });
                }
            }
            foreach (ConfigPage configPage in workspace.ConfigPages)
            {
                configPage.Open(role.Guid);
                tabs.Items.Add(new TabItem { Header = configPage.GetType().Name, Content = configPage.View });
            }
            application.Run(new Window { Title = "Host example", Content = tabs });
        }
    }
}
