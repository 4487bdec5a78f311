/*
 * Holds the settings and server details of one face matching unit as a plain data object, with the
 * entity kind fixed to FmUnit when it is constructed. Only KnowWhoServerName raises
 * PropertyChanged, so bound views see changes to that value alone; every other property changes
 * silently. Collection and list properties start out null until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Genetec.Sdk.Entities;

namespace Lorvolin.FaceMatching
{
    public class FMUnit : INotifyPropertyChanged
    {
        public FMUnit()
        {
            // Each new instance is tagged as a face matching unit, so code that switches on
            // EntityType can tell it apart from roles, cameras and plain units.
            EntityType = DummyEntities.FmUnit;
        }
        /// <summary>
        /// Starts as an empty string rather than null, so the getter returns empty text until a
        /// name is assigned.
        /// </summary>
        private string _strKnowWhoServerName = "";

        public Collection<System.Guid> HierarchicalChildren { get; set; }

        public DummyEntities EntityType { get; set; }
        public string IPAddr { get; set; }
        public string Port { get; set; }

        public System.Guid Guid { get; set; }
        public string Description { get; set; }
        public int LogicalId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// カスタムフィールド情報を取得する
        /// </summary>
        public CustomFieldValueCollection CustomFields { get; set; }
        
        /// <summary>
        /// サーバIDをセット
        /// </summary>
        public int SvrID { get; set; }
        /// <summary>
        /// KW名設定
        /// </summary>
        public string KnowWhoServerName
        {
            get
            {
                return _strKnowWhoServerName;
            }
            set
            {
                _strKnowWhoServerName = value;
                // The event carries the property name as a literal string, so renaming the
                // property without changing this text stops bindings from refreshing.
                RaisePropertyChanged("KnowWhoServerName");
            }
        }

        
        /// <summary>
        /// FaceMaching画面のパラメータ(KW名)をセット
        /// </summary>
        public object[] option { get; set; }
        /// <summary>
        /// 暗号サポート
        /// </summary>
        public int EncryptionSupport { get; set; }

        /// <summary>
        /// 暗号キーを取得
        /// </summary>
        public string EncryptionKey { get; set; }
        /// <summary>
        /// 顔認証サーバのノードのリストを取得
        /// </summary>
        public List<string> FMNodeList { get; set; }
        public string ServerVersion { get; set; }
        public int OperationMode { get; set; }
        public int InterfaceVersion { get; set; }

        /// <summary>
        /// Kinds of entity that EntityType can hold; FmUnit is the one the constructor assigns.
        /// </summary>
        public enum DummyEntities
        {
            Role,
            Camera,
            Unit,
            FmUnit
        }

        /// <summary>
        /// Raised when a property on this data class has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise a PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
