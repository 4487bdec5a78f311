/*
 * Holds two plain value types for installation and registration data, with no behaviour of their
 * own. Because they are structs, they copy on assignment. A default instance has null strings,
 * zero codes and DateTime.MinValue for RegistrationDate.
 */
using System;
using System.Windows;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 分類、保守情報を保持する構造体
    /// </summary>
    public struct InstallationInfo
    {
        public string EncryptedVersion;
        public string ProductCategory;
        public string ModelCode;
        public int DestinationsCode;
    }

    /// <summary>
    /// PDBのレコード構造体

    /// </summary>
    public struct RegistKeyInfoMain
    {
        public string RegistKey;            //登録キー
        public string RegistrationNo;       //登録番号
        public string ProductNo;            //製品番号
        public int Category;                //分類
        public int Destinations;            //仕向
        public DateTime RegistrationDate;   //登録日
        public int RegistrationExistence;   //登録要否
    }
}
