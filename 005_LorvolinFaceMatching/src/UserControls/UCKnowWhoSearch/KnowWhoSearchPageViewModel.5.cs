using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// 人照会検索ページのビューモデル: the surface the page and its views use (server list, display settings,
    /// events).
    /// </summary>
    public partial class KnowWhoSearchPageViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// 画像設定の操作番号: exactMatch sets the image as the only condition and searches at once
        /// </summary>
        public enum ImageSetOpe
        {
            exactMatch = VS.ViewToStateMap.KnowWhoSelectDetailFace1,
        }

        public event EventHandler<SetFaceImageEventArgs> SetFaceImageFromList;
        public event EventHandler<SetFaceImageEventArgs> SetFaceImageFromSnap;
        public event EventHandler<KnowWhoDetailsEventArgs> ShowDtlEvent;
        public event EventHandler<KnowWhoDetailsEventArgs> OutPutHtmlEvent;
        public event EventHandler<EventArgs> ListOutPutHtmlEvent;
        public event EventHandler<PersonImageEventArgs> SetFaceFilterEvent;
        public event EventHandler<PersonImageEventArgs> NewRegistEvent;
        public event EventHandler<PersonImageEventArgs> AddRegistEvent;
        public event EventHandler<PersonImageEventArgs> KnowWhoTabSelectEvent;

        private string _strErrorMessage = "";

        /// <summary>
        /// 人照会サーバーを設定する: each unit gets its display settings from the server (option); units whose
        /// server gives none are left out. The first one is selected.
        /// </summary>
        public void Initialize(List<FMUnit> serverInfo)
        {
            _objSearchPanel.UIDispatcher = UIDispatcher;
            _objResultPanel.UIDispatcher = UIDispatcher;
            _lstServerInfo.Clear();
            foreach (FMUnit fm in serverInfo)
            {
                fm.option = GetClientDisplayInfo(fm);
                if (fm.option != null)
                {
                    _lstServerInfo.Add(fm);
                }
            }
            SelectedServer = _lstServerInfo.FirstOrDefault();
        }

        /// <summary>人照会サーバー一覧</summary>
        public ObservableCollection<FMUnit> ServerInfoList
        {
            get { return _lstServerInfo; }
        }

        /// <summary>人照会選択中のサーバー (its search setting goes to the search panel)</summary>
        public FMUnit SelectedServer
        {
            get { return _objSelectedServer; }
            set
            {
                _objSelectedServer = value;
                if (value != null)
                {
                    _objSearchPanel.KnowWhoSearchSetting = GetServerSetting(typeof(KnowWhoSearchSetting), value) as KnowWhoSearchSetting;
                }
                RaisePropertyChanged("SelectedServer");
            }
        }

        /// <summary>検索結果パネル</summary>
        public KnowWhoResultPanel ResultPanel
        {
            get { return _objResultPanel; }
        }

        /// <summary>エラーメッセージ (100件超など)</summary>
        public string ErrorMessage
        {
            get { return _strErrorMessage; }
            set { _strErrorMessage = value; RaisePropertyChanged("ErrorMessage"); }
        }

        public int LangType
        {
            get { return _intLangtype; }
            set { _intLangtype = value; RaisePropertyChanged("LangType"); }
        }

        public int DayType
        {
            get { return _intDayType; }
            set { _intDayType = value; RaisePropertyChanged("DayType"); }
        }

        public int TimeType
        {
            get { return _intTimeType; }
            set { _intTimeType = value; RaisePropertyChanged("TimeType"); }
        }

        public int Summer
        {
            get { return _intSummer; }
            set { _intSummer = value; RaisePropertyChanged("Summer"); }
        }

        public Visibility ListHtmlOutVisibility
        {
            get { return _visListHtmlOut; }
            set { _visListHtmlOut = value; RaisePropertyChanged("ListHtmlOutVisibility"); }
        }
    }
}
