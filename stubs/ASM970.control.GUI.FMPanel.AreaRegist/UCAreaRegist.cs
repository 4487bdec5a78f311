// Stand-in for the area registration control of the FM panel library (assembly
// ASM970.control.GUI.FMPanel.AreaRegist), which cannot be had: a plain control that lists the
// engine's areas for editing (name, detection flags, cameras), adds and deletes areas, and on OK or
// Cancel hands the edited list to Completed. The engine's own areas stay as they are.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lorvolin.FMGenetec.Sdk;
using Lorvolin.FMGenetec.Sdk.Entities;

namespace ASM970.control.GUI.FMPanel.AreaRegist
{
    /// <summary>
    /// Tells the end of the editing: result true with the areas (OK), or false (Cancel).
    /// </summary>
    public delegate void AreaRegistCompletedEventHandler(bool result, List<Entity> areaList);

    /// <summary>
    /// Edits the areas of the FM units.
    /// </summary>
    public class UCAreaRegist : UserControl
    {
        /// <summary>
        /// Area ids run from 1 to this.
        /// </summary>
        private const int MAX_AREA_ID = 100;

        private readonly ObservableCollection<Area> m_areas = new ObservableCollection<Area>();
        private readonly DataGrid m_areaGrid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };
        private readonly ListBox m_cameraList = new ListBox();
        private List<Entity> m_cameras = new List<Entity>();

        public event AreaRegistCompletedEventHandler Completed;

        public UCAreaRegist()
        {
            m_areaGrid.Columns.Add(new DataGridTextColumn { Header = "ID", Binding = new Binding("LogicalId"), IsReadOnly = true });
            m_areaGrid.Columns.Add(new DataGridTextColumn { Header = "Name", Binding = new Binding("Name") });
            m_areaGrid.Columns.Add(new DataGridCheckBoxColumn { Header = "Registered", Binding = new Binding("RegFlag") });
            m_areaGrid.Columns.Add(new DataGridCheckBoxColumn { Header = "Unregistered", Binding = new Binding("UnregFlag") });
            m_areaGrid.ItemsSource = m_areas;
            m_areaGrid.SelectionChanged += (sender, e) => ShowCameras();

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(NewButton("Add", AddArea));
            buttons.Children.Add(NewButton("Delete", DeleteArea));
            buttons.Children.Add(NewButton("OK", () => Completed?.Invoke(true, m_areas.Cast<Entity>().ToList())));
            buttons.Children.Add(NewButton("Cancel", () => Completed?.Invoke(false, null)));

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(m_cameraList, Dock.Right);
            m_cameraList.MinWidth = 200;
            panel.Children.Add(buttons);
            panel.Children.Add(m_cameraList);
            panel.Children.Add(m_areaGrid);
            Content = panel;
        }

        /// <summary>
        /// Takes copies of the engine's areas and its cameras.
        /// </summary>
        public void Initialize(IEngine sdk)
        {
            m_cameras = sdk.GetEntity(EntityType.Camera);
            m_areas.Clear();
            foreach (Entity entity in sdk.GetEntity(EntityType.Area))
            {
                Area source = (Area)entity;
                Area area = new Area { Guid = source.Guid, Name = source.Name, LogicalId = source.LogicalId, RegFlag = source.RegFlag, UnregFlag = source.UnregFlag };
                area.HierarchicalChildren.AddRange(source.HierarchicalChildren);
                m_areas.Add(area);
            }
        }

        /// <summary>
        /// Takes a setting of the constants table; the stand-in has none of its own.
        /// </summary>
        public void SetConstans(string key, string value)
        {
        }

        private static Button NewButton(string text, System.Action action)
        {
            Button button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(4) };
            button.Click += (sender, e) => action();
            return button;
        }

        /// <summary>
        /// Adds an area with the lowest free id.
        /// </summary>
        private void AddArea()
        {
            for (int id = 1; id <= MAX_AREA_ID; id++)
            {
                if (!m_areas.Any(area => area.LogicalId == id))
                {
                    m_areas.Add(new Area { LogicalId = id, Name = "Area " + id });
                    return;
                }
            }
        }

        private void DeleteArea()
        {
            Area area = m_areaGrid.SelectedItem as Area;
            if (area != null)
            {
                m_areas.Remove(area);
            }
        }

        /// <summary>
        /// Lists every camera with a check box that tells whether it belongs to the selected area.
        /// </summary>
        private void ShowCameras()
        {
            m_cameraList.Items.Clear();
            Area area = m_areaGrid.SelectedItem as Area;
            if (area == null)
            {
                return;
            }
            foreach (Entity camera in m_cameras)
            {
                CheckBox check = new CheckBox { Content = camera.Name, IsChecked = area.HierarchicalChildren.Contains(camera.Guid) };
                check.Checked += (sender, e) => area.HierarchicalChildren.Add(camera.Guid);
                check.Unchecked += (sender, e) => area.HierarchicalChildren.Remove(camera.Guid);
                m_cameraList.Items.Add(check);
            }
        }
    }

    /// <summary>
    /// View model the area window takes as its DataContext; the control binds nothing to it.
    /// </summary>
    public class AsmWindowViewModel
    {
    }
}
