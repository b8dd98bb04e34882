using System.Security.Cryptography;
using UtilsLib;
using System.Resources;

namespace LanneTra.Resources
{
    /// <summary>
    /// Positional UI languages: EN is 0 and RU is 1.
    /// </summary>
    public enum Language : int
    {
        EN,
        RU
    }
}
