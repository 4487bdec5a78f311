using System;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// 登録キー一覧情報構造体
    /// </summary>
    public struct RegistKeyListInfo
    {
        /// <summary>登録キー</summary>
        public string RegistKey;
        /// <summary>装置形名</summary>
        public string ProductNo;
        /// <summary>カテゴリ</summary>
        public string Category;
        /// <summary>状態</summary>
        public string State;
        /// <summary>情報整合性</summary>
        public int RegistrationExistence;
        /// <summary>登録日時</summary>
        public DateTime RegistrationDate;
    }
}
