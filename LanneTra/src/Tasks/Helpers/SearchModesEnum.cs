/*
 * Byte-backed search modes: boolean, regex or simple, stored as values 0 to 2.
 */
namespace LanneTra.Tasks.Helpers
{
    public enum SearchModesEnum : byte
    {
        BooleanSearch,
        RegexSearch,
        SimpleSearch
    }
}
