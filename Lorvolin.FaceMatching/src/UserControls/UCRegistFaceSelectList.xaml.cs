/*
 * Displays registered person records in a ListView whose GridView columns are set in XAML, and
 * lets a host react to selection, double-click and a filter menu through events. The constructor
 * builds the XAML and, outside the designer, calls LoadPerson(null, 0). Initialize must then be
 * handed the engine; it also hides the Area header and column when the area check fails. The page
 * size depends on a version check.
 */
using Lorvolin.FMGenetec.Sdk;
using Lorvolin.FMGenetec.Sdk.Entities;
using Genetec.Sdk;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls
{
    public partial class UCRegistFaceSelectList : ucDateTimeContain
    {
        public UCRegistFaceSelectList()
        {
            try
            {
                this.InitializeComponent();

                //VSﾌﾟﾚﾋﾞｭｰではこれより後ﾛｼﾞｯｸ呼出さないように変更
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    // Returning here keeps LoadPerson and anything after it from running in the
                    // designer preview.
                    return;
                }
                LoadPerson(null,0);
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
            }
        }



        /// <summary>
        /// Stays null until Initialize is called.
        /// </summary>
        private Genetec.Sdk.IEngine _sdk = null;
        public void Initialize(Genetec.Sdk.IEngine sdk)
        {
            // Stored before the try block, so the engine is kept even if hiding the column throws.
            this._sdk = sdk;

            try
            {
                if(CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK())==false)
                {
                    head_Area.Visibility = Visibility.Collapsed;
                    GridView gvInfo = registerListview.View as GridView;
                    foreach (GridViewColumn gvColumn in gvInfo.Columns)
                    {
                        GridViewColumnHeader hd = gvColumn.Header as GridViewColumnHeader;
                        if (hd != null)
                        {
                            string strHd = hd.Tag.ToString();
                            // The column is found by its header Tag, not by its position or its
                            // header text.
                            if (strHd == "Area")
                            {
                                // A width of zero hides the column but leaves it in Columns, so
                                // column order and bindings are unchanged.
                                gvColumn.Width = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
            }

        }

        public event MySelectionChange SelectionChangeEvent;
        public event MyMouseDoubleClickOnList MouseDoubleClickOnListEvent;


        public event MySelAsFilterMenuOnList SelAsFilterMenuOnList;


        public IEnumerable<RefferPersonData> ListItems
        {
            get
            {

                // When the list is empty this returns null, not an empty sequence, so callers must
                // check for null.
                if ((registerListview.Items == null) || 
                    ((registerListview.Items != null) &&
                    (registerListview.Items.Count == 0)))
                {
                    return null;
                }
                // The cast only works if ItemsSource was set to a sequence of RefferPersonData.
                return (IEnumerable<RefferPersonData>)registerListview.ItemsSource;
            }
            set
            {

                registerListview.ItemsSource = value;

            }

        }

        //総件数
        private int _TotalItemCount = 0;
        public int TotalItemCount
        {
            get
            {
                return _TotalItemCount;
            }
            set
            {
                // The value is only stored here and is not worked out from the list.
                _TotalItemCount = value;
            }
        }

        //1ページ当りの件数


        public int ItemCountPerPage
        {
            get
            {
                // When the check passes this gives the field's 100, otherwise the fixed 1000, so
                // the same control uses two page sizes.
                if (Utilitys.CommonUtil.IsOverFMVer5_00() == true)
                {
                    return _ItemCountPerPage;
                }
                else
                {
                    return 1000; //旧形態互換のため1000件
                }
            }
        }
        private int _ItemCountPerPage = 100;

        #region private change area
        //エリア一覧
        private List<Entity> _allarea = null;

        #endregion

        #region variables for list sort

        /// <summary>
        /// Starts true, so sorting begins in ascending order.
        /// </summary>
        private bool IsSortAsc = true;

        #endregion



    }
}
