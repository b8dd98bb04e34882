/*
 * Wraps a DateTime so it converts implicitly back to DateTime and prints with the configured
 * "DateTimeFormat" setting, or the general "G" pattern when that setting is absent.
 */
using System;

namespace dorlafen.Framework
{
    public class DateTimeCaster
    {
        private DateTime val;

        public DateTimeCaster(DateTime val)
        {
            this.val = val;
        }

        public DateTime Value
        {
            get { return val; }
        }

        public static implicit operator DateTime(DateTimeCaster obj)
        {
            return obj.val;
        }

        public override string ToString()
        {
            string dbDateTimeFormat = Common.Configuration.Get<string>("DateTimeFormat", "G");
            return val.ToString(dbDateTimeFormat);
        }
    }
}
