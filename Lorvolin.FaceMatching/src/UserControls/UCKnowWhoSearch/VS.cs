namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// 画面操作番号 (検索元画像の設定先)
    /// </summary>
    public static class VS
    {
        public enum ViewToStateMap
        {
            /// <summary>画像クリア: 1 + KnowWhoCancel1Face が検索元1、2 + KnowWhoCancel1Face が検索元2</summary>
            KnowWhoCancel1Face = 4,
            /// <summary>検索元1画像選択</summary>
            KnowWhoSelectFace1 = 5,
            /// <summary>検索元2画像選択</summary>
            KnowWhoSelectFace2 = 6,
            /// <summary>一覧詳細からの検索 (条件を初期化して検索元1に設定)</summary>
            KnowWhoSelectDetailFace1 = 7,
        }
    }
}
