/*
 * Builds the registered-face list when the control is created, filling it from the broker server.
 * The constructor posts a JSON request and reads the status from the header the call fills in. On
 * success it decrypts some personal fields of each returned record and turns them into PersonData
 * rows. It keeps the rows in server order in befList and gives the ListView a name-sorted copy
 * through DataContext. A later step formats the date column and moves the rows into ItemsSource.
 * Column-header clicks then re-sort that ItemsSource, and selection changes are passed on to
 * subscribers of SelectionChangeEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Properties;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCListRegisteredFace.xaml の相互作用ロジック
    ///
    /// 機能名：顔画像登録(ListView)
    /// </summary>
    public partial class UCListRegisteredFace : ucDateTimeContain
    {
        /// <summary>
        /// 表示件数を取得/設定します。
        /// </summary>
        public int regFaces;
        /// <summary>
        /// Raised by registerListview_SelectionChanged with the ListView's own sender and
        /// arguments; nothing is raised when no handler is attached.
        /// </summary>
        public event MySelectionChange SelectionChangeEvent;
        /// <summary>
        /// Rows in the order the server returned them, held in an array separate from the sorted
        /// one given to the ListView.
        /// </summary>
        public PersonData[] befList { get; set; }
        public IEnumerable<PersonData> ListItems
        {
            get
            {
                // Returns null rather than an empty sequence when the ListView has no items, so
                // callers must test for null.
                if(this.registerListview.Items == null || (this.registerListview.Items != null  && this.registerListview.Items.Count == 0))
                {
                    return null;
                }
                else
                {
                    return (IEnumerable<PersonData>)this.registerListview.ItemsSource;
                }
            }
            set
            {
                // Replacing the source leaves IsSortAsc and lastSortTag as they were, so the next
                // click on the same column continues the earlier toggle.
                this.registerListview.ItemsSource = value;
            }
        }

        // This bool tells ListView data sorted Order( true = Ascend, false = Desend)
        bool IsSortAsc = true;
        /// <summary>
        /// Starts empty, so the first header click always counts as a new column and resets the
        /// direction.
        /// </summary>
        string lastSortTag = String.Empty;

        /// <summary>
        /// コンスターと
        /// </summary>
        public UCListRegisteredFace()
        {
            try
            {
                // Skips logging in the designer.
                if (!DesignerProperties.GetIsInDesignMode(this)) CommonUtil.Log("MainAp", CommonUtil.Level.Debug,
                    "UCFaceRegist.UCListRegisteredFace START");

                InitializeComponent();

                // The early return after InitializeComponent keeps the designer from contacting
                // the server.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                ArrayList itemsListView = new ArrayList();
                JsonUtil jsonUtil = new JsonUtil();
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug,
                    "UCFaceRegist.UCListRegisteredFace CreateJsonParam Start");
                string jsonParam = jsonUtil.CreateJsonForRegistFaceList("1", 0);
                InterfaceHeader header = new InterfaceHeader();

                CommonUtil.Log("MainAp", CommonUtil.Level.Debug,
                    "UCFaceRegist.UCListRegisteredFace PostJson");
                // センター情報を取得
                XmlConfig.ServerInfo bkr = XmlConfig.GetBrokerNode();
                // PostJson fills the header passed to it, so header.XStatus can only be checked
                // after this call.
                string jsonResult = jsonUtil.PostJson(

                    CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2,
                                               bkr.IpAddr,
                                               bkr.Port),
                                               jsonParam,
                                               header);

                bool isError = false;
                // Only a first status equal to RES_NG counts as an error; any other value is
                // handled as success.
                if (FaceMatchingConst.RES_NG == header.XStatus[0])
                {
                    isError = true;
                }
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug,
                    "UCFaceRegist.UCListRegisteredFace PostJson Result = " + isError.ToString());
                if (!isError)
                {
                    dynamic userData = jsonUtil.JsonToDynamicData(jsonResult);
                    // data_count may come as a string or a number: "3" is parsed to 3, while 3 is
                    // used as is. A non-numeric string throws and ends up in the catch below.
                    dynamic dataCount = userData.data_count is string
                        ? int.Parse(userData.data_count)
                        : userData.data_count;
                    // Set even when the count is zero.
                    this.regFaces = dataCount;
                    // Rows are built only for a non-zero count; otherwise the list stays empty.
                    if (userData != null && dataCount != 0)
                    {
                        //暗号キー文字列生成
                        string crypt = jsonUtil.createEncryptKey(bkr.EncryptionKey);

                        foreach (var jo in userData.sect_result)
                        {

                            // Each field is decrypted in place only when it exists and is not
                            // null. The sex mapping below therefore compares the decrypted value.
                            if (!string.IsNullOrEmpty(crypt))
                            {
                                //****基本情報****
                                if (jo.IsDefined("last_name"))
                                {
                                    var w_val = jo.last_name;
                                    if (w_val != null)
                                    {
                                        jo.last_name = CryptgraphyAES.Decrypt(jo.last_name, crypt);
                                    }
                                }

                                //****基本情報****
                                if (jo.IsDefined("first_name"))
                                {
                                    var w_val = jo.first_name;
                                    if (w_val != null)
                                    {
                                        jo.first_name = CryptgraphyAES.Decrypt(jo.first_name, crypt);
                                    }
                                }

                                if (jo.IsDefined("age"))
                                {
                                    var w_val = jo.age;
                                    if (w_val != null)
                                    {
                                        jo.age = CryptgraphyAES.Decrypt(jo.age, crypt);
                                    }
                                }

                                if (jo.IsDefined("sex"))
                                {
                                    var w_val = jo.sex;
                                    if (w_val != null)
                                    {
                                        jo.sex = CryptgraphyAES.Decrypt(jo.sex, crypt);
                                    }
                                }

                                if (jo.IsDefined("remarks"))
                                {
                                    var w_val = jo.remarks;
                                    if (w_val != null)
                                    {
                                        jo.remarks = CryptgraphyAES.Decrypt(jo.remarks, crypt);
                                    }
                                }

                            }
                            string sex;
                            // Maps the sex code to a display string from the resources; any value
                            // other than the three known codes shows as an empty string.
                            if (jo.sex == FaceMatchingConst.MAN)
                            {
                                sex = Properties.Resources.STR_03_013;
                            }
                            else if (jo.sex == FaceMatchingConst.WOMAN)
                            {
                                sex = Properties.Resources.STR_03_014;
                            }
                            else if (jo.sex == FaceMatchingConst.UNKNOWN)
                            {
                                sex = Properties.Resources.STR_03_015;
                            }
                            else
                            {
                                sex = "";
                            }

                            // An empty string is passed as the last argument of MakeFaceUrl.
                            string recimg = "";
                            // The interface version is fixed at "2". The resulting URL feeds
                            // GetSmallImageUri for the row's small image.
                            string faceUrl = CommonUtil.MakeFaceUrl(
                                bkr.IpAddr,
                                bkr.Port,
                                "2",                      // IFバージョン番号
                                jo.img_matching_id,
                                JsonUtil.GetCheckKey(),   // URLチェック暗号化キー
                                recimg);
                            // A matching_status of "0" gives true then false for the two flags.
                            // Any other value gives false then true. The name is first name, a
                            // space, then last name.
                            PersonData p = new PersonData(
                                jo.rt_alarm_matching_info_id,
                                jsonUtil.ConvUriToImage(jo.registered_img_binary),   //登録顔画像
                                jsonUtil.GetSmallImageUri(faceUrl),
                                jo.registration_date,
                                DateTimeUtil.ConvUTCToLocalDateTime(jo.registration_date), //登録日時
                                jo.first_name + " " + jo.last_name,           //氏名
                                jo.category,
                                jo.display_status,
                                jo.matching_status == "0" ? true : false,
                                jo.matching_status == "0" ? false : true,
                                jo.threshold  //※拡張項目
                            );

                            // These fields are set after construction, with sex already converted
                            // to its display string.
                            p.sex = sex;
                            p.age = jo.age;           //年齢
                            p.remarks = jo.remarks;   //備考
                            itemsListView.Add(p);
                        }
                    }
                }

                // Converts the ArrayList to a typed array; with no rows it is an empty array.
                PersonData[] beforState = (PersonData[])itemsListView.ToArray(typeof(PersonData));
                // befList receives its own array copy, so the sorting below leaves the server
                // order in befList unchanged.
                this.befList = new PersonData[beforState.Length];
                beforState.CopyTo(this.befList, 0);

                // Sorts a clone by name in ascending order. Only DataContext is set here;
                // ItemsSource is set later by SetListDateTimeFormat or the ListItems setter.
                var items = beforState.Clone() as PersonData[];
                var OrderingDataItems = from p in items
                                        orderby p.name
                                        select p;
                this.registerListview.DataContext = OrderingDataItems.ToArray<PersonData>();

                // The error dialog comes after the list setup, so the list holds an empty array
                // while the dialog is shown.
                if (isError)
                {
                    UCDialog info = new UCDialog();
                    info.AddMessage(Properties.Resources.STR_01_056, false);
                    info.AddMessage(Properties.Resources.STR_01_057, false);
                    info.SetBtnName(Properties.Resources.STR_01_045);
                    info.ShowDialog();
                }
            }
            catch (System.Exception e)
            {
                // Logs the failure and hands it to AfterProc; the control may be left without list
                // data.
                CommonUtil.Log("MainAp", CommonUtil.Level.Debug,
                    "UCFaceRegist.UCListRegisteredFace Exception : " +
                    "Message = " + e.Message + ", StackTrace = " + e.StackTrace);
                ExceptionAfterProc.AfterProc(e);
            }
        }

        /// <summary>
        /// Reads the array held in DataContext, writes each row's formatted registTime from
        /// registDateTime, then sets a new array as ItemsSource. If DataContext is null, nothing
        /// changes.
        /// </summary>
        private void SetListDateTimeFormat()
        {
            try
            {
                PersonData[] data = (PersonData[])this.registerListview.DataContext;
                if (data == null)
                {
                    return;
                }
                foreach (PersonData dat in data)
                {
                    dat.registTime = GetFormatedDate(dat.registDateTime, 0);
                }
                this.registerListview.ItemsSource = data.ToArray<PersonData>();
            }
            catch (Exception e)
            {
                // Any failure, including a DataContext that is not a PersonData array, is rethrown
                // wrapped.
                throw new FaceMatchingException(e);
            }
        }

        private void nameHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty list is not sorted.
                if (this.registerListview.Items == null || (this.registerListview.Items != null && this.registerListview.Items.Count == 0))
                {
                    return;
                }
                // The header Tag must be a string; only the five tags checked below trigger a
                // sort.
                String headName = (String)((GridViewColumnHeader)sender).Tag;

                if (headName != "TimeName" &&
                    headName != "Age" &&
                    headName != "Sex" &&
                    headName != "Remarks" &&
                    headName != "Category") {
                    return;
                }
                Sort(headName);
            }
            catch(Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                // Marks the event handled so the exception does not reach the header's parent.
                e.Handled = true;
            }
        }
        private void Sort(string headName)
        {
            try
            {
                // If sorted list is not the same view
                // clear sortds and Order Ascending
                if (this.lastSortTag != headName) {
                    // On a new column the flag is set to false, so the branch below sorts
                    // ascending and then sets it to true. Clicking Age gives ascending, clicking
                    // Age again gives descending, and a third click gives ascending.
                    this.IsSortAsc = false;
                    this.lastSortTag = headName;
                }
                // Requires ItemsSource to hold PersonData rows. Otherwise data is null, the
                // ordering call throws, and the error is rethrown as FaceMatchingException.
                var data = this.registerListview.ItemsSource as IEnumerable<PersonData>;
                IEnumerable<PersonData> items = null;
                // True means the current order is ascending, so this branch sorts descending.
                if (this.IsSortAsc)
                {
                    if (headName == "TimeName")
                    {
                        items = data.OrderByDescending(p => p.name);
                    }
                    else if (headName == "Age")
                    {
                        // Age is ordered by the iage property, not the age string.
                        items = data.OrderByDescending(p => p.iage);
                    }
                    else if (headName == "Sex")
                    {
                        items = data.OrderByDescending(p => p.sex);
                    }
                    else if (headName == "Remarks")
                    {
                        items = data.OrderByDescending(p => p.remarks);
                    }
                    else if (headName == "Category")
                    {
                        items = data.OrderByDescending(p => p.category);
                    }
                    else {
                        items = data.OrderByDescending(p => p.name);
                    }

                    this.IsSortAsc = false;
                }
                else {
                    if (headName == "TimeName")
                    {
                        items = data.OrderBy(p => p.name);
                    }
                    else if (headName == "Age")
                    {
                        items = data.OrderBy(p => p.iage);
                    }
                    else if (headName == "Sex")
                    {
                        items = data.OrderBy(p => p.sex);
                    }
                    else if (headName == "Remarks")
                    {
                        items = data.OrderBy(p => p.remarks);
                    }
                    else if(headName == "Category")
                    {
                        items = data.OrderBy(p => p.category);
                    }
                    else {
                        items = data.OrderBy(p => p.name);
                    }

                    this.IsSortAsc = true;
                }

                // ToArray runs the lazy ordering before it becomes the new source. Because the
                // ordering is stable, rows with equal keys keep their previous order.
                this.registerListview.ItemsSource = items.ToArray<PersonData>();
                // Refresh redraws the view from the new source.
                this.registerListview.Items.Refresh();
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }

        private void registerListview_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Forwards the ListView's own arguments unchanged.
                if (this.SelectionChangeEvent != null)
                {
                    this.SelectionChangeEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                // Marks the event handled so the failure does not reach the ListView's parent.
                e.Handled = true;
            }
        }
    }
}
