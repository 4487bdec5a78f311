using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// 人照会検索ページのビューモデル: the surface the page and its views use (server list, display settings,
    /// events and commands).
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
        private DelegateCommand[] _commands = new DelegateCommand[11];

        public KnowWhoSearchPageViewModel()
        {
            // The selection-dependent commands are asked again when another result is selected.
            _objResultPanel.PropertyChanged += (o, e) => { if (e.PropertyName == "SelectedItem") RaiseCanExecuteChanged(); };
        }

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
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>検索条件パネル</summary>
        public KnowWhoSearchInfoPanel SearchPanel
        {
            get { return _objSearchPanel; }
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

        public Visibility HtmlOutVisibility
        {
            get { return _visHtmlOut; }
            set { _visHtmlOut = value; RaisePropertyChanged("HtmlOutVisibility"); }
        }

        public Visibility ListHtmlOutVisibility
        {
            get { return _visListHtmlOut; }
            set { _visListHtmlOut = value; RaisePropertyChanged("ListHtmlOutVisibility"); }
        }

        public Visibility ParsonRegistVisibility
        {
            get { return _visParsonRegist; }
            set { _visParsonRegist = value; RaisePropertyChanged("ParsonRegistVisibility"); }
        }

        // One command per Execute of .4.
        public ICommand SetFaceImageFromListCommand { get { return Command(0, SetFaceImageFromListExecute, SetFaceImageFromListCanExecute); } }
        public ICommand SetFaceImageFromSnapCommand { get { return Command(1, SetFaceImageFromSnapExecute, SetFaceImageFromSnapCanExecute); } }
        public ICommand ShowDtlCommand { get { return Command(2, ShowDtlEventExecute, ShowDtlEventCanExecute); } }
        public ICommand OutPutHtmlCommand { get { return Command(3, OutPutHtmlExecute, OutPutHtmlCanExecute); } }
        public ICommand ListOutPutHtmlCommand { get { return Command(4, ListOutPutHtmlExecute, null); } }
        public ICommand SetFaceFilterCommand { get { return Command(5, SetFaceFilterEventExecute, SetFaceFilterEventCanExecute); } }
        public ICommand NewRegistCommand { get { return Command(6, NewRegistEventExecute, SetFaceFilterEventCanExecute); } }
        public ICommand AddRegistCommand { get { return Command(7, AddRegistEventExecute, SetFaceFilterEventCanExecute); } }
        public ICommand SetFilter1ByOtherTabCommand { get { return Command(8, SetFilter1ByOtherTabEventExecute, SetFilterByOtherTabEventCanExecute); } }
        public ICommand SetFilter2ByOtherTabCommand { get { return Command(9, SetFilter2ByOtherTabEventExecute, SetFilterByOtherTabEventCanExecute); } }
        public ICommand QuickSearchCommand { get { return Command(10, QuickSearchEventExecute, SetFilterByOtherTabEventCanExecute); } }

        /// <summary>
        /// The command of slot index, made once on first use.
        /// </summary>
        private ICommand Command(int index, Action<object> execute, Func<object, bool> canExecute)
        {
            if (_commands[index] == null)
            {
                _commands[index] = new DelegateCommand() { ExecuteHandler = execute, CanExecuteHandler = canExecute };
            }
            return _commands[index];
        }

        /// <summary>
        /// Bound controls ask each command's CanExecute again (it reads the server list, the selected result and
        /// whether a search or fetch is running).
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            foreach (DelegateCommand command in _commands)
            {
                command?.RaiseCanExecuteChanged();
            }
        }
    }
}
