/*
 * Holds display settings, each a text plus an integer state where 0 means hidden, together with
 * the WPF converters and behaviors that turn those settings into layout, text and input rules.
 * Settings are built from a dynamic item read at runtime, and the two subclasses add either a type
 * tag or a list of code and text pairs. Bindings pass states and values into the converters, which
 * return row heights, Visibility, joined names, looked-up text or formatted dates. Several
 * converters swallow errors and return a fallback. ScrollIntoViewBehavior acts on ListBox
 * selection, and the TextBoxBehaviors attached property filters TextBox input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// Setting a property raises PropertyChanged through the base class so that bound converters
    /// recompute; the constructors write the backing fields directly and raise nothing.
    /// </summary>
    public class KnowWhoDispSetting : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The converters compare states against this with boxed-int equality, so only an int 0
        /// counts as hidden; any other value, including a 0 of another numeric type, counts as
        /// shown.
        /// </summary>
        public static int DISP_STATE_FALSE = 0;

        private int _intDispState;
        private string _strDispText;

        public int DispState
        {
            get { return this._intDispState; }
            set { this._intDispState = value; this.RaisePropertyChanged("DispState"); }
        }

        public string DispText
        {
            get { return this._strDispText; }
            set { this._strDispText = value; this.RaisePropertyChanged("DispText"); }
        }

        /// <summary>
        /// Because item is dynamic, IsDefined, member reads and casts all bind at runtime, and any
        /// failure lands in the empty catch with the fields left as set so far. A missing "text"
        /// leaves DispText null, unlike the parameterless constructor's empty string.
        /// </summary>
        public KnowWhoDispSetting(dynamic item)
        {
            try
            {
                // 表示テキストの設定
                if (item.IsDefined("text"))
                {
                    this._strDispText = StringRestriction((string)item.text, 20);
                }

                // 表示ステータスの設定
                if (item.IsDefined("visible"))
                {
                    // If visible can't be converted to int, the conversion throws and the catch
                    // leaves the state at its default 0.
                    this._intDispState = (int)item.visible;
                }
                else
                {
                    this._intDispState = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// Used when there is no source item: the setting is hidden and has empty text.
        /// </summary>
        public KnowWhoDispSetting()
        {
            try
            {
                this._intDispState = 0;
                this._strDispText = "";
            }
            catch { }
        }

    }

    /// <summary>
    /// Adds the type tag that ValueToDispTypeConverter switches on; only "date" gets special
    /// formatting, and any other tag, including the default "string", passes the value through
    /// unchanged.
    /// </summary>
    public class KnowWhoDispSetting_PlusType : KnowWhoDispSetting
    {

        private string _strDispType;

        public string DispType
        {
            get { return this._strDispType; }
            set { this._strDispType = value; this.RaisePropertyChanged("DispType"); }
        }

        public KnowWhoDispSetting_PlusType()
          : base()
        {
            try
            {
                this._strDispType = "string";
            }
            catch { }
        }

        /// <summary>
        /// The cast to object is needed because C# can't dynamically dispatch a constructor
        /// initializer; an object argument still binds to the base constructor with the dynamic
        /// parameter.
        /// </summary>
        public KnowWhoDispSetting_PlusType(dynamic item)
          : base((object)item)
        {
            try
            {
                this._strDispType = item.IsDefined("type") ? (string)item.type : "string";
            }
            catch { }
        }

    }

    /// <summary>
    /// Adds the code and text pairs that DispValueConverter searches to turn a stored code into
    /// display text.
    /// </summary>
    public class KnowWhoDispSetting_PlusValue : KnowWhoDispSetting
    {

        private ObservableCollection<KnowWhoDispValue> _colDispValue;

        public ObservableCollection<KnowWhoDispValue> DispValue
        {
            get { return this._colDispValue; }
            set { this._colDispValue = value; this.RaisePropertyChanged("DispValue"); }
        }

        public KnowWhoDispSetting_PlusValue()
          : base()
        {
            try
            {
                this._colDispValue = new ObservableCollection<KnowWhoDispValue>();
            }
            catch { }
        }

        /// <summary>
        /// Fills DispValue from the item's "values" list of "code: text" strings.
        /// </summary>
        public KnowWhoDispSetting_PlusValue(dynamic item)
          : base((object)item)
        {
            // Created outside the try so DispValue is never null even when reading values fails;
            // entries added before a failure stay in the list.
            this._colDispValue = new ObservableCollection<KnowWhoDispValue>();
            try
            {
                if (item.IsDefined("values"))
                {
                    foreach (var value in item.values)
                    {
                        this._colDispValue.Add(new KnowWhoDispValue((string)value));
                    }
                }
            }
            catch { }
        }

    }

    [ValueConversion(typeof(int), typeof(string))]
    public class IntToRowHeightConverter : IValueConverter
    {
        /// <summary>
        /// Returns the converter parameter as the height string when shown and "0" when hidden; for
        /// example, state 1 with parameter "30" gives "30". The parameter must be a string or the
        /// cast throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String ret = "0";

            if (!value.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
            {
                ret = (string)parameter;
            }

            return ret;
        }

        /// <summary>
        /// Binding is one-way; this returns 0 whatever the input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }


    [ValueConversion(typeof(int), typeof(Visibility))]
    public class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed rather than Hidden, so a hidden element takes no layout space.
            Visibility ret = Visibility.Collapsed;

            if (!value.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
            {
                ret = Visibility.Visible;
            }
            

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }


    [ValueConversion(typeof(object[]), typeof(string))]
    public class DispValueConverter : IMultiValueConverter
    {

        /// <summary>
        /// Takes the last ObservableCollection and the last string among values, in any order, then
        /// returns the DispText of the first entry whose SendValue equals that string, or "-" when
        /// no entry matches.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<KnowWhoDispValue> colDispValue = null;

            // 出力用
            string strOutValue = "";

            try
            {
                // 抽出値の取得
                foreach (var value in values)
                {
                    if (value is ObservableCollection<KnowWhoDispValue>)
                    {
                        colDispValue = (ObservableCollection<KnowWhoDispValue>)value;
                    }
                    else if (value is string)
                    {
                        strOutValue = (string)value;
                    }
                }

                // 表示文字に変換
                try
                {

                    // With no collection among the values, Where throws ArgumentNullException and
                    // the inner catch returns the raw string unchanged; for example, values
                    // holding only "03" give "03".
                    var dispValue = from p
                                    in colDispValue
                                    where p.SendValue.Equals(strOutValue)
                                    select p;

                    if (dispValue != null && dispValue.Count() > 0)
                    {
                        // For example, entries with SendValue "01" and "02" and an input of "02"
                        // return the second entry's DispText.
                        strOutValue = dispValue.ToArray()[0].DispText;
                    }
                    else
                    {
                        strOutValue = "-";
                    }

                }
                catch { }

            }
            catch { }

            return strOutValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(object[]), typeof(string))]
    public class NameTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects seven values: name parts at 0 to 2, the whole-name state at 3, and each part's
        /// own state at 4 to 6. Shown, non-empty parts are joined with single spaces, so "A", "",
        /// "C" with all states 1 gives "A C". A null state or fewer than seven values throws into
        /// the catch, which returns whatever was joined so far.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = "";

            try
            {
                if ((int)values[3] != KnowWhoDispSetting.DISP_STATE_FALSE)
                {

                    if (!string.IsNullOrEmpty((string)values[0]) && (int)values[4] != KnowWhoDispSetting.DISP_STATE_FALSE)
                    {
                        ret = (string)values[0];
                    }

                    if (!string.IsNullOrEmpty((string)values[1]) && (int)values[5] != KnowWhoDispSetting.DISP_STATE_FALSE)
                    {
                        if (!string.IsNullOrEmpty(ret))
                        {
                            ret += " ";
                        }

                        ret += (string)values[1];
                    }

                    if (!string.IsNullOrEmpty((string)values[2]) && (int)values[6] != KnowWhoDispSetting.DISP_STATE_FALSE)
                    {
                        if (!string.IsNullOrEmpty(ret))
                        {
                            ret += " ";
                        }

                        ret += (string)values[2];
                    }
                }
            }
            catch { }

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(int[]), typeof(GridLength))]
    public class NameRowHeightConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] gates the whole block, and each later value exactly equal to int 1 adds the
        /// parameter parsed as an int. A non-zero sum then gets 28 more for the text field.
        /// Example: parameter "20" with two parts at 1 gives 20 + 20 + 28 = 68. Unlike the other
        /// converters, a state such as 2 is not counted here.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int rowHeight = 0;

            try
            {
                // 1行の人情報表示欄の高さ
                int intTextField = 28;

                if (!values[0].Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
                {

                    for (int i = 1; i < values.Length; i++)
                    {
                        if (values[i].Equals(1))
                        {
                            // Every match parses the same parameter, so a non-integer parameter
                            // throws on the first match and the catch leaves the height at 0.
                            rowHeight += int.Parse((string)parameter);
                        }
                    }

                    if (!rowHeight.Equals(0))
                    {
                        rowHeight += intTextField;
                    }

                }

            }
            catch { }

            return (new GridLength(rowHeight));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

    }

    [ValueConversion(typeof(int[]), typeof(Visibility))]
    public class NameVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the visibility of the whole name block, the rest are the name parts'
        /// states: visible when the block and at least one part are shown.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0].Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
            {
                return Visibility.Collapsed;
            }
            // A non-int entry, such as an unset binding value, fails Equals against int 0 and so
            // counts as a shown part.
            return values.Skip(1).Any(v => !v.Equals(KnowWhoDispSetting.DISP_STATE_FALSE)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(object[]), typeof(string))]
    public class ValueToDispTypeConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the type tag, values[1] the raw value string, and for "date", values[2] is
        /// an int array of at least four elements. A null value gives "", and any tag other than
        /// "date" returns the value unchanged.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = "";

            try
            {
                if (values[1] != null)
                {
                    // Assigned before the switch, so a date that fails to parse or a short format
                    // array leaves the raw value as the result through the catch.
                    ret = (string)values[1];

                    // type毎のConverter
                    switch ((string)values[0])
                    {
                        // The value is parsed with the invariant culture, so the stored string
                        // reads the same under any UI culture. Array elements 3, 1 and 0 are then
                        // passed, in that order, after the date to GetFormatedDay.
                        case "date":
                            // 日付表示形式
                            int intDispYYYY = ((int[])values[2])[0];
                            int intDispMM = ((int[])values[2])[1];
                            int intDispDD = ((int[])values[2])[2];

                            // 日付残表示フラグ
                            int intDispFlag = ((int[])values[2])[3];

                            // 日時文字の変換
                            ret = DateTimeUtil.GetFormatedDay(
                                                DateTime.Parse(ret, System.Globalization.CultureInfo.InvariantCulture),
                                                intDispFlag,
                                                intDispMM,
                                                intDispYYYY);

                            break;
                        default:
                            break;
                    }

                }
            }
            catch { }

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// Hooks SelectionChanged on attach and unhooks it on detach, so the ListBox holds no handler
    /// for a detached behavior.
    /// </summary>
    public sealed class ScrollIntoViewBehavior : System.Windows.Interactivity.Behavior<ListBox>
    {

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectionChanged += ScrollIntoView;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= ScrollIntoView;
            base.OnDetaching();
        }

        private void ScrollIntoView(object o, SelectionChangedEventArgs e)
        {
            var lb = (ListBox)o;

            if (lb == null) return;

            if (lb.SelectedItem == null) return;


            // ContainerFromItem returns null when no container has been generated for the item,
            // for example under UI virtualization when it is far off screen; nothing scrolls in
            // that case.
            var lbi = (ListBoxItem)lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem);

            if (lbi != null) lbi.BringIntoView();
        }

    }

    /// <summary>
    /// When IsRestriction is true on a TextBox, keys are filtered and the text is reduced to ASCII
    /// letters and digits.
    /// </summary>
    public class TextBoxBehaviors
    {
      
        /// <summary>
        /// The default is false, and IsRestrictionChanged runs on every change of the value.
        /// </summary>
        public static readonly DependencyProperty IsRestrictionProperty = DependencyProperty.RegisterAttached("IsRestriction", typeof(bool), typeof(TextBoxBehaviors),new UIPropertyMetadata(false, IsRestrictionChanged));


        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetIsRestriction(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRestrictionProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetIsRestriction(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRestrictionProperty, value);
        }

      
        private static void IsRestrictionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // sender -> TextBox
            TextBox tb = sender as TextBox;

            // Targets that aren't TextBoxes are ignored.
            if (tb == null)
                return;

            // KeyDown -> pass only 0-9, A-Z and editing keys
            tb.KeyDown -= new System.Windows.Input.KeyEventHandler(OnKeyDown);

            // TextChanged -> remove non-alphanumeric characters
            tb.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(OnTextChanged);

            // Despite its name, this local holds the new value, so handlers are added only when
            // the property becomes true. Removing them first keeps a repeated true from
            // subscribing twice and lets false unsubscribe.
            bool oldValue = (bool)e.NewValue;

            if (oldValue)
            {
                tb.KeyDown += new System.Windows.Input.KeyEventHandler(OnKeyDown);
                tb.TextChanged += OnTextChanged;
            }

        }

        /// <summary>
        /// 英数字とDelete・BackSpace・Tabを通して
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;

            //判定を追加する
            if ((e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9)　// １ー９のキーボードで入力
                || (e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9)　　// テンキーの数字で入力
                || (e.Key >= System.Windows.Input.Key.A && e.Key <= System.Windows.Input.Key.Z)
                || (System.Windows.Input.Key.Delete == e.Key || System.Windows.Input.Key.Back == e.Key)
                || System.Windows.Input.Key.Tab == e.Key)

            {
                // Setting Handled to true suppresses a key. Key codes ignore Shift, so Shift+1
                // passes here and the symbol it types is stripped later by OnTextChanged.
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Removes everything but ASCII letters and digits and keeps the caret near its place in
        /// the remaining text.
        /// </summary>
        private static void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;

            //英数字だけ残す
            if (!string.IsNullOrEmpty(tb.Text))
            {
                string str = charCheck(tb.Text);
                if (!string.IsNullOrEmpty(str))
                {
                    if (tb.Text != str)
                    {
                        int index = tb.CaretIndex;
                        // Moves the caret back by the number of removed characters: "ab!c" with
                        // the caret at 3 becomes "abc" with the caret at 2. The shift counts every
                        // removed character, wherever it stood.
                        index = Math.Max(0, index - (tb.Text.Length - str.Length));

                        // Setting Text raises TextChanged again; the second pass finds the text
                        // unchanged by charCheck and does nothing more.
                        tb.Text = str;
                        tb.CaretIndex = index;
                    }
                }
                else
                {
                    // Nothing alphanumeric remained, so charCheck returned null, and assigning
                    // that clears the box.
                    tb.Text = str;
                }
            }
        }

        /// <summary>
        /// 文字チェック
        /// </summary>
        /// <param name="input"></param>
        private static string charCheck(string input)
        {
            //英数字だけ残す
            Regex objex = new Regex(@"^[0-9a-zA-Z]+$");

            // Each character is tested alone against the pattern, so only 0-9, a-z and A-Z
            // survive; full-width digits and letters of other scripts are dropped.
            List<char> cList = new List<char>();
            cList.AddRange(input.ToCharArray());

            // Stays null when no character matches, so callers get null rather than an empty
            // string.
            string result = null;

            foreach (var c in cList)
            {
                if (objex.IsMatch(c.ToString()))
                {
                    if (string.IsNullOrEmpty(result))
                    {
                        result = c.ToString();
                    }
                    else
                    {
                        result += c.ToString();
                    }
                }
            }

            return result;
        }
    }

}
