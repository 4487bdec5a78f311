using System;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// メイン登録キー情報構造体
    /// </summary>
    public struct RegistKeyInfoMain
    {
        /// <summary>登録キー</summary>
        public string RegistKey;
        /// <summary>登録No</summary>
        public string RegistrationNo;
        /// <summary>装置情報.装置情報テーブル.装置形名</summary>
        public string ProductNo;
        /// <summary>カテゴリ</summary>
        public int Category;
        /// <summary>ソフト本体カテゴリ</summary>
        public int SoftCategory;
        /// <summary>仕向先</summary>
        public int Destinations;
        /// <summary>登録日時</summary>
        public DateTime RegistrationDate;
        /// <summary>登録情報整合性</summary>
        public int RegistrationExistence;
    }
}
