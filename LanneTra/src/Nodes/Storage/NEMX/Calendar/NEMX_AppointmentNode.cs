/*
 * Represents a calendar appointment read from NEMX storage, capturing its stream values and
 * sorting its properties into localized categories. The static constructor loads four category
 * headers and four busy-status labels and registers each appointment stream name in the inherited
 * categoriesMap. As the base processes each stream, ProcessStream copies appointment values into
 * private fields, of which start, end, location and the recurrence flag are exposed.
 * CreatePropertySpec replaces a numeric busy status with its label and moves each property into
 * its mapped category before the base builds the spec.
 */
using System;
using System.Globalization;

using UtilsLib;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Nodes;

namespace LanneTra.Nodes.Storage.NEMX.Calendar
{
    [NodeType("SkipItem")]
    [NodeType("NEMX")]
    public class NEMX_AppointmentNode : NEMX_MessageNode, NEMX_Reccurencable
    {
        /// <summary>
        /// Runs once for the type; categoriesMap is reached from this static context, so these
        /// entries are added a single time and shared by all instances. Stream names not registered
        /// here keep the category passed to CreatePropertySpec.
        /// </summary>
        static NEMX_AppointmentNode()
        {
            CommonCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Calendar.common_attributes");
            TimesCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Calendar.times_attributes");
            ReminderCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Calendar.reminder_attributes");
            OtherCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Calendar.other_attributes");

            // Indexed by the raw busy-status number: 0 free, 1 tentative, 2 busy, 3 out of office.
            BusyStatusNames = new string[4] { BaseContainerNode.resourceManager.GetHeader("Properties.NEMX.BusyStatus.Free"),
										      BaseContainerNode.resourceManager.GetHeader("Properties.NEMX.BusyStatus.Tentative"),
										      BaseContainerNode.resourceManager.GetHeader("Properties.NEMX.BusyStatus.Busy"),
										      BaseContainerNode.resourceManager.GetHeader("Properties.NEMX.BusyStatus.OutOfOffice")};

            categoriesMap.Add("appointment_location", CommonCategory);
            categoriesMap.Add("appointment_start", TimesCategory);
            categoriesMap.Add("appointment_end", TimesCategory);
            categoriesMap.Add("appointment_duration", TimesCategory);
            categoriesMap.Add("appointment_is_all_day", TimesCategory);
            categoriesMap.Add("appointment_reminder_time", ReminderCategory);
            categoriesMap.Add("appointment_reminder_min", ReminderCategory);
            categoriesMap.Add("appointment_reminder_set", ReminderCategory);
            categoriesMap.Add("appointment_is_complete", OtherCategory);
            categoriesMap.Add("appointment_is_recurence", OtherCategory);
            categoriesMap.Add("appointment_recurence", OtherCategory);
            categoriesMap.Add("appointment_body", CommonCategory);
            categoriesMap.Add("appointment_busy_status", CommonCategory);
            categoriesMap.Add("appointment_response_requested", CommonCategory);
            categoriesMap.Add("appointment_category", CommonCategory);
        }

        internal static string CommonCategory;
        internal static string TimesCategory;
        internal static string ReminderCategory;
        internal static string OtherCategory;

        /// <summary>
        /// These fields keep their defaults (false, zero, DateTime.MinValue or "") until
        /// ProcessStream sees the matching stream.
        /// </summary>
        bool recurring;
        DateTime start;
        DateTime end;
        string location = "";

        bool isAllDay;
        int duration;

        bool isReminderSet;
        DateTime reminderTime;
        int reminderMinutesBeforeStart;

        bool isComplete;
        string recurencePattern = "";
        string body = "";
        private static readonly string[] BusyStatusNames;

        public NEMX_AppointmentNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
		{
		}

        public override string IconName
        {
            get
            {
                return "mailcalendar";
            }
        }

        public DateTime Start
        {
            get { return start; }
        }

        public DateTime End
        {
            get { return end; }
        }

        public string Location
        {
            get { return location; }
        }

        public bool IsRecurence
        {
            get { return recurring; }
        }

        /// <summary>
        /// Example: an "appointment_busy_status" value of 2 becomes the Busy label and moves to the
        /// common category; a value of 4 or more is passed on as the raw int.
        /// </summary>
        protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object valV = val;
            string categoryV = category;

            if (propertyName == "appointment_busy_status")
            {
                // Unboxing needs a boxed int; any other value type throws InvalidCastException.
                int num = (int)val;
                if (num < BusyStatusNames.Length)
                    valV = BusyStatusNames[num];
            }

            // If the name is not in the map, the passed-in category is kept.
            if (!categoriesMap.TryGetValue(propertyName, out categoryV))
                categoryV = category;
            return base.CreatePropertySpec(propertyName, categoryV, valV);
        }

        /// <summary>
        /// The base processing runs first, then the stream's value is copied into the matching
        /// field; names not listed are handled by the base alone. Each cast expects the exact boxed
        /// type for its stream (string, int, bool, or a value convertible through DateTimeCaster),
        /// and a mismatch throws InvalidCastException.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            base.ProcessStream(stream);
            switch (stream.Name)
            {
                case "appointment_location":
                    location = (string)stream.Value;
                    break;
                case "appointment_body":
                    body = (string)stream.Value;
                    break;
                case "appointment_duration":
                    duration = (int)stream.Value;
                    break;
                case "appointment_end":
                    // Date streams go through DateTimeCaster's explicit conversion before the
                    // DateTime cast; the reminder time and start use the same path.
                    end = (DateTime)(DateTimeCaster)stream.Value;
                    break;
                case "appointment_is_all_day":
                    isAllDay = (bool)stream.Value;
                    break;
                case "appointment_is_complete":
                    isComplete = (bool)stream.Value;
                    break;
                case "appointment_is_recurence":
                    recurring = (bool)stream.Value;
                    break;
                case "appointment_recurence":
                    recurencePattern = (string)stream.Value;
                    break;
                case "appointment_reminder_min":
                    reminderMinutesBeforeStart = (int)stream.Value;
                    break;
                case "appointment_reminder_set":
                    isReminderSet = (bool)stream.Value;
                    break;
                case "appointment_reminder_time":
                    reminderTime = (DateTime)(DateTimeCaster)stream.Value;
                    break;
                case "appointment_start":
                    start = (DateTime)(DateTimeCaster)stream.Value;
                    break;
            }
        }

        /// <summary>
        /// Creates appointment nodes from a parent node and a storage wrapper.
        /// </summary>
        public class NEMX_AppointmentNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NEMX_AppointmentNode(parent, storage);
            }
        }
    }
}
