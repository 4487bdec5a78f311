/*
 * Backs the KnowWho search-condition panel. It owns one KnowWhoSearchInfo created in the
 * constructor and fills it with the face images and conditions the user picks, using the
 * KnowWhoSearchSetting to decide which fields are shown. Reading KnowWhoSearchInfo does real work:
 * it clears hidden fields and rebuilds the group and gender selections from the setting's check
 * states, so callers get conditions that match the display. Images arrive through SetKnowWhoImage,
 * keyed by a view-state number, and the clear-image command maps slot numbers onto that same
 * method. Assigning a setting, and the full clear, reset gender to the "all" value and check every
 * group.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// KnowWho照合画面のModel
    /// </summary>
    /// <remarks></remarks>
    public class KnowWhoSearchInfoPanel : NotifyPropertyChangedBase
    {
        #region  変数

        /// <summary>
        /// 検索条件情報
        /// </summary>
        private KnowWhoSearchInfo _objKnowWhoSearchInfo = null;

        /// <summary>
        /// KnowWho照合検索画面の表示情報
        /// </summary>
        private KnowWhoSearchSetting _objKnowWhoSearchSetting = null;

        /// <summary>
        /// 顔画像のクリア処理Command
        /// </summary>
        private ICommand _cmdClearFaceIamge = null;

        #endregion

        #region プロパティ

        /// <summary>
        /// 検索条件情報のプロパティ
        /// </summary>
        /// <value>検索条件情報</value>
        /// <returns>検索条件情報</returns>
        public KnowWhoSearchInfo KnowWhoSearchInfo
        {
            get
            {
                // Every read rewrites the stored conditions from the current setting. With no
                // setting assigned, the object is returned untouched.
                if (_objKnowWhoSearchSetting != null)
                {
                    if (_objKnowWhoSearchSetting.IDSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
                    {
                        this._objKnowWhoSearchInfo.ID = string.Empty;
                    }

                    // A name part is cleared when either its own field or the whole name block is
                    // hidden.
                    if (this._objKnowWhoSearchSetting.Name1Setting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE) ||
                        this._objKnowWhoSearchSetting.NameSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
                    {
                        this._objKnowWhoSearchInfo.Name1 = string.Empty;
                    }
                    if (this._objKnowWhoSearchSetting.Name2Setting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE) ||
                        this._objKnowWhoSearchSetting.NameSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
                    {
                        this._objKnowWhoSearchInfo.Name2 = string.Empty;
                    }
                    if (this._objKnowWhoSearchSetting.Name3Setting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE) ||
                        this._objKnowWhoSearchSetting.NameSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
                    {
                        this._objKnowWhoSearchInfo.Name3 = string.Empty;
                    }
                    //グループ一覧チェック設定
                    this._objKnowWhoSearchInfo.CheckedGroup.Clear();
                    // CheckedGroup has just been emptied and is refilled only while the group
                    // field is shown. When that field is hidden, the list stays empty and
                    // IsGroupAllChecked keeps whatever value it had.
                    if (!this._objKnowWhoSearchSetting.GroupSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
                    {
                        bool blnAllCheck = true;
                        this._objKnowWhoSearchInfo.IsGroupAllChecked = true;
                        foreach (KnowWhoDispValue value in this._objKnowWhoSearchSetting.GroupDispValues)
                        {
                            if (value.IsChecked)
                            {
                                this._objKnowWhoSearchInfo.CheckedGroup.Add(value.SendValue);
                            }
                            else
                            {
                                blnAllCheck = false;
                            }
                        }
                        // The flag ends true only when every group value is checked. For example,
                        // with 3 of 4 groups checked, those 3 values are sent and the flag is
                        // false. An empty group list counts as all checked.
                        this._objKnowWhoSearchInfo.IsGroupAllChecked = blnAllCheck;
                    }

                    //性別設定
                    this._objKnowWhoSearchInfo.SelectedGender = this._objKnowWhoSearchSetting.GenderAllDispValue;
                    // SelectedGender has already been set to the "all" value, and it stays that
                    // way when the gender field is hidden.
                    if (!this._objKnowWhoSearchSetting.GenderSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
                    {
                        // When the "all" option is unchecked, the first checked gender value wins.
                        // If none is checked, the "all" value stays selected.
                        if (!this._objKnowWhoSearchSetting.GenderAllDispValue.IsChecked)
                        {
                            foreach (KnowWhoDispValue value in this._objKnowWhoSearchSetting.GenderDispValues)
                            {
                                if (value.IsChecked)
                                {
                                    this._objKnowWhoSearchInfo.SelectedGender = value;
                                    break;
                                }
                            }
                        }
                    }
                }
                return _objKnowWhoSearchInfo;
            }
            set
            {
                this._objKnowWhoSearchInfo = value;
                base.RaisePropertyChanged("KnowWhoSearchInfo");
            }
        }

        /// <summary>
        /// KnowWho照合検索画面の表示情報のプロパティ
        /// </summary>
        /// <value>KnowWho照合検索画面の表示情報</value>
        /// <returns>KnowWho照合検索画面の表示情報</returns>
        public KnowWhoSearchSetting KnowWhoSearchSetting
        {
            get { return _objKnowWhoSearchSetting; }
            set
            {
                this._objKnowWhoSearchSetting = value;
                base.RaisePropertyChanged("KnowWhoSearchSetting");
                // Every newly assigned setting has its check states reset, so it starts with the
                // "all" gender selected and every group checked. Assigning null only empties
                // CheckedGroup and SelectedGender.
                this.SetServerChangedDefault();
            }
        }
        /// <summary>
        /// 顔画像のクリア処理Commandプロパティ
        /// </summary>
        /// <value>顔画像のクリア処理Command</value>
        /// <returns>顔画像のクリア処理Command</returns>
        public ICommand ClearFaceImageCommand
        {
            get
            {
                if (this._cmdClearFaceIamge == null)
                    this._cmdClearFaceIamge = new DelegateCommand()
                    {
                        ExecuteHandler = ClearFaceImageExecute,
                        CanExecuteHandler = ClearFaceImageCanExecute
                    };
                return this._cmdClearFaceIamge;
            }
        }
        #endregion

        #region 基本関数

        /// <summary>
        /// KnowWhoSearchInfoPanelのコンストラクタ
        /// </summary>
        public KnowWhoSearchInfoPanel()
        {
            try
            {
                // The search info exists from construction onward; the other members dereference
                // it without a null check.
                this._objKnowWhoSearchInfo = new KnowWhoSearchInfo();
            }
            catch
            {

            }
        }

        #endregion

        #region 検索条件のクリア

        /// <summary>
        /// 検索条件のクリア
        /// </summary>
        /// <remarks></remarks>
        public void ClearSearchInfo()
        {
            try
            {
                // Text fields and filters are reset first, then both face slots and their crop
                // rectangles are emptied.
                this.SetAllDefault();
                this._objKnowWhoSearchInfo.Face1 = null;
                this._objKnowWhoSearchInfo.Face1Uri = "";
                this._objKnowWhoSearchInfo.Face2 = null;
                this._objKnowWhoSearchInfo.Face2Uri = "";
                this._objKnowWhoSearchInfo.face1_x = null;
                this._objKnowWhoSearchInfo.face1_y = null;
                this._objKnowWhoSearchInfo.face1_w = null;
                this._objKnowWhoSearchInfo.face1_h = null;
                this._objKnowWhoSearchInfo.face2_x = null;
                this._objKnowWhoSearchInfo.face2_y = null;
                this._objKnowWhoSearchInfo.face2_w = null;
                this._objKnowWhoSearchInfo.face2_h = null;

                // The server-enabled flag is read again from CommonUtil at each clear.
                this._objKnowWhoSearchInfo.IsKnowWhoServerEnabled = CommonUtil.IsKnowWhoServerEnabled;

                ((DelegateCommand)this.ClearFaceImageCommand).RaiseCanExecuteChanged();

            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        #endregion

        #region KnowWho写真の設定
        /// <summary>
        /// KnowWho写真の設定
        /// </summary>
        /// <remarks></remarks>
        public void SetKnowWhoImage(BitmapImage img, int opeNo, string uri, KnowWhoData data)
        {
            try
            {
                // opeNo selects the slot. The two select cases fill one slot and leave the other
                // alone, while the detail case resets everything and fills slot 1 only. Any other
                // value changes nothing, although CanExecuteChanged is still raised afterwards. In
                // every case, the crop rectangle is copied from data when data is given and nulled
                // otherwise, so an earlier rectangle does not stay with a new image.
                switch (opeNo)
                {
                    case (int)VS.ViewToStateMap.KnowWhoSelectFace1://検索元1画像選択の入力
                        this._objKnowWhoSearchInfo.Face1 = img;
                        this._objKnowWhoSearchInfo.Face1Uri = uri;
                        if (data != null)
                        {
                            this._objKnowWhoSearchInfo.face1_x = data.face_x;
                            this._objKnowWhoSearchInfo.face1_y = data.face_y;
                            this._objKnowWhoSearchInfo.face1_w = data.face_w;
                            this._objKnowWhoSearchInfo.face1_h = data.face_h;
                        }
                        else
                        {
                            this._objKnowWhoSearchInfo.face1_x = null;
                            this._objKnowWhoSearchInfo.face1_y = null;
                            this._objKnowWhoSearchInfo.face1_w = null;
                            this._objKnowWhoSearchInfo.face1_h = null;
                        }
                        break;

                    case (int)VS.ViewToStateMap.KnowWhoSelectFace2://検索元2画像選択の入力
                        this._objKnowWhoSearchInfo.Face2 = img;
                        this._objKnowWhoSearchInfo.Face2Uri = uri;
                        if (data != null)
                        {
                            this._objKnowWhoSearchInfo.face2_x = data.face_x;
                            this._objKnowWhoSearchInfo.face2_y = data.face_y;
                            this._objKnowWhoSearchInfo.face2_w = data.face_w;
                            this._objKnowWhoSearchInfo.face2_h = data.face_h;
                        }
                        else
                        {
                            this._objKnowWhoSearchInfo.face2_x = null;
                            this._objKnowWhoSearchInfo.face2_y = null;
                            this._objKnowWhoSearchInfo.face2_w = null;
                            this._objKnowWhoSearchInfo.face2_h = null;
                        }
                        break;

                    // Text conditions and filters are reset and slot 2 is emptied, so afterwards
                    // the search info holds only this one face.
                    case (int)VS.ViewToStateMap.KnowWhoSelectDetailFace1://KnowWho照合一覧詳細の表示
                        this.SetAllDefault();
                        this._objKnowWhoSearchInfo.Face1 = img;
                        this._objKnowWhoSearchInfo.Face1Uri = uri;
                        this._objKnowWhoSearchInfo.Face2 = null;
                        this._objKnowWhoSearchInfo.Face2Uri = "";
                        if (data != null)
                        {
                            this._objKnowWhoSearchInfo.face1_x = data.face_x;
                            this._objKnowWhoSearchInfo.face1_y = data.face_y;
                            this._objKnowWhoSearchInfo.face1_w = data.face_w;
                            this._objKnowWhoSearchInfo.face1_h = data.face_h;
                        }
                        else
                        {
                            this._objKnowWhoSearchInfo.face1_x = null;
                            this._objKnowWhoSearchInfo.face1_y = null;
                            this._objKnowWhoSearchInfo.face1_w = null;
                            this._objKnowWhoSearchInfo.face1_h = null;
                        }
                        this._objKnowWhoSearchInfo.face2_x = null;
                        this._objKnowWhoSearchInfo.face2_y = null;
                        this._objKnowWhoSearchInfo.face2_w = null;
                        this._objKnowWhoSearchInfo.face2_h = null;
                        break;
                }
                ((DelegateCommand)this.ClearFaceImageCommand).RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                // A failure partway through leaves the slot half updated, for example the image
                // set but the rectangle unchanged.
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        #endregion

        #region 顔画像のクリア処理

        #region Executeメソッド

        /// <summary>
        /// 顔画像のクリア処理コマンド実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ClearFaceImageExecute(object parameter)
        {
            try
            {
                // parameter is a comma-separated list of slot numbers such as "1,2". Each number
                // is offset by KnowWhoCancel1Face to form the opeNo, which is passed with a null
                // image and an empty uri; the clear relies on that sum landing on one of
                // SetKnowWhoImage's cases.
                string[] id = ((string)parameter).Split(',');
                foreach (string strId in id)
                {
                    // A non-numeric entry makes int.Parse throw into AfterProc. Entries before it
                    // have already been cleared by then.
                    this.SetKnowWhoImage(null, int.Parse(strId) + (int)VS.ViewToStateMap.KnowWhoCancel1Face, "", null);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion

        #region CanExecuteメソッド

        /// <summary>
        /// 顔画像のクリア処理判定コマンド判定処理
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns>実行可能ならTrue/returns>
        private bool ClearFaceImageCanExecute(object parameter)
        {
            try
            {
                string[] id = ((string)parameter).Split(',');
                bool res = false;
                foreach (string strId in id)
                {
                    // The command is enabled when any listed slot has a face to send. For "1,2"
                    // with only SendFace2 set, the result is false after "1" and true after "2".
                    // Entries other than "1" and "2" are ignored.
                    switch (strId)
                    {
                        case "1":
                            if (!res)
                            {
                                res = (this._objKnowWhoSearchInfo.SendFace1 != null);
                            }
                            break;
                        case "2":
                            if (!res)
                            {
                                res = (this._objKnowWhoSearchInfo.SendFace2 != null);
                            }
                            break;
                    }
                }
                return res;
            }
            catch
            {
                // A null parameter fails at Split and a non-string one fails at the cast; either
                // way the command is disabled.
                return false;
            }
        }
        #endregion

        #endregion

        #region 全表示クリア用関数

        /// <summary>
        /// 表示項目を全クリア
        /// </summary>
        private void SetAllDefault()
        {
            try
            {
                // Only the text conditions are cleared here; the callers decide what happens to
                // the face images.
                this._objKnowWhoSearchInfo.ID = "";
                this._objKnowWhoSearchInfo.Name1 = "";
                this._objKnowWhoSearchInfo.Name2 = "";
                this._objKnowWhoSearchInfo.Name3 = "";
                SetServerChangedDefault();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }

        /// <summary>
        /// サーバ接続変更時クリア処理
        /// </summary>
        private void SetServerChangedDefault()
        {
            try
            {
                // SelectedGender is nulled first, so it stays null when no setting is assigned.
                // Otherwise the "all" gender option is checked and selected, each individual
                // gender is unchecked and every group is checked.
                this._objKnowWhoSearchInfo.CheckedGroup.Clear();
                this._objKnowWhoSearchInfo.SelectedGender = null;
                if (this._objKnowWhoSearchSetting != null)
                {
                    this._objKnowWhoSearchSetting.GenderAllDispValue.IsChecked = true;
                    this._objKnowWhoSearchInfo.SelectedGender = this._objKnowWhoSearchSetting.GenderAllDispValue;
                    foreach (KnowWhoDispValue value in this._objKnowWhoSearchSetting.GenderDispValues)
                    {
                        value.IsChecked = false;
                    }
                    foreach (KnowWhoDispValue value in this._objKnowWhoSearchSetting.GroupDispValues)
                    {
                        value.IsChecked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion
    }
}
