// Example of the host's part (the host program that loads the plug-in cannot be had): it creates the
// host stand-in's engine (two cameras) and workspace with the plug-in's role pointing at a face-matching
// server (the server stand-in when no address is given), loads the plug-in's ClientModule, opens every
// page it registers and the alarm plug-in's tile in one window, with a button that raises a custom event.
// WPF: runs on Windows only.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace;
using Genetec.Sdk.Workspace.Extensions;
using Genetec.Sdk.Workspace.Pages;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.AlarmPlugin;

namespace HostExample
{
    public static class Program
    {
        /// <summary>
        /// HostExample [server address [server port]] [config]: the server the plug-in's role points at
        /// (port 80 by default); with no address, the server stand-in on a free loopback port. "config" plays
        /// the Config Tool, which adds the configuration page.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application application = new Application();
            bool configTool = args.Length > 0 && args[args.Length - 1] == "config";
            string[] server = configTool ? args.Take(args.Length - 1).ToArray() : args;

            // The host's cameras, under the system configuration as the host keeps its entities.
            Engine engine = new Engine();
            Camera[] cameras =
            {
                new Camera { Guid = Guid.NewGuid(), Name = "Camera 1", LogicalId = 1 },
                new Camera { Guid = Guid.NewGuid(), Name = "Camera 2", LogicalId = 2 },
            };
            foreach (Camera camera in cameras)
            {
                engine.AddEntity(camera);
                engine.GetEntity(SdkGuids.SystemConfiguration).HierarchicalChildren.Add(camera.Guid);
            }

            // With no address, the server stand-in answers on a free loopback port and knows the two cameras, linked
            // to one area (a 6.x server must have one); it is its own search node.
            FaceMatchingServer.Server standIn = null;
            if (server.Length == 0)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                FaceMatchingServer.Store store = new FaceMatchingServer.Store();
                store.Cameras.AddRange(cameras.Select(c => new FaceMatchingServer.Camera { Guid = c.Guid.ToString() }));
                store.Areas.Add(new FaceMatchingServer.Area { Id = 1, Name = "Area 1", DetectStatus = 2 });
                store.Areas[0].Cameras.AddRange(store.Cameras.Select(c => c.Guid));
                store.Nodes.Add("127.0.0.1");
                standIn = new FaceMatchingServer.Server(store, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParameterInfo.ini"));
                standIn.Start(port);
                server = new[] { "127.0.0.1", port.ToString() };
            }

            // The plug-in's role holds the server list in the format the configuration page writes.
            FaceMatchingConfigV6Xml config = new FaceMatchingConfigV6Xml();
            config.FaceMatchingConfigXmls.Add(new FaceMatchingConfigDetailV4
            {
                ServerID = "1",
                ServerName = "Face matching server",
                ServerIPAddress = server[0],
                ServerPort = server.Length > 1 ? server[1] : "80",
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

            engine.AddEntity(role);
            engine.LogOn(Environment.UserName);
            Workspace workspace = new Workspace
            {
                Sdk = engine,
                ApplicationType = configTool ? ApplicationType.ConfigTool : ApplicationType.Client,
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

            // The alarm plug-in's tile, initialised when shown as the host does; the button raises the custom
            // event on which the tile fetches the latest alarms, as when an event reaches the host.
            AlarmListControl tile = new AlarmListControl { Width = 360 };
            tile.Loaded += (sender, e) => tile.Initialize(workspace);
            Button raise = new Button { Content = "Raise a custom event" };
            raise.Click += (sender, e) => engine.RaiseEvent(EventType.CustomEvent);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(raise, Dock.Top);
            DockPanel.SetDock(tile, Dock.Right);
            panel.Children.Add(raise);
            panel.Children.Add(tile);
            panel.Children.Add(tabs);
            application.Run(new Window { Title = "Host example", Content = panel });
            standIn?.Dispose();
        }
    }
}
