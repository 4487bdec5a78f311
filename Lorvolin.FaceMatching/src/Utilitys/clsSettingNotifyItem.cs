/*
 * Holds settings shared between views and raises PropertyChanged whenever one of them is assigned.
 * Each property keeps its value in a private backing field and writes it through Set. Set assigns
 * the field and then notifies with the name string given in that setter.
 */
using System.ComponentModel;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 設定通知情報
    /// Settings shared by the views (CommonUtil.SettingNotifyItem); a change raises PropertyChanged
    /// with the property's name.
    /// </summary>
    public class clsSettingNotifyItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until a listener subscribes; Set's null-conditional call then raises nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private int _fmUnitVersion;
        private bool _isCertValidation;
        private bool _isDispFaceFrameOnAlarm;
        private int _thumbSlideValue;
        private bool _isAlarmDeleteCheckWindowNoDisp;
        private bool _isAlarmDeletePerfectry;
        private bool _isFaceAlmDeleteTheadRunning;

        /// <summary>接続中のFMユニットのI/Fバージョン (e.g. 601)</summary>
        public int FMUnitVersion { get { return _fmUnitVersion; } set { Set(ref _fmUnitVersion, value, "FMUnitVersion"); } }

        /// <summary>サーバー証明書を検証するか</summary>
        public bool IsCertValidation { get { return _isCertValidation; } set { Set(ref _isCertValidation, value, "IsCertValidation"); } }

        /// <summary>アラームで顔枠を表示するか</summary>
        public bool IsDispFaceFrameOnAlarm { get { return _isDispFaceFrameOnAlarm; } set { Set(ref _isDispFaceFrameOnAlarm, value, "IsDispFaceFrameOnAlarm"); } }

        /// <summary>サムネイルサイズスライダーの値 (constants.xml ThumbSize&lt;n&gt;)</summary>
        public int ThumbSlideValue { get { return _thumbSlideValue; } set { Set(ref _thumbSlideValue, value, "ThumbSlideValue"); } }

        /// <summary>アラーム削除確認画面を表示しないか</summary>
        public bool IsAlarmDeleteCheckWindowNoDisp { get { return _isAlarmDeleteCheckWindowNoDisp; } set { Set(ref _isAlarmDeleteCheckWindowNoDisp, value, "IsAlarmDeleteCheckWindowNoDisp"); } }

        /// <summary>アラームを完全削除するか</summary>
        public bool IsAlarmDeletePerfectry { get { return _isAlarmDeletePerfectry; } set { Set(ref _isAlarmDeletePerfectry, value, "IsAlarmDeletePerfectry"); } }

        /// <summary>アラーム削除スレッド実行中か</summary>
        public bool IsFaceAlmDeleteTheadRunning { get { return _isFaceAlmDeleteTheadRunning; } set { Set(ref _isFaceAlmDeleteTheadRunning, value, "IsFaceAlmDeleteTheadRunning"); } }

        /// <summary>
        /// There is no equality check, so assigning the value a property already holds still raises
        /// the event. The name is passed to listeners exactly as written, so it must match the
        /// property's name.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            field = value;
            // Raised after the assignment, so a handler that reads the property sees the new
            // value.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
