/*
 * Wraps a UTC time together with its local form, which the model's time converter supplies unless
 * the caller passes both. Conversion to DateTime and ToString use the local value, and ToString
 * applies the configured date-time format.
 */
using System;
using Proj2 = LanneTra.Model.Model;

namespace LanneTra.NativeWrappers
{
    public class DateTimeCaster
    {
        DateTime val;
        DateTime valUtc;

        public DateTimeCaster(DateTime valUtc)
        {
            val = Proj2.MainModel.TimeConvertor.Convert(valUtc);
            this.valUtc = valUtc;
        }

        public DateTimeCaster(DateTime val, DateTime valUtc)
        {
            this.val = val;
            this.valUtc = valUtc;
        }

        public DateTime Value
        {
            get { return val; }
        }

        public DateTime ValueUtc
        {
            get { return valUtc; }
        }

        /// <summary>
        /// Implicit conversion drops the UTC value. Code that needs UTC must read ValueUtc instead.
        /// </summary>
        public static implicit operator DateTime(DateTimeCaster obj)
        {
            return obj.val;
        }

        public override string ToString()
        {
            return val.ToString(Proj2.MainModel.Config.DateTimeFormat);
        }
    }
}
