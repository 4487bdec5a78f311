using System;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// ライセンスキー管理
    /// Reports the registered licence: the registration text is kept under the registry key that
    /// RegistryLib.xml names "Dradelin" (value "MAIN", RegistryKeyConst), read through RegistryUtil.
    /// With nothing stored there the licence is reported as not registered. A stored key cannot be
    /// checked here (the key check is not part of this code), so it does not raise the category.
    /// </summary>
    public sealed class LicenceKeyManage
    {
        private static readonly LicenceKeyManage _instance = new LicenceKeyManage();

        public static LicenceKeyManage Instance
        {
            get { return _instance; }
        }

        private LicenceKeyManage()
        {
        }

        /// <summary>
        /// 登録済みライセンス情報
        /// </summary>
        public RegistKeyInfoMain RegistKeyInfoMainRegisted
        {
            get
            {
                RegistKeyInfoMain info = new RegistKeyInfoMain();
                info.Category = CompatModelCategory.Unregistered;
                info.RegistKey = RegistryUtil.Instance.GetKey(RegistryKeyConst.REGISTRY_KEY_KEY_PRODUCT_TYPE_PASS_NO)
                    .GetStringValue(RegistryKeyConst.REGISTRY_KEY_VALUE_NAME_MAIN);
                info.RegistrationExistence = string.IsNullOrEmpty(info.RegistKey) ? 0 : 1;
                return info;
            }
        }
    }
}
