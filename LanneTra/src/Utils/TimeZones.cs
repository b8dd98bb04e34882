/*
 * Builds a table of the machine's time zones from the Windows registry once, in the static
 * constructor, keyed by registry subkey name. If reading fails, the table falls back to a single
 * zero-offset GMT entry. Each entry keeps the display text, the standard and daylight names, an
 * offset in minutes and the raw TZI rule parsed from the registry bytes. The two conversion
 * methods apply the rule's base bias and then either its daylight or its standard bias, choosing
 * by comparing against the year's transition moments from CalculateDSTTransition.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;
using System.Text.RegularExpressions;

using LanneTra.Resources;
using LanneTra.Model;

namespace LanneTra.Utils
{
    public class TimeZones
    {
        /// <summary>
        /// Eight ushort fields in the Win32 SYSTEMTIME order. Inside a TZI rule, a zero wYear means
        /// a recurring rule in which wDay is the week of the month.
        /// </summary>
        public struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        /// <summary>
        /// Must match the 44-byte registry TZI layout: three int biases in minutes, then the
        /// standard and daylight transition dates. ParseTzi rejects blobs of any other size.
        /// </summary>
        public struct TZI
        {
            public int bias;
            public int standardBias;
            public int daylightBias;
            public SYSTEMTIME standardDate;
            public SYSTEMTIME daylightDate;
        }

        public class ZoneInfo
        {
            /// <summary>
            /// Minutes east of UTC, stored as the negated registry bias, so a bias of -60 is stored
            /// as 60.
            /// </summary>
            public int ZoneOffset;
            public string Display;
            public string StandardName;
            public string DaylightName;

            public TZI Tzi;
        }
        
        static public readonly Dictionary<string, ZoneInfo> AllZones;

        /// <summary>
        /// GetTimeZones returns null on any failure. The table then holds only one GMT entry, whose
        /// TZI is all zeros.
        /// </summary>
        static TimeZones()
        {
            AllZones = GetTimeZones();

            if (AllZones == null)
            {
                AllZones = new Dictionary<string, ZoneInfo>();
                ZoneInfo gmt = new ZoneInfo();
                gmt.Display = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("TZ.GMTExtendedName");
                gmt.ZoneOffset = 0;
                AllZones.Add(LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("TZ.StandartLocalTime"), gmt);
            }
        }

        /// <summary>
        /// Compares the machine's standard zone name with each entry's StandardName and returns
        /// that entry's key. When nothing matches, the standard name itself is returned, and it may
        /// not be a key in AllZones.
        /// </summary>
        public static string GetCurrentTimeZone()
        {
            string key = TimeZone.CurrentTimeZone.StandardName;

            foreach (KeyValuePair<string, ZoneInfo> pair in AllZones)
                if( string.Compare(pair.Value.StandardName, key) == 0)
                {
                    return pair.Key;
                }

            return key;
        }

        /// <summary>
        /// Returns null for a name that is not a key.
        /// </summary>
        public static ZoneInfo GetZoneInfoByName(string customZone)
        {
            ZoneInfo zi = null;
            AllZones.TryGetValue(customZone, out zi);
            return zi;
        }

        /// <summary>
        /// Returns the first entry whose Display text equals the argument, or null if there is
        /// none.
        /// </summary>
        public static ZoneInfo GetZoneInfoByPoint(string customPoint)
        {
            foreach (ZoneInfo zi in AllZones.Values)
                if (zi.Display.CompareTo(customPoint) == 0)
                    return zi;

            return null;
        }

        /// <summary>
        /// Turns a time in the given zone into UTC. Take bias -60, standardBias 0 and daylightBias
        /// -60: 12:00 inside the daylight period becomes 11:00 after the base bias and 10:00 after
        /// the daylight bias. A rule with a zero month in either transition gets the base bias
        /// only.
        /// </summary>
        public static DateTime ConvertTimeFromSpecificZone(DateTime objectTime, ZoneInfo zone)
        {

            DateTime result = objectTime.AddMinutes( zone.Tzi.bias);

            if (zone.Tzi.daylightDate.wMonth != 0 && zone.Tzi.standardDate.wMonth != 0)
            {
                DateTime daylightTransition = CalculateDSTTransition(ref zone.Tzi.daylightDate, objectTime.Year);
                DateTime standardTransition = CalculateDSTTransition(ref zone.Tzi.standardDate, objectTime.Year);
                standardTransition = standardTransition.Subtract( new TimeSpan(1, 0, 0));

                // This test covers daylight starting before standard within the year, as in the
                // northern hemisphere, and a daylight period spanning the year end.
                if (daylightTransition < standardTransition
                    ? (result >= daylightTransition && result < standardTransition)
                    : (result >= daylightTransition || result < standardTransition))
                {
                    result = result.AddMinutes(zone.Tzi.daylightBias);
                }
                else
                {
                    result = result.AddMinutes(zone.Tzi.standardBias);
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of ConvertTimeFromSpecificZone: it subtracts the base bias, then the daylight or
        /// standard bias. In the example zone, 10:00 UTC in summer becomes 12:00.
        /// </summary>
        public static DateTime ConvertTimeToSpecificZone(DateTime objectTime, ZoneInfo zone)
        {
            DateTime result = objectTime.AddMinutes(-zone.Tzi.bias);

            if (zone.Tzi.daylightDate.wMonth != 0 && zone.Tzi.standardDate.wMonth != 0)
            {
                DateTime daylightTransition = CalculateDSTTransition(ref zone.Tzi.daylightDate, objectTime.Year);
                DateTime standardTransition = CalculateDSTTransition(ref zone.Tzi.standardDate, objectTime.Year);
                standardTransition = standardTransition.Subtract( new TimeSpan(1, 0, 0));

                if (daylightTransition < standardTransition
                    ? (result >= daylightTransition && result < standardTransition)
                    : (result >= daylightTransition || result < standardTransition))
                {
                    result = result.AddMinutes(-zone.Tzi.daylightBias);
                }
                else
                {
                    result = result.AddMinutes(-zone.Tzi.standardBias);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads Display, Dlt, Std and TZI from each subkey. A missing key, a missing value or a
        /// malformed blob throws; the exception is traced and null is returned, which discards
        /// every zone read so far.
        /// </summary>
        private static Dictionary<string, ZoneInfo> GetTimeZones()
        {
            try
            {
                using (RegistryKey localKey =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones\"))
                {
                    string[] allzonesKeysName = localKey.GetSubKeyNames();
                    Dictionary<string, ZoneInfo> result = new Dictionary<string, ZoneInfo>(allzonesKeysName.Length);
                    
                    for (uint i = 0; i < allzonesKeysName.Length; i++)
                    {
                        using (RegistryKey currentkey = localKey.OpenSubKey(allzonesKeysName[i]))
                        {
                            string display = currentkey.GetValue("Display").ToString().Trim();
                            string dn = currentkey.GetValue("Dlt").ToString().Trim();
                            string sn = currentkey.GetValue("Std").ToString().Trim();
                            byte[] tzi = (byte[])currentkey.GetValue("TZI");
                            // The first four TZI bytes hold the base bias, read little-endian. For
                            // example, bytes 2C 01 00 00 give 300, which is stored as offset -300.
                            int offset = GetValueFromBytes(tzi, 0);
                            offset *= -1;

                            if (result.ContainsKey( allzonesKeysName[i]))
                            {
                                string additionalInfo = Regex.Replace( result[allzonesKeysName[i]].ToString(), @"\(GMT.*?\)", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                                result[allzonesKeysName[i]].Display = display + ", " + additionalInfo;
                            }
                            else
                            {
                                ZoneInfo gmt = new ZoneInfo();
                                gmt.Display = display;
                                gmt.ZoneOffset = offset;
                                gmt.DaylightName = dn;
                                gmt.StandardName = sn;
                                gmt.Tzi = ParseTzi(tzi);
                                result.Add(allzonesKeysName[i], gmt);
                            }
                        }
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }

            return null;
        }

        /// <summary>
        /// Pins the byte array so its address stays fixed while Marshal copies it into the struct.
        /// The pin is freed in finally even if the copy throws.
        /// </summary>
        static TZI ParseTzi(byte[] info)
        {
            if (info.Length != Marshal.SizeOf(typeof(TZI)))
            {
                throw new ArgumentException("Information size is incorrect", "info");
            }

            TZI tzi;
            GCHandle pinned = GCHandle.Alloc(info, GCHandleType.Pinned);

            try
            {
                tzi = (TZI)Marshal.PtrToStructure(pinned.AddrOfPinnedObject(), typeof(TZI));
            }
            finally
            {
                pinned.Free();
            }

            return tzi;
        }

        /// <summary>
        /// For a recurring rule, deltaDay is the day of the month of the first wanted weekday, and
        /// wDay steps whole weeks from there. In a 31-day month starting on a Friday, with Sunday
        /// and wDay 5, deltaDay is 3 and 3 + 28 = 31 fits. In a 30-day month starting on a Monday,
        /// 7 + 28 = 35 exceeds 30, so day 28 is used.
        /// </summary>
        static DateTime CalculateDSTTransition(ref SYSTEMTIME st, int year)
        {
            if (st.wYear == 0)
            {
                DateTime firstDay = new DateTime( year, st.wMonth, 1);
                //The number of days that need to be added to the first day of the month to get the particular 
                //day of DST transition 
                int deltaDay;

                int firstDayDow = ((int)firstDay.DayOfWeek);
                if (firstDayDow <= st.wDayOfWeek)
                {
                    deltaDay = st.wDayOfWeek - firstDayDow + 1;
                }
                else
                {
                    deltaDay = 7 - firstDayDow + st.wDayOfWeek + 1;
                }

                int transitionDay = deltaDay + 7 * ((int)st.wDay - 1); //e.g. Last wednesday of month => st.wDay is 5

                //Special case for Last.
                if(transitionDay>DateTime.DaysInMonth(year, st.wMonth))
                {
                    transitionDay -= 7;
                }

                return new DateTime(year, st.wMonth, transitionDay, st.wHour, st.wMinute, st.wSecond);
            }
            else
            {
                // An absolute rule takes wDay as the day of the month in the requested year.
                return new DateTime(year, st.wMonth, st.wDay, st.wHour, st.wMinute, st.wSecond);
            }
        }

        /// <summary>
        /// Builds a new zero-offset GMT entry on each call. Its all-zero TZI makes both conversions
        /// return the time unchanged.
        /// </summary>
        static public ZoneInfo GetDefaultZone()
        {
            return new ZoneInfo
            {
                Display = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("TZ.GMTExtendedName"),
                ZoneOffset = 0
            };
        }

        private static ushort MakeUShort(byte low, byte high)
        {
            return Convert.ToUInt16(low | (high << 8));
        }

        private static Int32 MakeInt(ushort low, ushort high)
        {
            return Convert.ToInt32(low | (high << 16));
        }

        /// <summary>
        /// Reads four bytes starting at offset as a little-endian signed int, so the array needs at
        /// least offset + 4 bytes.
        /// </summary>
        private static Int32 GetValueFromBytes(byte[] data, int offset)
        {
            Int32 result = 0x00000000;
            ushort LowH = MakeUShort(data[0 + offset], data[1 + offset]);
            ushort HighH = MakeUShort(data[2 + offset], data[3 + offset]);
            result = MakeInt(LowH, HighH);
            return result;
        }

    }
}
