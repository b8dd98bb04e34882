/*
 * Units of data size from byte up to gigabyte, ordered smallest to largest.
 */
namespace LanneTra.Tasks.Storage
{
    using System;

    public enum DataSizeType
    {
        Byte,
        KiloByte,
        MegaByte,
        GigaByte
    }
}
