/*
 * Eight languages with implicit values in declaration order, so LANGTYPE_ENGLISH is 0 and
 * LANGTYPE_RUSSIA is 7; reordering the members changes every stored number.
 */
namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 言語型(LangType の値: ucDateTimeContainWindow のカルチャと同じ順)
    /// </summary>
    public enum LANGUAGE_TYPE
    {
        LANGTYPE_ENGLISH,
        LANGTYPE_CHINESE,
        LANGTYPE_JAPAN,
        LANGTYPE_GERMAN,
        LANGTYPE_ESPANA,
        LANGTYPE_FRENCH,
        LANGTYPE_ITARIA,
        LANGTYPE_RUSSIA
    }
}
