namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 登録ライセンスの分類 (RegistKeyInfoMain.Category). Values as the pages read them: 0 trial,
    /// 1 not registered (free), 2 licence key L (paid), 3 licence key AUG (advanced).
    /// </summary>
    public static class CompatModelCategory
    {
        public const int Unregistered = 1;
        public const int AppLicense = 2;
        public const int Advanced = 3;
    }
}
