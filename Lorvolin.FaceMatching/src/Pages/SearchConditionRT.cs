/*
 * Bundles the parameters of one search into a plain object of settable properties. The constructor
 * fills the unit, guid list, date strings, user id, area, detect status and selected category with
 * its name. Two properties are not covered by the constructor and keep their defaults until
 * assigned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Pages
{
    public class SearchConditionRT
    {
        public FMUnit FMUnit { get; set; }
        public ArrayList guidList { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string userid { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays false unless assigned afterward.
        /// </summary>
        public bool IsDelAlmContain { get; set; }
        /// <summary>
        /// Also left out of the constructor; it stays null until assigned.
        /// </summary>
        public List<string> category { get; set; }
        public string area { get; set; }
        public string detectStatus { get; set; }   
        public string selCategory { get; set; }
        public string selCategoryName { get; set; } 

        public SearchConditionRT(FMUnit fmunit, ArrayList guidList, string startDate, string endDate, string userid, string area,
                                 string detectStatus, string selcategory, string selcategoryname)
        {
            this.FMUnit = fmunit;
            // The caller's ArrayList reference is stored as is, so later changes to that list show
            // through this property.
            this.guidList = guidList;
            this.startDate = startDate;
            this.endDate = endDate;
            this.userid = userid;
            this.area = area;
            this.detectStatus = detectStatus;
            this.selCategory = selcategory;
            this.selCategoryName = selcategoryname;
        }
    }
}
