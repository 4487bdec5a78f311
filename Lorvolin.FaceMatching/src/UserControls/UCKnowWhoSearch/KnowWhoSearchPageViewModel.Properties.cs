/*
 * Exposes the state and commands the person-lookup page binds to. Initialize hands the UI
 * dispatcher to both panels, keeps only the servers that return display settings, and selects the
 * first of them. Selecting a server pushes that server's search setting into the search panel.
 * Each command is built on first access and cached, pairing an execute handler with a CanExecute
 * handler, and RaiseCanExecuteChanged makes all eleven re-evaluate whenever the selected server or
 * the selected result changes.
 */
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
            /// <summary>
            /// Its integer equals VS.ViewToStateMap.KnowWhoSelectDetailFace1, so it can be compared
            /// with, or cast to, that map's values.
            /// </summary>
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

        /// <summary>
        /// Starts empty rather than null, so a bound message shows nothing until an error is set.
        /// </summary>
        private string _strErrorMessage = "";
        /// <summary>
        /// The command fields stay null until their property is first read; each getter then
        /// creates one DelegateCommand and keeps it.
        /// </summary>
        private ICommand _cmdSetFaceImageFromList = null;
        private ICommand _cmdSetFaceImageFromSnap = null;
        private ICommand _cmdShowDtl = null;
        private ICommand _cmdOutPutHtml = null;
        private ICommand _cmdListOutPutHtml = null;
        private ICommand _cmdSetFaceFilter = null;
        private ICommand _cmdNewRegist = null;
        private ICommand _cmdAddRegist = null;
        private ICommand _cmdSetFilter1ByOtherTab = null;
        private ICommand _cmdSetFilter2ByOtherTab = null;
        private ICommand _cmdQuickSearch = null;

        /// <summary>
        /// Without this handler, selection-dependent commands such as ShowDtl would keep the
        /// enabled state they had before the selection changed.
        /// </summary>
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
            // UIDispatcher has to be set before Initialize, because it is copied into the panels
            // only here; setting it later does not reach them.
            _objSearchPanel.UIDispatcher = UIDispatcher;
            _objResultPanel.UIDispatcher = UIDispatcher;
            // Clearing first makes a second Initialize call replace the server list instead of
            // appending to it.
            _lstServerInfo.Clear();
            foreach (FMUnit fm in serverInfo)
            {
                // The caller's FMUnit objects are changed here, even the ones then left out
                // because their option is null.
                fm.option = GetClientDisplayInfo(fm);
                if (fm.option != null)
                {
                    _lstServerInfo.Add(fm);
                }
            }
            // FirstOrDefault gives null when every server was left out, so no server is selected.
            SelectedServer = _lstServerInfo.FirstOrDefault();
        }

        /// <summary>人照会サーバー一覧</summary>
        public ObservableCollection<FMUnit> ServerInfoList
        {
            // The same collection instance is always returned; Initialize clears and refills it
            // rather than replacing it, so bindings stay attached.
            get { return _lstServerInfo; }
        }

        /// <summary>人照会選択中のサーバー (its search setting goes to the search panel)</summary>
        public FMUnit SelectedServer
        {
            get { return _objSelectedServer; }
            set
            {
                _objSelectedServer = value;
                // A null server leaves the previous search setting in the panel but still notifies
                // and re-evaluates the commands.
                if (value != null)
                {
                    // The as cast yields null if GetServerSetting returns another type, and that
                    // null is what the panel receives.
                    _objSearchPanel.KnowWhoSearchSetting = GetServerSetting(typeof(KnowWhoSearchSetting), value) as KnowWhoSearchSetting;
                }
                RaisePropertyChanged("SelectedServer");
                // Runs after the field is assigned, so every CanExecute handler sees the new
                // server.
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

        /// <summary>
        /// Holds a LANGUAGE_TYPE value as an int, for example 2 for LANGTYPE_JAPAN; like the other
        /// setters here, it notifies on every assignment, even an unchanged value, and checks no
        /// range.
        /// </summary>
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

        /// <summary>
        /// 顔画像一覧から検索顔を設定するCommand
        /// </summary>
        public ICommand SetFaceImageFromListCommand
        {
            get
            {
                // The first read builds the command, and later reads return the same instance, so
                // bindings and RaiseCanExecuteChanged act on one object.
                if (this._cmdSetFaceImageFromList == null)
                    this._cmdSetFaceImageFromList = new DelegateCommand()
                    {
                        ExecuteHandler = SetFaceImageFromListExecute,
                        CanExecuteHandler = SetFaceImageFromListCanExecute
                    };
                return this._cmdSetFaceImageFromList;
            }
        }

        /// <summary>
        /// スナップショットから検索顔を設定するCommand
        /// </summary>
        public ICommand SetFaceImageFromSnapCommand
        {
            get
            {
                if (this._cmdSetFaceImageFromSnap == null)
                    this._cmdSetFaceImageFromSnap = new DelegateCommand()
                    {
                        ExecuteHandler = SetFaceImageFromSnapExecute,
                        CanExecuteHandler = SetFaceImageFromSnapCanExecute
                    };
                return this._cmdSetFaceImageFromSnap;
            }
        }

        /// <summary>
        /// 選択結果の詳細を表示するCommand
        /// </summary>
        public ICommand ShowDtlCommand
        {
            get
            {
                // Showing details, HTML output and face filtering each have their own CanExecute
                // handler, so they can be enabled independently.
                if (this._cmdShowDtl == null)
                    this._cmdShowDtl = new DelegateCommand()
                    {
                        ExecuteHandler = ShowDtlEventExecute,
                        CanExecuteHandler = ShowDtlEventCanExecute
                    };
                return this._cmdShowDtl;
            }
        }

        /// <summary>
        /// 選択結果をHTML出力するCommand
        /// </summary>
        public ICommand OutPutHtmlCommand
        {
            get
            {
                if (this._cmdOutPutHtml == null)
                    this._cmdOutPutHtml = new DelegateCommand()
                    {
                        ExecuteHandler = OutPutHtmlExecute,
                        CanExecuteHandler = OutPutHtmlCanExecute
                    };
                return this._cmdOutPutHtml;
            }
        }

        /// <summary>
        /// 結果一覧をHTML出力するCommand
        /// </summary>
        public ICommand ListOutPutHtmlCommand
        {
            get
            {
                // Unlike the others, this command sets no CanExecuteHandler, so its enabled state
                // is whatever DelegateCommand gives without one.
                if (this._cmdListOutPutHtml == null)
                    this._cmdListOutPutHtml = new DelegateCommand()
                    {
                        ExecuteHandler = ListOutPutHtmlExecute
                    };
                return this._cmdListOutPutHtml;
            }
        }

        /// <summary>
        /// 選択結果を顔検索の条件にするCommand
        /// </summary>
        public ICommand SetFaceFilterCommand
        {
            get
            {
                if (this._cmdSetFaceFilter == null)
                    this._cmdSetFaceFilter = new DelegateCommand()
                    {
                        ExecuteHandler = SetFaceFilterEventExecute,
                        CanExecuteHandler = SetFaceFilterEventCanExecute
                    };
                return this._cmdSetFaceFilter;
            }
        }

        /// <summary>
        /// 選択結果の顔を新規登録するCommand
        /// </summary>
        public ICommand NewRegistCommand
        {
            get
            {
                // New and additional registration reuse SetFaceFilterEventCanExecute, so these two
                // and the face-filter command are enabled and disabled together.
                if (this._cmdNewRegist == null)
                    this._cmdNewRegist = new DelegateCommand()
                    {
                        ExecuteHandler = NewRegistEventExecute,
                        CanExecuteHandler = SetFaceFilterEventCanExecute
                    };
                return this._cmdNewRegist;
            }
        }

        /// <summary>
        /// 選択結果の顔を追加登録するCommand
        /// </summary>
        public ICommand AddRegistCommand
        {
            get
            {
                if (this._cmdAddRegist == null)
                    this._cmdAddRegist = new DelegateCommand()
                    {
                        ExecuteHandler = AddRegistEventExecute,
                        CanExecuteHandler = SetFaceFilterEventCanExecute
                    };
                return this._cmdAddRegist;
            }
        }

        /// <summary>
        /// 他タブの顔を検索顔1に設定するCommand
        /// </summary>
        public ICommand SetFilter1ByOtherTabCommand
        {
            get
            {
                // Both filter-slot commands and QuickSearch share
                // SetFilterByOtherTabEventCanExecute, so all three follow the same enable rule.
                if (this._cmdSetFilter1ByOtherTab == null)
                    this._cmdSetFilter1ByOtherTab = new DelegateCommand()
                    {
                        ExecuteHandler = SetFilter1ByOtherTabEventExecute,
                        CanExecuteHandler = SetFilterByOtherTabEventCanExecute
                    };
                return this._cmdSetFilter1ByOtherTab;
            }
        }

        /// <summary>
        /// 他タブの顔を検索顔2に設定するCommand
        /// </summary>
        public ICommand SetFilter2ByOtherTabCommand
        {
            get
            {
                if (this._cmdSetFilter2ByOtherTab == null)
                    this._cmdSetFilter2ByOtherTab = new DelegateCommand()
                    {
                        ExecuteHandler = SetFilter2ByOtherTabEventExecute,
                        CanExecuteHandler = SetFilterByOtherTabEventCanExecute
                    };
                return this._cmdSetFilter2ByOtherTab;
            }
        }

        /// <summary>
        /// 他タブの顔でそのまま検索するCommand
        /// </summary>
        public ICommand QuickSearchCommand
        {
            get
            {
                if (this._cmdQuickSearch == null)
                    this._cmdQuickSearch = new DelegateCommand()
                    {
                        ExecuteHandler = QuickSearchEventExecute,
                        CanExecuteHandler = SetFilterByOtherTabEventCanExecute
                    };
                return this._cmdQuickSearch;
            }
        }

        /// <summary>
        /// Bound controls ask each command's CanExecute again (it reads the server list, the selected result and
        /// whether a search or fetch is running).
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            ((DelegateCommand)this.SetFaceImageFromListCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.SetFaceImageFromSnapCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.ShowDtlCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.OutPutHtmlCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.ListOutPutHtmlCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.SetFaceFilterCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.NewRegistCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.AddRegistCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.SetFilter1ByOtherTabCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.SetFilter2ByOtherTabCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)this.QuickSearchCommand).RaiseCanExecuteChanged();
        }
    }
}
