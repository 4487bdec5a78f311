/*
 * Declares part of the search page view class: one static timer field and a set of private
 * delegate types. Each delegate type matches a method signature, from parameterless calls
 * returning lists, objects or strings to calls taking a flag, a message or result arrays.
 */
using System.Collections;
using System.Collections.Generic;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;


namespace Lorvolin.FaceMatching.Pages
{
    public partial class FaceMatchingEventSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        /// <summary>
        /// Static, so one timer is shared by every instance of this view, and it starts as null.
        /// </summary>
        private static TrialCheckTimer _TrialCheckTimer = null;

        private delegate ArrayList ArrayListDelegate();
        private delegate List<string> ListDelegate();
        private delegate object ObjectDelegate();
        private delegate void SetButtonEnableDelegate(bool enable);
        private delegate string StringDelegate();
        private delegate void VoidDelegate(object data, ArrayList cameraList);
        private delegate void VoidDelegate2(ThumbnailObjectClass[] ItemDataList, SimilarityCameraListObj[] CameraList, bool flg);
        private delegate void VoidDelegateParaStr(string mstr);
    }
}
