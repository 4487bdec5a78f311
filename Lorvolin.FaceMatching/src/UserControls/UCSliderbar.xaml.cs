/*
 * A WPF user control around a slider that holds a similarity threshold, mirrored as a formatted
 * string in the SliderSimilarity dependency property. The constructor seeds the slider from the
 * "FaceImageThreshold" setting, or "1.00" in the designer. The up and down handlers step the
 * slider by SliderStepCount, bounded above by SliderMaxValue and below by the search-similarity
 * floor. SearchSimilarityValue sets that floor and lifts the slider to it when needed. The mouse
 * handler reapplies the floor, copies the displayed text into SliderSimilarity and raises
 * SimilarityChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Runtime;
using System.Windows.Threading;
using System.ComponentModel;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCSliderbar.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSliderbar : UserControl
    {
        //定義デリゲートを宣言する
        public delegate void MySelectedSimilarityChangedHandler(object sender, RoutedPropertyChangedEventArgs<object> e);

        public const double SLIDER_DEFAULT_STEP = 0.01;
        public const double SLIDER_DEFAULT_MAX = 2.0;
        public const double SLIDER_DEFAULT_MIN = 0.0;
        public const double SLIDER_DEFAULT_START = 1.0;

        #region プロパティの扱い
        private double SliderStepCountProperty = SLIDER_DEFAULT_STEP;

        private double SliderMaxValueProperty = SLIDER_DEFAULT_MAX;

        private double SliderMinValueProperty = SLIDER_DEFAULT_MIN;

        /// <summary>
        /// Lower bound for stepping down and for the mouse handler; it stays 0.0 until
        /// SearchSimilarityValue is set.
        /// </summary>
        private double _dblSearchSimilarityValue = 0.0;
        public double SliderStepCount
        {
            set
            {
                SliderStepCountProperty = value;
            }
            get
            {
                return SliderStepCountProperty;
            }
        }

        public double SliderMaxValue
        {
            set
            {
                SliderMaxValueProperty = value;
            }
            get
            {
                return SliderMaxValueProperty;
            }
        }

        public double SliderMinValue
        {
            set
            {
                SliderMinValueProperty = value;
            }
            get
            {
                return SliderMinValueProperty;
            }
        }

        public double SliderCurrentValue
        {
            get
            {
                return this.SimilaritySlider.Value;
            }
            set
            {
                this.SimilaritySlider.Value = value;
                // Keeps the string property in step with the slider; SliderSimilarity stores the
                // text formatted by GetSimilarityString.
                SliderSimilarity = value.ToString();
            }
        }

        public string Label1Text
        {
            set
            {
                this.label1.Content = value;
            }
            get
            {
                return (string)this.label1.Content;
            }
        }

        public string SearchSimilarityValue
        {
            set
            {
                double dblSearchSimilarity = 0;
                if (value != null)
                {
                    // The text is parsed only when the "FaceResultSimDisp" setting is 1. In every
                    // other case, including null or unparseable text, the floor becomes 0.
                    // TryParse here uses the current culture.
                    if(1 == Utilitys.CommonUtil.GetAsInt("FaceResultSimDisp"))
                    {
                        if(Double.TryParse(value,out dblSearchSimilarity) != true)
                        {
                            dblSearchSimilarity = 0;
                        }
                    }
                }

                _dblSearchSimilarityValue = dblSearchSimilarity;
                // This only raises the slider and never lowers it. For example, with the slider at
                // 0.80 and a value of "0.95", the slider moves to 0.95. With the slider at 1.20,
                // it stays where it is.
                if(SliderCurrentValue < _dblSearchSimilarityValue)
                {
                    SliderCurrentValue = _dblSearchSimilarityValue;
                }
            }
            get
            {
                return _dblSearchSimilarityValue.ToString();
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event MySelectedSimilarityChangedHandler SimilarityChanged;

        protected void SimilarityChangeThrow(RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (SimilarityChanged != null)
                {
                    SimilarityChanged(this, e);
                }
            }
            catch (Exception ex)
            {
                // Any exception from a subscriber is wrapped in FaceMatchingException and
                // rethrown, so the mouse handler's catch passes it to AfterProc.
                throw new Utilitys.FaceMatchingException(ex);
            }
        }

        public UCSliderbar()
        {
            InitializeComponent();
            string sliderValue = string.Empty;
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                sliderValue = "1.00";
            }
            else
            {
                sliderValue = Utilitys.CommonUtil.GetAsString("FaceImageThreshold");
            }

            // The invariant culture makes "1.00" parse as 1.0 in any locale. A non-numeric setting
            // throws FormatException out of the constructor.
            double convertValue = Convert.ToDouble(sliderValue, CultureInfo.InvariantCulture);
            // The range checked here is the slider's own Minimum and Maximum, not the
            // SliderMinValue and SliderMaxValue fields.
            if (convertValue > this.SimilaritySlider.Maximum || convertValue < this.SimilaritySlider.Minimum)
            {
                SliderSimilarity = "1.04";
                this.SimilaritySlider.Value = 1.04;
            }
            else
            {
                SliderSimilarity = sliderValue;
                this.SimilaritySlider.Value = convertValue;
            }
        }

        /// <summary>
        /// 警戒度合の依存プロパティ
        /// </summary>
        public static readonly DependencyProperty SliderSimilarityProperty =
        DependencyProperty.Register(
        "SliderSimilarity", typeof(string), typeof(UCSliderbar),
        new UIPropertyMetadata("0.00"));

        #region 警戒度合の値
        /// <summary>
        /// 警戒度合のプロパティ
        /// </summary>
        public string SliderSimilarity
        {
            set
            {
                // The stored value is the formatted string rather than the raw input. Listeners
                // are notified under the name "Similarity".
                this.SetValue(SliderSimilarityProperty, Utilitys.CommonUtil.GetSimilarityString(value));
                FirePropertyChanged("Similarity");
            }
            get
            {
                return (string)this.GetValue(SliderSimilarityProperty);
            }
        }
        #endregion

        private void SimularityText_ValueUp(object sender, RoutedEventArgs e)
        {
            try
            {
                // The check runs before the step, so one step can pass SliderMaxValue. For
                // example, with step 0.01 and max 2.0, a value of 1.995 becomes 2.005 before the
                // slider's own range coerces it.
                if (SimilaritySlider.Value >= SliderMaxValueProperty) return;
                SimilaritySlider.Value += SliderStepCountProperty;
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void SimularityText_ValueDown(object sender, RoutedEventArgs e)
        {
            try
            {
                // The floor here is the search similarity, not SliderMinValue. With a floor of
                // 0.95 and a value of 0.955, one step gives 0.945. The mouse handler later lifts
                // the value back to the floor.
                if (SimilaritySlider.Value <= _dblSearchSimilarityValue) return;
                SimilaritySlider.Value -= SliderStepCountProperty;
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void SimularityText_ValueChanged(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The floor is reapplied before the value is published, so subscribers never see a
                // threshold below the search similarity.
                if (SimilaritySlider.Value < _dblSearchSimilarityValue)
                {
                    SliderCurrentValue = _dblSearchSimilarityValue;
                }
                // The text comes from the displayed label rather than Slider.Value, so the
                // property matches what the user sees. The event args carry the sender as both the
                // old and new value.
                SliderSimilarity = SimularityText.Content.ToString();
                SimilarityChangeThrow(new RoutedPropertyChangedEventArgs<object>(sender, sender));
            }
            catch (Exception ex)
            {
                Utilitys.ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
    }
}
