using System;
using System.Diagnostics;
using System.IO;

namespace LanneTra.Utils
{
    /// <summary>
    /// Writes the program's trace to a text file, each line stamped with the time it was written.
    /// </summary>
    public class CustomTextWriterTraceListener : TextWriterTraceListener
    {
        public CustomTextWriterTraceListener(TextWriter writer)
            : base(writer)
        {
        }

        public override void WriteLine(string message)
        {
            base.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        }
    }
}
