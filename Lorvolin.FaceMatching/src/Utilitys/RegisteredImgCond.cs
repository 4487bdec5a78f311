/*
 * Holds the optional filters of a registered-person list query: text for names and remarks, and
 * nullable numbers for the age range, sex, status, category and area.
 */
namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// 登録者一覧の絞込条件 (GET_REGISTERED_IMG2)。未設定 (null) の項目は条件にしない。
    /// </summary>
    public class RegisteredImgCond
    {
        public string last_name { get; set; }
        public string first_name { get; set; }
        public string remarks { get; set; }
        public int? age_min { get; set; }
        public int? age_max { get; set; }
        public int? sex { get; set; }
        public int? matching_status { get; set; }
        public int? category { get; set; }
        public int? area { get; set; }
    }
}
