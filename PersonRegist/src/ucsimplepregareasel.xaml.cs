/*
 * Shows a list of areas as checkboxes, converting between the SaveArea lists a caller holds and
 * per-row AreaData items bound to Panel1. A caller first passes the full area list to Initialize.
 * SetDefaultAreaCheck or SetCheckArea then fills setarealist, and BindArea builds one row per
 * area, checked when setarealist holds the same id. The bulk buttons set every row, and
 * UpdateCheckStatus rebuilds setarealist from the checked rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PersonRegist
{
    public class CategoryItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// UCSimplePRegAreaSel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSimplePRegAreaSel : ucDateTimeContain
    {
        private bool _areaenable;
        private List<SaveArea> _allarea;
        public List<SaveArea> setarealist { get; set; }
        public List<SaveArea> allarealist { get; set; }
        public CheckBox AreaList { get; set; }

        private ObservableCollection<AreaData> areaDatas = new ObservableCollection<AreaData>();

        public UCSimplePRegAreaSel()
        {
            InitializeComponent();
        }
        public void Initialize(bool areaenable, List<SaveArea> allarea)
        {
            this._areaenable = areaenable;
            this._allarea = allarea;
        }

        /// <summary>
        /// Copies every area of the full list into setarealist, so each row starts checked once
        /// BindArea runs; Initialize must have run with a non-null list, or the loop throws.
        /// </summary>
        public void SetDefaultAreaCheck()
        {
            if (setarealist == null)
            {
                setarealist = new List<SaveArea>();
            }
            setarealist.Clear();
            foreach (SaveArea setarea in _allarea)
            {
                setarealist.Add(new SaveArea { s_area_id = setarea.s_area_id, s_area_name = setarea.s_area_name, s_area_order_no = setarea.s_area_order_no, s_area_regist = setarea.s_area_regist, s_area_unregist = setarea.s_area_unregist });
            }
        }
        /// <summary>
        /// Keeps the caller's list itself, not a copy; UpdateCheckStatus later replaces the field
        /// with a new list rather than editing this one.
        /// </summary>
        public void SetCheckArea(List<SaveArea> chkareas)
        {
            setarealist = chkareas;
            // Clears the binding first, so that BindArea assigns the collection anew rather than
            // setting the same instance again.
            Panel1.DataContext = null;
            BindArea();
        }
        /// <summary>
        /// setarealist must be non-null here, or Find throws. With areas 1, 2 and 3 and setarealist
        /// holding only 2, row 2 is checked and rows 1 and 3 are not.
        /// </summary>
        public void BindArea()
        {
            allarealist = _allarea;
            // Clears the one collection instead of replacing it, so Panel1 stays bound to the same
            // object.
            areaDatas.Clear();

            foreach (SaveArea AllArea in allarealist)
            {
                // AreaChecked is set last in the initializer, so both flags already hold their
                // values when its setter computes IsAlarmON.
                areaDatas.Add(new AreaData
                {
                    Id = AllArea.s_area_id,
                    IsAreaReg = AllArea.s_area_regist,
                    IsAreaUnReg = AllArea.s_area_unregist,
                    AreaName = AllArea.s_area_name,
                    AreaChecked = setarealist.Find(area => area.s_area_id == AllArea.s_area_id) != null ? true : false,
                });
            }

            Panel1.DataContext = areaDatas;
        }
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each row's setter raises change events, so checkboxes and alarm indicators update
        /// without rebinding.
        /// </summary>
        private void lumpselectButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (var data in areaDatas)
            {
                data.AreaChecked = true;
            }
        }

        private void lumpcancelButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (var data in areaDatas)
            {
                data.AreaChecked = false;
            }
        }

        /// <summary>
        /// Needs BindArea first, since allarealist is set there. Rows whose id is not found are
        /// skipped, and the copies leave s_area_regist and s_area_unregist at their defaults.
        /// </summary>
        public void UpdateCheckStatus()
        {
            setarealist = new List<SaveArea>();
            foreach (AreaData data in areaDatas)
            {
                SaveArea area = allarealist.Find(a => a.s_area_id == data.Id);
                if (area != null)
                {
                    if (data.AreaChecked == true)
                    {
                        SaveArea tmparea = new SaveArea();
                        tmparea.s_area_id = area.s_area_id;
                        tmparea.s_area_name = area.s_area_name;
                        tmparea.s_area_order_no = area.s_area_order_no;
                        setarealist.Add(tmparea);
                    }
                }
            }
        }

        private class AreaData : INotifyPropertyChanged
        {
            public int Id { get; set; }

            public bool IsAreaReg { get; set; }

            public bool IsAreaUnReg { get; set; }

            public string AreaName { get; set; }

            /// <summary>
            /// Raises no change event itself; the AreaChecked setter raises one after changing it.
            /// </summary>
            public Visibility IsAlarmON { get; set; }

            private bool? _areaChecked;

            public bool? AreaChecked
            {
                get
                {
                    return _areaChecked;
                }
                set
                {
                    _areaChecked = value;
                    // Both flags set: always visible. Only unregister: visible when unchecked.
                    // Only register: visible when checked. Neither: hidden. For example, IsAreaReg
                    // true, IsAreaUnReg false and checked gives Visible.
                    if (this.IsAreaUnReg && this.IsAreaReg)
                    {
                        IsAlarmON = Visibility.Visible;
                    }
                    else if (this.IsAreaUnReg)
                    {
                        IsAlarmON = _areaChecked == true ? Visibility.Hidden : Visibility.Visible;
                    }
                    else if (this.IsAreaReg)
                    {
                        IsAlarmON = _areaChecked == true ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    {
                        IsAlarmON = Visibility.Hidden;
                    }

                    OnPropertyChanged("AreaChecked");
                    OnPropertyChanged("IsAlarmON");
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
