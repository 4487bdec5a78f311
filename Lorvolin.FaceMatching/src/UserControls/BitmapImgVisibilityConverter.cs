/*
 * Turns a bound value into a WPF Visibility: null collapses the target element and any other value
 * leaves it visible, so the element takes no layout space while its source is null. Converting
 * back always yields null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Lorvolin.FaceMatching.UserControls
{
    //コンバータ
    public class BitmapImgVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibilityValue = System.Windows.Visibility.Visible;
            try
            {
                if (value == null)
                {
                    visibilityValue = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
                //エラーは無視して進める
            }
            return visibilityValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
