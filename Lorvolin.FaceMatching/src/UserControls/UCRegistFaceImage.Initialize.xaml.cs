namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 顔登録画面: the screen types the people-search page passes as screenClass, and the resets of the editor.
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        /// <summary>
        /// 画面区分 (screenClass の値)
        /// </summary>
        public enum SCREEN_TYPE
        {
            /// <summary>KnowWho情報新規登録</summary>
            KNOWWHO_NEW_REGIST = 0,
            /// <summary>情報追加 (詳細登録)</summary>
            INFORMATION_ADD = 3,
        }

        /// <summary>
        /// 入力値初期化: empties the inputs once the person is registered.
        /// </summary>
        private void initializesValues()
        {
            lastNameTB.Clear();
            firstNameTB.Clear();
            ageTB.Clear();
            remarksTB.Clear();
            genderRB1.IsChecked = false;
            genderRB2.IsChecked = false;
            previewImage.Source = null;
            isNewFaceAdd = false;
        }

        /// <summary>
        /// 状態初期化: the detected faces are given up (the picture and its list emptied) and registering is allowed.
        /// </summary>
        private void initializesStatus(int status)
        {
            pictureList.Items.Clear();
            pictureListIndex = -1;
            picBox.Image = null;
            faceAddButton.IsEnabled = false;
            okButton.IsEnabled = true;
        }
    }
}
