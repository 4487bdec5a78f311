using System;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// 追加アプリ登録キー情報構造体
    /// </summary>
    public struct RegistKeyInfoOption
    {
        /// <summary>登録キー</summary>
        public string RegistKey;
        /// <summary>No</summary>
        public string RegistrationNo;
        /// <summary>装置情報.装置情報テーブル.装置形名</summary>
        public string ProductNo;
        /// <summary>カテゴリ</summary>
        public int Category;
        /// <summary>機能名</summary>
        public int Function;
        /// <summary>登録日時</summary>
        public DateTime RegistrationDate;
        /// <summary>登録情報整合性</summary>
        public int RegistrationExistence;
    }
}
