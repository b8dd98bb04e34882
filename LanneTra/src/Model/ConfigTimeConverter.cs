using System;
using dorlafen.Interfaces;
using LanneTra.Utils;

namespace LanneTra.Model
{
    /// <summary>
    /// Turns stored UTC times into display times as the configuration chooses: local time, GMT,
    /// or the user's preferred zone. The configuration is read on every call.
    /// </summary>
    public class ConfigTimeConverter : ITimeConvertor
    {
        private IConfig config;

        public ConfigTimeConverter(IConfig config)
        {
            this.config = config;
        }

        public DateTime Convert(DateTime time)
        {
            switch (config.TimeConvertion)
            {
                case TimeConvertionType.Local:
                    return DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime();
                case TimeConvertionType.UserDefined:
                    return config.PrefferedTimeZone != null ? TimeZones.ConvertTimeToSpecificZone(time, config.PrefferedTimeZone) : time;
                default:
                    return time;
            }
        }
    }
}
