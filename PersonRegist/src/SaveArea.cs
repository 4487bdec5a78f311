namespace PersonRegist
{
    /// <summary>
    /// Area row held for saving; s_area_unregist and s_area_regist are left false by both
    /// constructors and must be set separately.
    /// </summary>
    public class SaveArea
    {
        /// <summary>
        ///  m_area_id
        /// </summary>
        public int s_area_id { get; set; }

        /// <summary>
        /// m_area_name
        /// </summary>
        public string s_area_name { get; set; }

        /// <summary>
        /// m_area_order_no
        /// </summary>
        public int s_area_order_no { get; set; }

        /// <summary>
        /// q_areaの重複登録状態
        /// </summary>
        public bool s_area_unregist { get; set; }

        /// <summary>
        /// q_areaの登録状態
        /// </summary>
        public bool s_area_regist { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SaveArea()
        {

        }

        /// <summary>
        /// コンストラクタ（一部）
        /// </summary>
        /// <param name="s_area_id"></param>
        /// <param name="s_area_name"></param>
        /// <param name="s_area_order_no"></param>
        public SaveArea(int s_area_id, string s_area_name, int s_area_order_no)
        {
            // The two registration flags are not set here and stay false.
            this.s_area_id = s_area_id;
            this.s_area_name = s_area_name;
            this.s_area_order_no = s_area_order_no;
        }
    }
}
