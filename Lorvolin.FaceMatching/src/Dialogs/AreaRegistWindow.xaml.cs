/*
 * Shows a modal window in which the embedded uc_Face control edits area registrations, then pushes
 * the outcome to every FM unit the engine lists. The static ShowAreaRegistWindow opens the window
 * and, once it closes, reports Success or Fail in a follow-up dialog, while Cancel shows nothing.
 * The control's Completed event drives the work: it builds one JSON body of area and linked-camera
 * entries, posts it to each unit, judges the outcome by the first unit's reply, applies the areas
 * to the engine on success and closes the window. Result is the only state handed from that
 * handler back to the static caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using ASM970.control.GUI.FMPanel.AreaRegist;
using Lorvolin.FMGenetec.Sdk;
using Lorvolin.FMGenetec.Sdk.Entities;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using Codeplex.Data;

namespace Lorvolin.FaceMatching.Dialogs
{
    public partial class AreaRegistWindow : ucDateTimeContainWindow
    {
        /// <summary>
        /// Sent as regist_flag: the REGIST value for each area in the list and its cameras, the
        /// DELETE value for every id from 1 to 100 that the list lacks.
        /// </summary>
        private const string REGISTRATION_STATUS_REGIST = "0";
        private const string REGISTRATION_STATUS_DELETE = "3";

        private IEngine _sdk;

        public enum ResultType
        {
            Success,
            Fail,
            Cancel
        }

        /// <summary>
        /// Stays Cancel unless the Completed handler changes it, so closing the window any other
        /// way is reported as a cancel.
        /// </summary>
        public ResultType Result { get; set; } = ResultType.Cancel;


        public AreaRegistWindow(IEngine sdk)
        {
            InitializeComponent();
            _sdk = sdk;
            DataContext = new AsmWindowViewModel();
            // Constants are passed to uc_Face before uc_Face.Initialize runs and before its
            // Completed event is hooked.
            InitConstants();
            
            uc_Face.Initialize(sdk);
            uc_Face.Completed += UCAreaRegist_Completed;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private void InitConstants()
        {
            // An exception ends the loop silently, so pairs after the failing one are not applied
            // and the window still opens.
            try
            {
                Dictionary<string, string> ConstantsDic = XmlConfig.GetConstantsDic();
                if (null == ConstantsDic)
                {
                    return;
                }
                foreach (var item in ConstantsDic)
                {
                    uc_Face.SetConstans(item.Key, item.Value);
                }
            }
            catch(Exception e2)
            {
                ;
            }
        }
        
        /// <summary>
        /// ShowAreaRegistWindow
        /// </summary>
        public static void ShowAreaRegistWindow(IEngine Sdk)
        {
            try
            {
                AreaRegistWindow Window = new AreaRegistWindow(Sdk);
                Window.Topmost = true;
                Window.ShowDialog();
                // Read only after ShowDialog returns, which happens once UCAreaRegist_Completed
                // calls Close or the window is closed another way.
                switch (Window.Result)
                {
                    case ResultType.Success:
                        {
                            // 成功
                            UCDialog Dialog = new UCDialog();
                            Dialog.AddMessage(Properties.Resources.STR_AREAREG_CONFIRM, false);
                            Dialog.SetBtnName(Properties.Resources.STR_AREAREG_CONFIRM_OK);
                            Dialog.ShowDialog();
                            break;
                        }
                    case ResultType.Fail:
                        {
                            // 失敗
                            UCDialog Dialog = new UCDialog();
                            Dialog.AddMessage(Properties.Resources.STR_AREAREG_ERROR, false);
                            Dialog.SetBtnName(Properties.Resources.STR_AREAREG_CONFIRM_OK);
                            Dialog.ShowDialog();
                            break;
                        }
                    case ResultType.Cancel:
                        {
                            // キャンセル
                            break;
                        }
                }
            }
            catch (Exception Ex)
            {

                // An exception while building or showing either window is only logged; no dialog
                // is shown for it.
                CommonUtil.Log(CommonUtil.ModName.AreaRegistWindow, CommonUtil.Level.Error, Ex.ToString());
            }
        }
        
        /// <summary>
        /// ShowDialog
        /// </summary>
        public new void ShowDialog()
        {
            // Hides the base ShowDialog and drops its bool? return value; callers read Result
            // instead.
            base.ShowDialog();
        }
        
        public void Dispose()
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ucのCompletedイベント
        /// </summary>
        /// <param name="result"></param>
        /// <param name="areaList"></param>
        private void UCAreaRegist_Completed(bool result, List<Entity> areaList)
        {
            // A false result from the control sends nothing to the units and ends as Cancel.
            if (result)
            {
                try
                {
                    // 登録成功
                    Result = ResultType.Success;

                    // 各カメラに登録情報を送信
                    // 送受信用JSONユーティリティ
                    var json = new JsonUtil();
                    // 送受信用ヘッダー
                    var header = new InterfaceHeader();

                    // カメラ情報共有はデフォルトパラメータを使用する
                    ParameterInfo.FixInitialize();

                    dynamic areaApiParam = new DynamicJson();
                    var areaList2 = new ArrayList();
                    var linkedCameraList = new ArrayList();

                    int areaCnt = 1;
                    int linkedCnt = 1;

                    // カメラ情報共有I/FのAPIパラメータを作成する

                    // areaについて
                    // 確認：areaカウントの順はareaListの順で登録
                    Area para01 = null;

                    foreach (Entity entity in areaList)
                    {
                        // The as cast yields null for an entity that is not an Area, so the next
                        // property access throws and the outer catch turns the run into Cancel.
                        para01 = entity as Area;
                        // large_flag is "2" when both UnregFlag and RegFlag are set, "1" when only
                        // RegFlag is, "0" otherwise; turn is the 1-based position in areaList, not
                        // the LogicalId.
                        areaList2.Add(new
                        {
                            regist_flag = REGISTRATION_STATUS_REGIST,
                            area_id = para01.LogicalId.ToString(),
                            area_name = para01.Name,
                            large_flag = (para01.UnregFlag && para01.RegFlag ? "2" 
                                        : (para01.RegFlag ? "1" : "0")),
                            turn = areaCnt.ToString()
                        });

                        // 連携カメラについて
                        // 確認：連携カメラカウントの順はareaの登録順で登録
                        foreach (System.Guid cameraId in entity.HierarchicalChildren)
                        {
                            // cam_turn counts across all areas rather than per area, so areas with
                            // 2 and 3 cameras give cam_turn 1 to 2, then 3 to 5.
                            linkedCameraList.Add(new
                            {
                                regist_flag = REGISTRATION_STATUS_REGIST,
                                camera_id = cameraId.ToString(),
                                area_id = para01.LogicalId.ToString(),
                                cam_turn = linkedCnt.ToString()
                            });
                            linkedCnt++;
                        }
                        areaCnt++;
                    }

                    // 100件以下のarea_idは100件分の要素を作成する
                    for (int i = 1; i <= 100; i++)
                    {
                        // areaListのLogicalIdとマッチングが取れなかった場合、削除データを作成
                        if (null == areaList.Find(area => area.LogicalId == i))
                        {
                            // Delete entries follow the registered ones. With LogicalIds 3 and 7,
                            // two REGIST entries get turns 1 and 2, then 98 DELETE entries cover
                            // every other id up to 100, giving area_count "100"; an id above 100
                            // matches no delete slot, so the count can exceed 100.
                            areaList2.Add(new
                            {
                                regist_flag = REGISTRATION_STATUS_DELETE,
                                area_id = i.ToString(),
                                area_name = "delete",
                                large_flag = "0",
                                turn = (i).ToString(),
                            });
                        }
                    }

                    // Both counts are sent as strings, taken from the lists after the delete
                    // entries were added.
                    areaApiParam.area_count = areaList2.Count.ToString();
                    areaApiParam.camera_count = linkedCameraList.Count.ToString();
                    areaApiParam.check_key = JsonUtil.GetCheckKey();
                    areaApiParam.sect_regist_area = areaList2.ToArray();
                    areaApiParam.sect_regist_linked_camera = linkedCameraList.ToArray();

                    // Serialized once, so every unit receives the identical body.
                    string jsonText = areaApiParam.ToString();
                    // With no units the loop never runs and Result stays Success.
                    List<Entity> unitList = _sdk.GetEntity(EntityType.FMUnit);
                    for (int unitIndex = 0; unitIndex < unitList.Count; unitIndex++)
                    {
                        Lorvolin.FMGenetec.Sdk.Entities.FMUnit ptr = unitList[unitIndex] as Lorvolin.FMGenetec.Sdk.Entities.FMUnit;
                        // The same header object is reused for each unit; PostJson fills its
                        // XStatus, which the next check reads.
                        string jsonTextStatus = json.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_REGISTER_AREA_INFO, ptr.IPAddr, ptr.Port), jsonText, header);
                        // 接続成功
                        bool succeeded = true;
                        
                        if (FaceMatchingConst.RES_OK == header.XStatus[0])
                        {
                            dynamic jsonDynamic = json.JsonToDynamicData(jsonTextStatus);
                            try
                            {
                                object[] statuses = (object[])jsonDynamic.sect_area_result;
                                for (int i = 0; i < statuses.Length; i++)
                                {
                                    // After the build loop areaCnt equals areaList.Count plus 1,
                                    // so only the first areaList.Count results are checked and any
                                    // later entries, such as those answering delete entries, are
                                    // ignored.
                                    if (i >= areaCnt - 1)
                                    {
                                        break;
                                    }

                                    dynamic status = statuses[i];
                                    // registration_result is accepted as either a string or a
                                    // number; any nonzero value marks the unit as failed.
                                    int result_status = status.registration_result is string ? int.Parse(status.registration_result) : (int)status.registration_result;
                                    if (result_status != 0)
                                    {
                                        succeeded = false;
                                        break;
                                    }
                                }

                                // Camera results are optional; a reply without them is judged on
                                // the area results alone.
                                if (true == jsonDynamic.IsDefined("sect_linked_camera_result"))
                                {
                                    foreach (var status in jsonDynamic.sect_linked_camera_result)
                                    {
                                        int result_status = status.registration_result is string ? int.Parse(status.registration_result) : (int)status.registration_result;
                                        if (result_status != 0)
                                        {
                                            succeeded = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A malformed reply, for example one lacking sect_area_result,
                                // counts as a failure for this unit.
                                succeeded = false;
                                CommonUtil.Log(CommonUtil.ModName.AreaRegistWindow, CommonUtil.Level.Error, e.ToString());
                            }
                        }
                        else
                        {
                            succeeded = false;
                            CommonUtil.Log(CommonUtil.ModName.AreaRegistWindow, CommonUtil.Level.Error, $"UCAreaRegist_Completed connect error[{header.XStatus[0]}]");
                        }

                        if (!succeeded)
                        {
                            // A failure on any later unit leaves Result at Success and the loop
                            // moves on; only connection errors are logged for it.
                            if (unitIndex == 0)
                            {
                                // 最初のFMユニット登録に失敗した場合、失敗とみなす
                                Result = ResultType.Fail;
                                break;
                            }
                        }
                    }

                    if (Result == ResultType.Success)
                    {
                        // Areas are applied to the engine only when the first unit accepted them;
                        // if _sdk is not a clsEngine the call throws and the run ends as Cancel.
                        var clsEngine = _sdk as clsEngine;
                        clsEngine.SetupAreaData(areaList);
                    }
                }
                catch (Exception Ex)
                {

                    // Overrides an earlier Success or Fail, so an exception even after posting is
                    // reported to the caller as a cancel.
                    Result = ResultType.Cancel;
                    CommonUtil.Log(CommonUtil.ModName.AreaRegistWindow, CommonUtil.Level.Error, Ex.ToString());
                }

            }
            else
            {
                Result = ResultType.Cancel;
            }

            // Reached on every path, which lets ShowDialog return so ShowAreaRegistWindow can read
            // Result.
            Close();

        }
    }
}
