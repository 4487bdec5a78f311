/*
 * Carries the outcome of a failed exchange with the face matching interface, in one of two forms.
 * The constructor taking an InterfaceHeader records the first status and error code values from
 * the response and marks the result as an interface error; the string constructors mark it as an
 * application error with its own code and optional warning text. Callers then ask the Is...
 * properties to classify the failure instead of comparing raw codes themselves.
 */
using System;
using System.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// エラー解析結果クラス
    /// </summary>
    public class ErrResult
    {
        /// <summary>
        /// エラーの種類を定義
        /// </summary>
        private enum ErrType
        {
            /// <summary>
            /// Response-side errors, whose codes come from the interface header.
            /// </summary>
            ASF900 = 0, //リターンのことを指します（I/Fのやり取りで使用されるエラーコード）
            OTHER   //アプリケーションが独自で判定するエラー
        }
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ(IF応答データの読み込みができた場合)
        /// </summary>
        /// <param name="fmUnitNumber">FMUnitの数</param>
        /// <param name="header">Noneリターン受信後のAPI応答データ</param>
        public ErrResult(int fmUnitNumber, InterfaceHeader header)
        {
            // Any exception while reading the header is swallowed, so an array that is present but
            // empty leaves XStatus and XErrorCode as empty strings while the type and unit count
            // already set here are kept.
            try
            {
                _errType = ErrType.ASF900;
                FMUnitNumber = fmUnitNumber;
                // Only the first element of each header array is used; a null array gives an empty
                // string.
                _XStatus = (header.XStatus != null) ? header.XStatus[0] : string.Empty;
                _XErrorCode = (header.XErrorCode != null) ? header.XErrorCode[0] : string.Empty;
            }
            catch { }
        }
        /// <summary>
        /// コンストラクタ(IF応答データの読み込みができなかった場合)
        /// </summary>
        /// <param name="otherErrCode">OTHERエラーコード</param>
        public ErrResult(string otherErrCode)
        {
            _errType = ErrType.OTHER;
            _otherErrCode = otherErrCode;
        }

        /// <summary>
        /// コンストラクタ(IF応答データの読み込みができなかった場合)
        /// </summary>
        /// <param name="otherErrCode">OTHERエラーコード</param>
        /// <param name="warn_kind">警告の種類</param>
        /// <param name="warn_description">警告の詳細</param>
        public ErrResult(string otherErrCode, string warn_kind, string warn_description)
        {
            _errType = ErrType.OTHER;
            _otherErrCode = otherErrCode;
            _warn_kind = warn_kind;
            _warn_description = warn_description;
        }
        #endregion
        #region プロパティ
        public int FMUnitNumber { set; get; }
        public string XStatus { get { return _XStatus; } }
        public string XErrorCode { get { return _XErrorCode; } }
        /// <summary>
        /// TryParse sets i to 0 when parsing fails, so a missing or non-numeric code reads as 0
        /// rather than throwing; for example "0601" gives 601 and "" gives 0.
        /// </summary>
        public int XErrorCodeInt
        {
            get 
            {
                int i = 0;
                try
                {
                    if (int.TryParse(_XErrorCode, out i))
                        return i;
                }
                catch{}
                return i;
            }
        }
        public string OtherErrCode{get { return _otherErrCode; }}
        public bool IsOtherError { get { return _errType == ErrType.OTHER; } }
        public bool IsASF900Error { get { return _errType == ErrType.ASF900; } }
        /// <summary>
        /// Uses the parsed number, so leading zeros in the code text make no difference to this
        /// check.
        /// </summary>
        public bool IsXErrAuth { get { return XErrorCodeInt == 601; } }
        /// <summary>
        /// True on an exact match with the constant or when the code text contains the given
        /// substring anywhere.
        /// </summary>
        public bool IsCertificateError { get { return (XErrorCode == FaceMatchingConst.REG_FACE_CERTIFICATION_ERROS) || (XErrorCode.Contains("0603")); } }
        public bool IsExpiredDate { get { return XErrorCode == FaceMatchingConst.REG_FACE_EXPIRED_DATE; } }
        public bool IsNameMismatch { get { return XErrorCode == FaceMatchingConst.REG_FACE_NAME_MISMATCH; } }

        public string WarnKind { get { return _warn_kind; } }
        public string WarnDescription { get { return _warn_description; } }
        #endregion
        /// <summary>
        /// エラーコード解析結果文字列
        /// </summary>
        private string _XStatus = string.Empty;
        private string _XErrorCode = string.Empty;
        private ErrType _errType = ErrType.ASF900;
        private string _otherErrCode = string.Empty;

        // 警告の種類
        private string _warn_kind = string.Empty;
        // 警告の詳細
        private string _warn_description = string.Empty;
    }
}
