/*
 * Removes the alarm entries that match a server id and a matching id from the first alarm panel in
 * the dock. It then puts into ReleaseAlarm the users who no longer have any alarm, and rebinds the
 * panel to the remaining entries; on failure the method returns false.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRTAlarmPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRTAlarmPanel: ucDateTimeContain
    {
        public bool FaceAlarmDelete(string svid,string matching_id)
        {
            bool Ret = true;
            try
            {
                UCRTAlarmParts rTAlermPalne = null;
                // Only the first child is used; with no children rTAlermPalne stays null, the
                // access below throws, and the catch returns false.
                foreach (var item in this.RTAlarmDock.Children)
                {
                    rTAlermPalne = (UCRTAlarmParts)item;
                    break;
                }
                RTAlarmDataList[] deleteData = rTAlermPalne.allDataList.Where(e => e.img_matching_id.Equals(matching_id)
                                                                                   &&
                                                                                   e.server_id.Equals(svid)).ToArray();
                // With no matching entry nothing changes and the method returns false.
                if (deleteData.Length != 0)
                {
                    RTAlarmDataList[] AfterDeleteData = rTAlermPalne.allDataList.Where(e => !(e.img_matching_id.Equals(matching_id)
                                                                                    &&
                                                                                    e.server_id.Equals(svid))).ToArray();
                    this.ReleaseAlarm = null;
                    List<RTAlarmDataList> Ret_DeleteData = new List<RTAlarmDataList>();
                    foreach (var item in deleteData)
                    {
                        // A deleted entry is released only when no remaining entry has its userId:
                        // deleting alarms of users A and B while B still has another alarm leaves
                        // ReleaseAlarm as [A].
                        var exists = AfterDeleteData.Where(e => e.userId.Equals(item.userId)).ToArray() ;
                        if (exists == null || exists.Length == 0)
                        {
                            Ret_DeleteData.Add(item);
                        }

                    }
                    this.ReleaseAlarm = Ret_DeleteData.ToArray();
                    // Both the stored list and the bound view are replaced, so later calls filter
                    // the reduced list.
                    rTAlermPalne.allDataList = AfterDeleteData;
                    rTAlermPalne.SetDataContext(AfterDeleteData);
                    
                }
                else
                {
                    Ret = false;
                }
            }
            catch (Exception Ex1)
            {
                Ret = false;
                // The exception is stored for other code to read rather than rethrown.
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(Ex1);
            }


            return Ret;
        }
    }
}
