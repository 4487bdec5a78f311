using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Event An inquiry screen
    /// </summary>
    public partial class FaceMatchingEventSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {

        /// <summary>
        /// Handling after completion of processing
        /// </summary>
        /// <param name="data">Plugin-processing results</param>
        public void ResultDisp(object data)
        {

        }

        /// <summary>
        /// Treatment after completion of processing
        /// </summary>
        public void CompleteProcess()
        {
            //When result is registered
            if ( uCRTAlarmPanel1.rtaData != null )
            {
                // Buttons are only enabled when the alarm panel holds result data; Invoke runs
                // SetButtonEnable on the UI thread because completion can be reported from another
                // thread.
                this.Dispatcher.Invoke((Action<Boolean>)SetButtonEnable,true);
            }
        }

        /// <summary>
        /// Auth name set
        /// </summary>
        /// <param name="FMName"></param>
        private void SetMyFMUnitName(string FMName)
        {
            lblFMName.Content = FMName;
        }
        /// <summary>
        /// search condition input error check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchCondErrChk(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// Treatment after completion of processing
        /// </summary>
        public void CompleteCancel()
        {
            // After a cancel the buttons are always disabled, marshalled to the UI thread like
            // CompleteProcess.
            this.Dispatcher.Invoke((Action<Boolean>)SetButtonEnable,false);
        }

        /// <summary>
        /// Method to cancel the running search process
        /// (Interface between PFPluginServerMain and this page)
        /// </summary>
        /// <returns>true: Successful, false: Failed</returns>
        public bool ExecCancel()
        {
            try
            {
                //FM-server unit information acquisition
                FMUnit fmUnit = this.uCCameraTreeView1.GetSelectedFMUnit();
                // Checked after the selected unit is read and before the request is built, so a
                // pending cross-thread exception aborts the cancel.
                BetweenThreadVariable.CheckException();
                JsonUtil json = new JsonUtil();
                string str = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_CANCEL,
                                                        fmUnit.IPAddr,
                                                        fmUnit.Port
                                                        );
                InterfaceHeader header = new InterfaceHeader();
                //Send cancel request
                json.PostJson(str, String.Empty, header);
                // The timeline is cleared only after the cancel request has been posted without
                // throwing.
                uCTimelinePanel1.ClearPanel();
            }
            catch (Exception t)
            {
               // Any failure is rethrown as FaceMatchingException, so the false return is never
               // reached.
               throw new FaceMatchingException(t);
            }
            return true;
        }
        /// <summary>
        /// Calling source classification and generation of camera list data for RTAAlarmControl object
        /// </summary>
        private SimilarityCameraListObj[] EditCameraData(ArrayList cameraList)
        {
            ArrayList cameraListForRTA = new ArrayList();
            SimilarityCameraListObj cameraObj;
            try
            {
                // Every element must be a TreeInfo; any other type throws InvalidCastException,
                // which is wrapped as FaceMatchingException below.
                foreach (TreeInfo camera in cameraList)
                {
                    cameraObj = new SimilarityCameraListObj
                    {
                        GUID = camera.guid,
                        CameraName = camera.dispName,
                        OrderNum = camera.sortNum,
                        AreaName = camera.areaName
                    };
                    cameraListForRTA.Add(cameraObj);
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            // ToArray with the element type builds a typed SimilarityCameraListObj array; an empty
            // input list gives an empty array.
            var camList = cameraListForRTA.ToArray(typeof(SimilarityCameraListObj))
                                          as SimilarityCameraListObj[];
            // Sorting by OrderNum here keeps the returned array in the cameras' display order,
            // whatever the order of the incoming list; equal OrderNum values keep their incoming
            // relative order because LINQ orderby is a stable sort.
            var enumerable = from data in camList
                             orderby data.OrderNum
                             select data;
            return enumerable.ToArray();
        }
    }//end of class
}//end of namespace
