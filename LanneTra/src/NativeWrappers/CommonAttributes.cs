/*
 * Defines shared attribute-name strings, such as stream name, stream failure, property and
 * category, as static read-only fields.
 */
using dorlafen.Interfaces;

namespace LanneTra.NativeWrappers
{
    public class CommonAttributes
    {
        static public readonly string anStreamFailed = "StreamFailed";
        static public readonly string anStreamName = "StreamName";

        static public readonly string anProperty = "Property";

        static public readonly string anCategory = "Category";
    }
}
