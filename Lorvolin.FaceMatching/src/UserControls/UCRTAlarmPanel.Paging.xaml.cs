/*
 * Reads the paging fields data_count and page_num from a dynamic result, giving an empty string
 * when a field is absent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls
{
    public partial class UCRTAlarmPanel : ucDateTimeContain
    {
        private string IsDataCountExist(dynamic data)
        {
            String rtn = String.Empty;
            try
            {
                // Binds at run time, so a missing member or a non-string value such as a number
                // throws and yields empty.
                rtn = data.data_count;
            }
            catch (Exception e)
            {
                rtn = String.Empty;
            }
            return rtn;
        }

        private string IsPageNumExist(dynamic data)
        {

            string rtn = String.Empty;
            try
            {
                // Same empty-string fallback as data_count.
                rtn = data.page_num;
            }

            catch (Exception e)
            {
                rtn = String.Empty;
            }
            return rtn;
        }
        
    }
}
