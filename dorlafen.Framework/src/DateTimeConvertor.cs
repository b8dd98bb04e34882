/*
 * Converts between OLE Automation dates held as doubles and DateTime through oleaut32, using a
 * SYSTEMTIME-layout struct in between. It also converts 64-bit file times to and from DateTime. On
 * the double side zero is the empty value: it maps to DateTime.MinValue and back.
 */
using System;
using System.Runtime.InteropServices;

namespace dorlafen.Framework
{
	/// <summary>
	/// Класс преобразует даты из COM'овской, фаиловой, в формат .NET'а. 
	/// Могут случится исключения, если не влезут. 
	/// </summary>
	public class DateTimeConvertor
	{
		#region Компиляторовские импорты. Для внутренних функций.

		[DllImport("oleaut32.dll")]
		private static extern 
			Int32 VariantTimeToSystemTime(
			Double vtime,
			IntPtr lpSystemTime);
		[DllImport("oleaut32.dll")]
		private static unsafe extern 
			Int32 SystemTimeToVariantTime(
			IntPtr lpSystemTime,
			IntPtr vtime);

		/// <summary>
		/// The field order matches the Win32 SYSTEMTIME layout, because the API reads and writes
		/// the struct through a raw pointer; reordering the fields would scramble the values.
		/// </summary>
		private struct _SYSTEMTIME
		{
			public UInt16 wYear;
			public UInt16 wMonth;
			public UInt16 wDayOfWeek;
			public UInt16 wDay;
			public UInt16 wHour;
			public UInt16 wMinute;
			public UInt16 wSecond;
			public UInt16 wMilliseconds;
			
			public _SYSTEMTIME(DateTime time)
			{
				wYear = (UInt16)time.Year;
				wMonth = (UInt16)time.Month;
				wDay = (UInt16)time.Day;
				wHour = (UInt16)time.Hour;
				wMinute = (UInt16)time.Minute;
				wSecond = (UInt16)time.Second;
				wMilliseconds = (UInt16)time.Millisecond;
				wDayOfWeek = (UInt16)time.DayOfWeek;
			}
		}
		#endregion


		/// <summary>
		/// Преобразует время из Double'овского формата в формат .NET.
		/// </summary>
		///
		/// <param name="value">Double'овское время.</param>
		///
		/// <returns>Преобразованное в формат .NET время.</returns>
		///
		/// <exception cref="FormatException">Ошибка при преобразовании.</exception>
		public unsafe static DateTime ToDateTime(double value)
		{
			if (value == 0) return DateTime.MinValue;

			_SYSTEMTIME _time = new _SYSTEMTIME();
			// The API returns zero on failure. The address of the stack struct is passed directly,
			// which is why the method is unsafe.
			if (VariantTimeToSystemTime(value, new IntPtr(&_time)) == 0)
				throw new FormatException("Convertion 'double' to 'DateTime' was failed."); 

			return new DateTime(
				(int)_time.wYear,
				(int)_time.wMonth,
				(int)_time.wDay,
				(int)_time.wHour,
				(int)_time.wMinute,
				(int)_time.wSecond);
		}


		/// <summary>
		/// Преобразует время из формата .NET в Double'овский.
		/// </summary>
		///
		/// <param name="value">.NET'овское время.</param>
		///
		/// <returns>Преобразованное в Double время.</returns>
		///
		/// <exception cref="FormatException">Ошибка при преобразовании.</exception>
		public unsafe static double ToDouble(DateTime value)
		{
			// MaxValue also becomes zero, so it reads back as MinValue.
			if (value == DateTime.MinValue || value == DateTime.MaxValue) return 0;

			_SYSTEMTIME _time = new _SYSTEMTIME(value);
			double res = 0; 
			if (SystemTimeToVariantTime(new IntPtr(&_time), new IntPtr(&res)) == 0)
				throw new FormatException("Convertion 'DateTime' to 'double' was failed.");

			return res;
		}

		/// <summary>
		/// convert string artime number to DateTime 
		/// </summary>
		/// <param name="time">in and number of ticks from begin</param>
		/// <remarks>The local time zone is taken into account when the input time is converted to 
		/// the return value, which is of type DateTime </remarks>
		public static DateTime Int64strToDateTime(string time)
		{

			System.Int64 tick;
			try {
				// Non-numeric text, overflow and zero all yield the current local time instead of
				// throwing.
				tick = System.Convert.ToInt64(time);
				if (tick == 0) return System.DateTime.Now;
			}
			catch {
				return System.DateTime.Now;
			}
			// FromFileTime converts to local time; for example, 10000000 units of 100 ns is one
			// second past the file-time epoch, shown in the local zone. A negative value throws
			// here, outside the try.
			return System.DateTime.FromFileTime(System.Convert.ToInt64(time));
		}

        /// <summary>
        /// конвертация времени из формата "от 1601 миллисекунды (UTC)" в дату по UTC
        /// </summary>
        public static DateTime MsToDataTime(long ms)
        {
            // File-time units are 100 ns, so one millisecond is 10000 units; for example, 5 ms
            // becomes 50000.
            return DateTime.FromFileTimeUtc(ms * 10000);
        }

        public static long DataTimeToMs(DateTime time)
        {
            // Integer division drops sub-millisecond ticks, and dates before the file-time epoch
            // make ToFileTimeUtc throw.
            return time.ToFileTimeUtc() / 10000;
        }
	}
}
