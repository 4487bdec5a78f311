/*
 * Declares callback signatures in the user-controls namespace for calendar-icon, date-time, chart,
 * age-check, list-menu, double-click and selection events. Most carry WPF event arguments, but
 * ColumnChartChangedHandler takes Windows Forms mouse arguments instead.
 */
namespace Lorvolin.FaceMatching.UserControls
{
    public delegate void CalendarIconClick(object sender, System.Windows.Input.MouseButtonEventArgs e);
    public delegate void ChangeDateTime(object sender, System.EventArgs e);   

    public delegate void ColumnChartChangedHandler(object sender, System.Windows.Forms.MouseEventArgs e);

    public delegate void SearchControlAgeCheck(object sender, System.Windows.Controls.SelectionChangedEventArgs e);

    public delegate void MySelAsFilterMenuOnList(object sender, System.Windows.RoutedEventArgs e);
    public delegate void MyMouseDoubleClickOnList(object sender, System.Windows.Input.MouseButtonEventArgs e);

    public delegate void MySelectionChange(object sender, System.Windows.Controls.SelectionChangedEventArgs e);
}
