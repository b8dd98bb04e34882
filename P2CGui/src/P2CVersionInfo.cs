/*
 * Reports the version number of the assembly holding this class, taken from its assembly name.
 */
using System;

namespace P2CGui
{
    public class P2CVersionInfo
    {
        private static P2CVersionInfo versionInfo = new P2CVersionInfo();

        public static string Version
        {
            get { return versionInfo.GetType().Assembly.GetName().Version.ToString(); }
        }
    }
}
