/*
 * Enumerates language groups with no explicit values, so members number from zero in declared
 * order.
 */
namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{
    public enum FontUnicodeLanguage
    {
        Latin,
        Cyrillic,
        Arabic,
        Hebrew,
        CJK,
        CrestronInt,
    }
}
