/*
 * Hosts a panel of UCRTAlarmParts alarm entries in RTAlarmDock, together with a page controller
 * and a similarity slider. Initialize must run after construction: it stores the workspace and
 * mode, subscribes to page changes and lays out the controls for either mode. ClearPanel empties
 * the dock and the page controller before a redraw. The date-format and similarity-visibility
 * methods push settings down to each child entry.
 */
using System;
using System.Drawing.Imaging;

using Lorvolin.FaceMatching.Utilitys;

using Genetec.Sdk.Workspace;
using Genetec.Sdk.Queries;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Plugin;
using Genetec.Sdk.Media;
using Genetec.Sdk;


using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Threading;
using System.Windows.Interop;

namespace Lorvolin.FaceMatching.UserControls
{
	public partial class UCRTAlarmPanel : ucDateTimeContain
	{
		#region delegate

		public delegate void PageChangeClick(object sender, EventArgs e);
		public event PageChangeClick PageChangeClickEvent;
		public CautionFaceSearchDelegate CautionFaceSearch;

		#endregion delegate
		#region プロパティ等の宣言

		/// <summary>
		/// Set from Initialize and only stored in this part of the class.
		/// </summary>
		private Workspace workspace { get; set; }

		/// <summary>
		/// Set once in Initialize. It picks the layout there and decides whether
		/// SimilarityVisibleSetting changes the slider.
		/// </summary>
		private bool m_blnRTAlarmMode = false;

		public bool searchedFlg { get; set; }

		public RTAlarmDataList[] rtaData { get; set; }

		public RTAlarmDataList[] ReleaseAlarm { get; private set; }

		#endregion プロパティ等の宣言

		#region コンストラクタ
		public UCRTAlarmPanel()
		{
			InitializeComponent();

			// Starts false, and nothing in this part of the class sets it again.
			searchedFlg = false;
		}
		#endregion

		//RTアラーム登録初期化
		public void Initialize(Workspace workspace, bool rtAlarmMode)
		{
			try
			{
				m_blnRTAlarmMode = rtAlarmMode;
				this.workspace = workspace;

				if (m_blnRTAlarmMode == true)
				{
					//RTアラーム登録かFace窓リストの時
					this.grd_Controller.Height = 0;
					this.grd_Controller.Visibility = Visibility.Collapsed;

					this.uCPageControler1.CurrentPageValueChanged += new EventHandler<EventArgs>(uCPageControler1_CurrentPageValueChanged);

					// The top of the range is set on both the inner slider and SliderMaxValue so
					// they agree. The shown value and the position are then reset to 0.00 and 0.
					this.uCSliderbar1.SimilaritySlider.Maximum = 2;
					this.uCSliderbar1.SliderMaxValue = Convert.ToDouble(2);
					this.uCSliderbar1.SliderSimilarity = "0.00";
					this.uCSliderbar1.SimilaritySlider.Value = 0;
					Grid.SetRowSpan(this.RTAlarmDock, 2);

					//RTアラーム登録OR監視専用アラーム画面だったら
					SetAlarmParts();
				}
				else
				{
					this.uCPageControler1.CurrentPageValueChanged += new EventHandler<EventArgs>(uCPageControler1_CurrentPageValueChanged);

					this.uCSliderbar1.Visibility = Visibility.Collapsed;
					this.uCHTMLCreate1.Visibility = Visibility.Visible;
					this.uCSliderbar1.SliderSimilarity = "0.00";
					this.uCSliderbar1.SimilaritySlider.Value = 0;
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from SetAlarmParts, reaches callers as a
				// FaceMatchingException that wraps the original.
				throw new FaceMatchingException(ex);
			}
		}

		//パネルを再描写する為にパネル内をクリアする
		public void ClearPanel()
		{
			//アラームパネルをクリアし再描写する

			this.RTAlarmDock.Children.Clear();
			this.uCPageControler1.ClearPanel();
		}

		//アラーム日付と時間、変更したカルチャーの日付と時間を比較して表示を更新する
		private void SetListDateTimeFormat()
		{
			try
			{
				// Each dock child is cast to UCRTAlarmParts. An exception from any child ends the
				// loop and is swallowed, so later entries keep their old date text.
				foreach (UCRTAlarmParts ctrl in this.RTAlarmDock.Children)
				{
					ctrl.UpdateDateTime(this.GetFormatedDateStr(AlarmDateTimeDisplayType.Day),this.GetCultureNameStr());
				}
			}
			catch (Exception)
			{
				//例外は無視する
			}
		}

		public void SimilarityVisibleSetting()
		{
			foreach (UCRTAlarmParts item in this.RTAlarmDock.Children)
			{
				item.SimilarityVisibleSetting();
			}

			// Child entries are updated in both modes, but the slider itself is changed only
			// outside RT alarm mode.
			if (m_blnRTAlarmMode == false)
			{
				if (XmlConfig.GetConstantXmlInfo(XmlConfig.ConstantsXmlConst.SETTING_SIMILARITYVISIBLE) == System.Boolean.FalseString)
				{
					this.uCSliderbar1.Visibility = Visibility.Collapsed;
					this.uCSliderbar1.SliderSimilarity = "0.00";
					this.uCSliderbar1.SimilaritySlider.Value = 0;
				}
				else
				{
					this.uCSliderbar1.Visibility = Visibility.Collapsed;
					this.uCSliderbar1.SliderSimilarity = "0.00";
					this.uCSliderbar1.SimilaritySlider.Value = 0;
				}
			}
        }
	}
}
