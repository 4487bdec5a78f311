/*
 * Declares delegates that return search-result arrays, and interfaces for running and cancelling a
 * search. ExecProcess and ResultDisp pass results as untyped object, so implementers must cast.
 */
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    public delegate ThumbnailObjectClass[] DelegateGetFaceSearchResultEvent();
    public delegate RTAlarmDataList[] DelegateGetSearchResultEvent();

    public interface ISearchProcess
    {
        object ExecProcess();
        void CompleteProcess();
        void ResultDisp(object data);
    }

    public interface ISearchCancel
    {
        bool ExecCancel();
        void CompleteCancel();
    }
}
