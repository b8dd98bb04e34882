using System;
using LanneTra.Model;
namespace CommanderControlLib
{
    public class LogOptionsImpl : ILogOptions
    {
        /// <summary>
        /// Bit flags that SetPluginsOptions ORs together into one integer for the agent; each
        /// setting has its own bit, so both can be on at once.
        /// </summary>
        private const int USE_FULL_LOGS = 0x01;
        private const int USE_EXTENDED_LOGS = 0x02;

        private bool enableFullLogging;
        private bool enableExtendedLogging;

        public event LogOptionsChangedDelegate LogOptionsChanged;

        /// <summary>
        /// Reads the format Serialize writes: the first character sets full logging and the second
        /// sets extended logging, with '1' meaning on. A non-null string needs at least two
        /// characters. Null leaves both off. The values are not pushed to the agent here.
        /// </summary>
        public LogOptionsImpl(String str)
        {
            if (str != null)
            {
                enableFullLogging = (str[0] == '1');
                enableExtendedLogging = (str[1] == '1');
            }
        }

        /// <summary>
        /// Writes one '0' or '1' per setting in constructor order, e.g. full on and extended off
        /// gives "10".
        /// </summary>
        public String Serialize()
        {
            String result = "";
            if (enableFullLogging)
                result += '1';
            else
                result += '0';

            if (enableExtendedLogging)
                result += '1';
            else
                result += '0';

            return result;
        }

        public bool EnableFullLogging
        {
            set
            {
                // The agent is only updated when the value actually changes.
                if (enableFullLogging != value)
                {
                    enableFullLogging = value;
                    SetPluginsOptions();
                }
            }
            get
            {
                return enableFullLogging;
            }
        }

        public bool EnableExtendedLogging
        {
            set
            {
                if (enableExtendedLogging != value)
                {
                    enableExtendedLogging = value;
                    SetPluginsOptions();
                }
            }
            get
            {
                return enableExtendedLogging;
            }
        }

        private void SetPluginsOptions()
        {
            // Example: with only extended logging on this becomes 0x02, and with both on it
            // becomes 0x03.
            int _extLogging = 0;

            if (enableFullLogging)
                _extLogging |= USE_FULL_LOGS;

            if (enableExtendedLogging)
                _extLogging |= USE_EXTENDED_LOGS;

            // With no connection manager the update is skipped and not retried later.
            if (Common.Model.ConnectionManager != null)
            {
                Common.Model.ConnectionManager.LocalConnection.AgentInfoProcessor.SetLogOptions(_extLogging);
            }            
        }

        /// <summary>
        /// The setters never raise this event, so callers must invoke it themselves.
        /// </summary>
        public void OnLogOptionsChanged()
        {
            if (LogOptionsChanged != null)
            {
                LogOptionsChanged();
            }
        }
    }
}
