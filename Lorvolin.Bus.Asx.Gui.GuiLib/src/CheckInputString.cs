/*
 * Validates text typed into GUI fields in three stages: the string must be non-empty, its length
 * must fall within an inclusive min..max range, and then it must pass a field-specific rule that
 * each subclass supplies through CheckRestriction. A caller builds a checker with the string and
 * the two length bounds, then calls CheckInputData, which stops at the first failing stage and
 * returns false. Subclasses differ in the characters they accept (ASCII letters and digits, with
 * or without certain symbols), in a list of reserved names, or in a numeric range read with
 * int.Parse after a digits-only scan. The proxy-address checker and the HTTP/FTP port checkers
 * override CheckInputData to drop the empty stage, so an empty string can pass when the minimum
 * length is 0. A checker holds only the input and the bounds given at construction, and each call
 * recomputes its result from them.
 */
using System;
using System.Linq;

namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    /// <summary>
    /// チェッククラス
    /// </summary>
    public abstract class CheckInputString
    {
        /// <summary>
        /// チェック対象文字列
        /// </summary>
        protected string inputData;

        /// <summary>
        /// 最小文字列長
        /// </summary>
        protected int intMinLength;
        /// <summary>
        /// 最大文字列長
        /// </summary>
        protected int intMaxLength;

        /// <summary>
        /// 入力された値をチェックする。
        /// 同じIDが存在するか等チェックする
        /// </summary>
        /// <returns></returns>
        protected abstract bool CheckRestriction();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">チェック対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        protected CheckInputString(string target, int min, int max)
        {
            // These values are read by CheckEmpty, CheckLength and every CheckRestriction. Target
            // is not checked for null, so a null string throws a NullReferenceException when
            // Length is read in CheckEmpty or CheckLength.
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
            
        }

        /// <summary>
        /// チェック対象文字列
        /// </summary>
        public string InputData
        {
            get
            {
                return inputData;
            }
        }
        /// <summary>
        /// 最小文字列長
        /// </summary>
        public int IntMinLength
        {
            get
            {
                return intMinLength;
            }
        }
        /// <summary>
        /// 最大文字列長 
        /// </summary>
        public int IntMaxLength
        {
            get
            {
                return intMaxLength;
            }
        }

        /// <summary>
        /// チェック対象文字列の空文字列検査
        /// </summary>
        /// <remarks>
        /// 長さが 0 の文字列には、false を返す。
        /// </remarks>
        /// <returns>チェック結果</returns>
        private bool CheckEmpty()
        {
            // Only a zero-length string gives false. Whitespace-only input such as " " has length
            // 1 and passes this stage, so any blank-rejection beyond "" is up to the subclass
            // rules.
            if (inputData.Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 文字列長チェック
        /// </summary>
        /// <remarks>
        /// 入力文字列が、最小文字列長以上で、最大文字列長以下かを返す。
        /// </remarks>
        /// <returns>文字列長チェック結果</returns>
        protected bool CheckLength()
        {
            // Both bounds are inclusive. With min 1 and max 5, lengths 1 through 5 pass, while 0
            // and 6 fail. Length counts UTF-16 chars, so a character outside the Basic
            // Multilingual Plane counts as two. This method is protected so the overriding
            // CheckInputData methods that skip CheckEmpty can still call it.
            if (inputData.Length < intMinLength
            || inputData.Length > intMaxLength)
            {
                return false;
            }
            return true;// OK
        }

        /// <summary>
        /// ユーザ入力チェック
        /// チェック対象文字から取得したユーザ入力の妥当性を確認する。
        /// </summary>
        /// <returns>
        /// true : ユーザ入力の妥当性に問題なし。 <para />
        /// false：ユーザ入力の妥当性に問題あり。
        /// </returns>
        public virtual bool CheckInputData()
        {
            // ブランク検査
            if(!CheckEmpty())
            {
                // Returning here, before CheckRestriction runs, matters for CheckFrameRate,
                // CheckFontSize and CheckCuOperationNumber. They call int.Parse with no guard
                // against "", which would throw a FormatException.
                return false;
            }
            // 文字列長検査
            if(!CheckLength())
            {
                // The length stage runs before the restriction stage, so in the numeric subclasses
                // the configured maximum length caps how many digits can reach int.Parse.
                return false;
            }
            // 制約検査
            if(!CheckRestriction())
            {
                return false;
            }
            // Reached only when all three stages have passed, in this fixed order: empty, length,
            // restriction.
            return true;
        }
    }

    /// <summary>
    /// ネームチェック
    /// </summary>
    public class CheckStringName : CheckInputString
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckStringName(string target, int min, int max)
            : base(target, min, max)
        {
            // The base constructor has already stored these same three values, so assigning them
            // again leaves the state unchanged. The derived constructors below follow the same
            // pattern.
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// ネーム用チェック
        /// </summary>
        /// <remarks>
        /// 特殊文字をチェックする
        /// </remarks>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            // This is a denylist. Each UTF-16 char is compared with 18 half-width symbols, and the
            // first match returns false. Anything not listed is accepted, including spaces, '#',
            // '&', '(' and full-width symbols such as '＿', which are different chars from their
            // half-width forms. For example, "Hall #2" passes, but "A_B" fails at '_'.
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が禁止される文字の種類
                // 以下の記号（半角）は使用出来ない。
                if (buff.Equals('!')        //!（半角）
                || buff.Equals('$')         //$（半角）
                || buff.Equals('%')         //%（半角）
                || buff.Equals('\'')        //'（半角）
                || buff.Equals('<')         //<（半角）
                || buff.Equals('=')         //=（半角）
                || buff.Equals('>')         //>（半角）
                || buff.Equals('@')         //@（半角）
                || buff.Equals('[')         //[（半角）
                || buff.Equals('\\')        //\ 半角円マーク（半角）
                || buff.Equals(']')         //]（半角）
                || buff.Equals('^')         //^（半角）
                || buff.Equals('_')         //_（半角）
                || buff.Equals('`')         //`（半角）
                || buff.Equals('{')         //{（半角）
                || buff.Equals('|')         //|（半角）
                || buff.Equals('}')         //}（半角）
                || buff.Equals('~'))        //チルダ〜（半角）
                {
                    return false;           // NG
                }
            }

            // Reached when no char matched the denylist. An empty string also ends here with true,
            // but CheckInputData has already rejected it.
            return true;                    // OK
        }
    }
    /// <summary>
    /// ユーザIdチェック
    /// </summary>
    public class CheckUserId : CheckInputString
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckUserId(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// ユーザIdチェック用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            // char.CompareTo compares ordinal code values, so the three range tests accept exactly
            // ASCII '0'..'9', 'a'..'z' and 'A'..'Z'. Full-width '１' and accented 'é' fall outside
            // every range. An empty branch means the char is accepted and the scan moves on.
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が許可される文字列の種類
                // 英数字（半角）のみ。
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else if (buff.CompareTo('a') >= 0 && buff.CompareTo('z') <= 0)
                { }
                else if (buff.CompareTo('A') >= 0 && buff.CompareTo('Z') <= 0)
                { }
                else
                {
                    // The first char outside the three ranges ends the scan. For example, "user-1"
                    // fails at '-', and "user 1" fails at the space.
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// ユーザIdチェック（共用ユーザ保護用）
    /// </summary>
    public class CheckCommonUserId : CheckInputString
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckCommonUserId(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// ユーザIdチェック（共用ユーザ保護用）
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            // This is the same ASCII alphanumeric scan as in CheckUserId. It runs before the
            // reserved-name test, so only strings made entirely of letters and digits reach the
            // switch.
            foreach (char m in InputData)
            {
                buff = m;

                //使用が許可される文字列の種類
                //英数字（半角）のみ。
                //共用ユーザ「administrator,guest,operator,users,nogroup,shutdown,shadow,hdusers」は入力NG
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else if (buff.CompareTo('a') >= 0 && buff.CompareTo('z') <= 0)
                { }
                else if (buff.CompareTo('A') >= 0 && buff.CompareTo('Z') <= 0)
                { }
                else
                {
                    //Logに書くのは上位階層で行う。
                    return false;
                }
            }
            // The switch compares the whole string by exact, case-sensitive equality against eight
            // names. "guest" returns false, but "Guest", "GUEST" and "guest1" fall to default and
            // return true.
            switch (InputData)
            {
                case "administrator":
                case "guest":
                case "operator":
                case "users":
                case "nogroup":
                case "shutdown":
                case "shadow":
                case "hdusers":
                    //Logに書くのは上位階層で行う。
                    return false;
                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// ユーザパスワードチェック
    /// </summary>
    public class CheckUserPassword : CheckInputString
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckUserPassword(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// ユーザパスワード用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            // The password allowlist is identical to CheckUserId's and accepts only ASCII letters
            // and digits. Any symbol fails, so "pass#1" is rejected at '#'.
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が許可される文字列の種類
                // 英数字（半角）のみ。
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else if (buff.CompareTo('a') >= 0 && buff.CompareTo('z') <= 0)
                { }
                else if (buff.CompareTo('A') >= 0 && buff.CompareTo('Z') <= 0)
                { }
                else
                {
                    return false;
                }
            }
            return true;
        }

    }
    /// <summary>
    /// アドレスチェック
    /// </summary>
    public class CheckAddress : CheckInputString
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckAddress(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// アドレス用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        { 
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が許可される文字の種類
                // 英数字/ピリオド/ハイフン半角が使用出来る。
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else if (buff.CompareTo('a') >= 0 && buff.CompareTo('z') <= 0)
                { }
                else if (buff.CompareTo('A') >= 0 && buff.CompareTo('Z') <= 0)
                { }
                else if (buff.Equals('.'))
                { }
                else if (buff.Equals('-'))
                { }
                else
                {
                    return false; // NG
                }
            }
            return true;          // OK
        }
    }
    /// <summary>
    /// Proxyアドレスチェック
    /// </summary>
    public class CheckProxyAddress : CheckAddress
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">チェック対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckProxyAddress(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// チェック対象文字列から取得したユーザ入力の妥当性を確認する。（Proxyチェック）
        /// </summary>
        /// <returns>
        /// true : ユーザ入力の妥当性に問題なし。 <para />
        /// false：ユーザ入力の妥当性に問題あり。
        /// </returns>
        public override bool CheckInputData()
        {
            // 文字列長検査
            if (!CheckLength())
            {
                // This flow has no CheckEmpty stage. With min 0, "" passes CheckLength, the loop
                // in the inherited CheckAddress.CheckRestriction runs zero times, and the result
                // is true, so an empty proxy address is accepted. With min 1 or more, "" fails
                // here on length.
                return false;
            }
            // 制約検査
            if (!CheckRestriction())
            {
                return false;
            }
            // True when the length is within bounds and every char is a letter, a digit, '.' or
            // '-'.
            return true;
        }
    }
    /// <summary>
    /// 機器HTTPポート番号チェック(基底クラス)
    /// </summary>
    public class CheckEquipmentHttpPortNo : CheckInputString
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckEquipmentHttpPortNo(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// 機器Httpポート番号用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            // 使用が許可される文字列の種類
            // 半角数字のみ。
            char buff;
            // The digits-only scan rejects signs, spaces and decimal points before any parsing, so
            // "-1", " 80" and "80.0" return false without reaching int.Parse.
            foreach (char m in InputData)
            {
                buff = m;

                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { 
                }
                else
                { 
                    return false;
                }
            }
            // ポート番号は1～65535の範囲で入力
            if (InputData.Any() == true)
            {
                // Any() is true when the string has at least one char. It keeps int.Parse from
                // seeing "" when CheckHttpPortNo's override skips the empty stage. The range is
                // inclusive 1..65535: "0" fails, "00080" parses to 80 and passes, and "65536"
                // fails.
                if (int.Parse(InputData) < 1 || int.Parse(InputData) > 65535)
                {
                    return false;
                }
            }

            // Empty input reaches this line and returns true. All-digit input in range also ends
            // here.
            return true;
        }

    }
    /// <summary>
    /// 機器FTPポート番号チェック(基底クラス)
    /// </summary>
    public class CheckEquipmentFtpPortNo : CheckInputString
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckEquipmentFtpPortNo(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// 機器Ftpポート番号用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            // 使用が許可される文字列の種類
            // 半角数字のみ。
            char buff;
            // The FTP rule is the same as the HTTP port rule above. Only ASCII digits are allowed,
            // and then, if the string is non-empty, the parsed value must lie within 1..65535
            // inclusive.
            foreach (char m in InputData)
            {
                buff = m;

                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                {
                }
                else
                {
                    return false;
                }
            }
            // ポート番号は1～65535の範囲で入力
            if (InputData.Any() == true)
            {
                // As in the HTTP checker, the Any() guard is what lets "" skip parsing and return
                // true when CheckFtpPortNo's override omits the empty stage. For example, "21"
                // passes and "0" fails.
                if (int.Parse(InputData) < 1 || int.Parse(InputData) > 65535)
                {
                    return false;
                }
            }

            return true;
        }

    }

    /// <summary>
    /// HttpポートNoチェック
    /// </summary>
    public class CheckHttpPortNo : CheckEquipmentHttpPortNo
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">チェック対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckHttpPortNo(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// チェック対象文字列から取得したユーザ入力の妥当性を確認する。（HttpPort用チェック）
        /// </summary>
        /// <returns>
        /// true : ユーザ入力の妥当性に問題なし。 <para />
        /// false：ユーザ入力の妥当性に問題あり。
        /// </returns>
        public override bool CheckInputData()
        {
            // 文字列長検査
            if (!CheckLength())
            {
                // The empty stage is skipped here. With min 0, "" passes CheckLength, and the
                // Any() guard in CheckEquipmentHttpPortNo.CheckRestriction returns true without
                // parsing, so a blank port is accepted. With min 1, "" fails at this line.
                return false;
            }
            // 制約検査
            if (!CheckRestriction())
            {
                return false;
            }
            // True when the length is in bounds and the value, if present, is all digits within
            // 1..65535.
            return true;
        }
    }
    /// <summary>
    /// FtpポートNoチェック
    /// </summary>
    public class CheckFtpPortNo : CheckEquipmentFtpPortNo
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">チェック対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckFtpPortNo(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// チェック対象文字列から取得したユーザ入力の妥当性を確認する。（FtpPort用チェック）
        /// </summary>
        /// <returns>
        /// true : ユーザ入力の妥当性に問題なし。 <para />
        /// false：ユーザ入力の妥当性に問題あり。
        /// </returns>
        public override bool CheckInputData()
        {
            // 文字列長検査
            if (!CheckLength())
            {
                // This matches CheckHttpPortNo: with min 0, "" passes the length stage and the
                // inherited Any() guard, so a blank FTP port is accepted.
                return false;
            }
            // 制約検査
            if (!CheckRestriction())
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// フレームレートチェック
    /// </summary>
    public class CheckFrameRate : CheckInputString
    {
        /// <summary>
        /// フレームレート下限
        /// </summary> 
        int _frameRateMin;

        /// <summary>
        /// フレームレート上限
        /// </summary> 
        int _frameRateMax;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        /// <param name="frameRateMin">フレームレート下限</param>
        /// <param name="frameRateMax">フレームレート上限</param>
        public CheckFrameRate(string target, int min, int max,
                            int frameRateMin, int frameRateMax)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
            // The frame-rate bounds are separate from the length bounds. The length bounds limit
            // how many characters are typed, while these two limit the parsed numeric value in
            // CheckRestriction.
            this._frameRateMin = frameRateMin;
            this._frameRateMax = frameRateMax;
        }

        /// <summary>
        /// フレームレート用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            char buff;
            // Only ASCII digits are allowed, so the int.Parse below never sees a sign, space or
            // decimal point.
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が許可される文字列の種類
                // 半角数字のみ。
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else
                {
                    return false;
                }
            }
            // 表示フレームレートの最小値～最大値
            if (int.Parse(InputData) < _frameRateMin
            || int.Parse(InputData) > _frameRateMax)
            {
                // The value bounds are inclusive. With _frameRateMin 1 and _frameRateMax 30, "30"
                // passes, while "31" and "0" fail. int.Parse here has no Any() guard, so this
                // check depends on CheckInputData having rejected "" first.
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// フォントサイズチェック
    /// </summary>
    public class CheckFontSize : CheckInputString
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">チェック対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckFontSize(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// フォントサイズ用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            // The digits-only scan runs before the size limits are read. A non-numeric entry such
            // as "12pt" returns false without fetching the limits.
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が許可される文字列の種類
                // 半角数字のみ。
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else
                {
                    return false;
                }
            }
            // フォントサイズ最小値～最大値
            Int32 minAllFontSize =
                Lorvolin.Bus.Asx.FW.Common.ConstantManager.Instance.GetAsInt("MinAllFontSize");
            // Both limits are looked up by key from ConstantManager each time this method runs, so
            // the accepted range follows whatever values that lookup returns at that moment.
            Int32 maxAllFontSize =
                Lorvolin.Bus.Asx.FW.Common.ConstantManager.Instance.GetAsInt("MaxAllFontSize");
            if (int.Parse(InputData) < minAllFontSize
            || int.Parse(InputData) > maxAllFontSize)
            {
                // The limits are inclusive. With limits of 8 and 72, for example, "72" passes,
                // while "7" and "73" fail. The same reliance on CheckInputData rejecting ""
                // beforehand applies, because int.Parse is unguarded.
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// CU操作番号チェック
    /// </summary>
    public class CheckCuOperationNumber : CheckInputString
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckCuOperationNumber(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// CU操作番号用チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            // Only ASCII digits are allowed, so the parse below sees a plain non-negative number
            // string.
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が許可される文字列の種類
                // 半角数字のみ。1～99999
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else
                {
                    return false;
                }
            }

            // 1番から99999番の数字までが入力可能
            const int minOperationNumber = 1;
            // The range is inclusive 1..99999. "0" and "00000" both parse to 0 and fail, and
            // "099999" parses to 99999 and passes if the maximum length allows six characters.
            const int maxOperationNumber = 99999;
            if (int.Parse(InputData) < minOperationNumber
            || int.Parse(InputData) > maxOperationNumber)
            {
                // Reached for a zero value or anything above 99999.
                return false;
            }
            return true;
        }

    }

    /// <summary>
    /// OuterInterface用Httpポート番号チェック
    /// </summary>
    public class CheckOuterInterfaceHttpPortNo : CheckInputString
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckOuterInterfaceHttpPortNo(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }

        /// <summary>
        /// チェック対象文字列のポート番号チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            char buff;
            // The digits-only scan rejects any other char before parsing. For example, "8o80"
            // fails at 'o'.
            foreach (char m in InputData)
            {
                buff = m;

                // 使用が許可される文字列の種類
                // 半角数字のみ。
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else
                {
                    return false;   // 不適合文字あり
                }
            }
            // ポート番号は1～65535の範囲で入力
            if (InputData.Any() == true)
            {
                // This is the same 1..65535 inclusive rule as the equipment port checkers. This
                // class keeps the base CheckInputData, so "" is rejected by CheckEmpty first, and
                // within that flow Any() is always true here.
                if (int.Parse(InputData) < 1 || int.Parse(InputData) > 65535)
                {
                    return false;   // ポート番号範囲外
                }
            }

            return true;  // OK
        }
    }
    /// <summary>
    /// チェック対象文字列のMIC入力端末名チェック(基底クラス)
    /// </summary>
    public class CheckNetworkMicInput : CheckInputString
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckNetworkMicInput(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }
        /// <summary>
        /// チェック対象文字列のMIC入力端末名チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            // 使用が許可される文字列の種類
            char buff;
            // This allowlist accepts ASCII letters and digits plus 27 listed symbols. Among
            // printable ASCII, it excludes the space, '"', '&', ':', ';' and '\\'. CompareTo(x) ==
            // 0 is a plain equality test here. For example, "mic-01" passes, and "mic:01" fails at
            // ':'.
            foreach (char m in InputData)
            {
                buff = m;

                //半角の英数字と記号
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else if (buff.CompareTo('a') >= 0 && buff.CompareTo('z') <= 0)
                { }
                else if (buff.CompareTo('A') >= 0 && buff.CompareTo('Z') <= 0)
                { }
                else if (buff.CompareTo('!') == 0)
                { }
                else if (buff.CompareTo('#') == 0)
                { }
                else if (buff.CompareTo('$') == 0)
                { }
                else if (buff.CompareTo('%') == 0)
                { }
                else if (buff.CompareTo('\'') == 0)
                { }
                else if (buff.CompareTo('(') == 0)
                { }
                else if (buff.CompareTo(')') == 0)
                { }
                else if (buff.CompareTo('*') == 0)
                { }
                else if (buff.CompareTo('+') == 0)
                { }
                else if (buff.CompareTo(',') == 0)
                { }
                else if (buff.CompareTo('-') == 0)
                { }
                else if (buff.CompareTo('.') == 0)
                { }
                else if (buff.CompareTo('/') == 0)
                { }
                else if (buff.CompareTo('<') == 0)
                { }
                else if (buff.CompareTo('=') == 0)
                { }
                else if (buff.CompareTo('>') == 0)
                { }
                else if (buff.CompareTo('?') == 0)
                { }
                else if (buff.CompareTo('@') == 0)
                { }
                else if (buff.CompareTo('[') == 0)
                { }
                else if (buff.CompareTo(']') == 0)
                { }
                else if (buff.CompareTo('^') == 0)
                { }
                else if (buff.CompareTo('_') == 0)
                { }
                else if (buff.CompareTo('`') == 0)
                { }
                else if (buff.CompareTo('{') == 0)
                { }
                else if (buff.CompareTo('|') == 0)
                { }
                else if (buff.CompareTo('}') == 0)
                { }
                else if (buff.CompareTo('~') == 0)
                { }
                else
                {
                    // The first char outside the letters, digits and 27 symbols ends the scan with
                    // false.
                    return false;
                }
            }
            // An all-accepted string, or an empty one, ends here with true. The empty case is
            // already stopped earlier by CheckInputData.
            return true;
        }
    }
    /// <summary>
    /// MICパスワードチェック(基底クラス)
    /// </summary>
    public class CheckNetworkMicPassword : CheckInputString
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">対象文字列</param>
        /// <param name="min">最小文字列長</param>
        /// <param name="max">最大文字列長</param>
        public CheckNetworkMicPassword(string target, int min, int max)
            : base(target, min, max)
        {
            inputData = target;
            this.intMinLength = min;
            this.intMaxLength = max;
        }
        /// <summary>
        /// チェック対象文字列のパスワードチェック
        /// </summary>
        /// <returns>チェック結果</returns>
        protected override bool CheckRestriction()
        {
            // 文字列の先頭から末尾まで1文字づつチェック
            // 使用が許可される文字列の種類
            char buff;
            // This list matches CheckNetworkMicInput's and adds ':', ';' and '\\', for 30 symbols
            // in all. Among printable ASCII, only the space, '"' and '&' are rejected. For
            // example, "a\\b;c" passes, and "a&b" fails at '&'.
            foreach (char m in InputData)
            {
                buff = m;

                //半角の英数字と記号
                if (buff.CompareTo('0') >= 0 && buff.CompareTo('9') <= 0)
                { }
                else if (buff.CompareTo('a') >= 0 && buff.CompareTo('z') <= 0)
                { }
                else if (buff.CompareTo('A') >= 0 && buff.CompareTo('Z') <= 0)
                { }
                else if (buff.CompareTo('!') == 0)
                { }
                else if (buff.CompareTo('#') == 0)
                { }
                else if (buff.CompareTo('$') == 0)
                { }
                else if (buff.CompareTo('%') == 0)
                { }
                else if (buff.CompareTo('\'') == 0)
                { }
                else if (buff.CompareTo('(') == 0)
                { }
                else if (buff.CompareTo(')') == 0)
                { }
                else if (buff.CompareTo('*') == 0)
                { }
                else if (buff.CompareTo('+') == 0)
                { }
                else if (buff.CompareTo(',') == 0)
                { }
                else if (buff.CompareTo('-') == 0)
                { }
                else if (buff.CompareTo('.') == 0)
                { }
                else if (buff.CompareTo('/') == 0)
                { }
                else if (buff.CompareTo(':') == 0)
                { }
                else if (buff.CompareTo(';') == 0)
                { }
                else if (buff.CompareTo('<') == 0)
                { }
                else if (buff.CompareTo('=') == 0)
                { }
                else if (buff.CompareTo('>') == 0)
                { }
                else if (buff.CompareTo('?') == 0)
                { }
                else if (buff.CompareTo('@') == 0)
                { }
                else if (buff.CompareTo('[') == 0)
                { }
                else if (buff.CompareTo('\\') == 0)
                { }
                else if (buff.CompareTo(']') == 0)
                { }
                else if (buff.CompareTo('^') == 0)
                { }
                else if (buff.CompareTo('_') == 0)
                { }
                else if (buff.CompareTo('`') == 0)
                { }
                else if (buff.CompareTo('{') == 0)
                { }
                else if (buff.CompareTo('|') == 0)
                { }
                else if (buff.CompareTo('}') == 0)
                { }
                else if (buff.CompareTo('~') == 0)
                { }
                else
                {
                    // Also reached for any non-ASCII char, such as a full-width letter, because no
                    // branch matches it.
                    return false;           // NG
                }
            }
            // True when every char is an ASCII letter, a digit or one of the 30 listed symbols.
            return true;                    // OK
        }
    }
}
