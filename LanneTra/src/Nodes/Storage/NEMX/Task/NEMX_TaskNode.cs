/*
 * Turns the raw task streams of an NEMX message into readable task properties. The static
 * constructor fills five label lists from resource headers and registers a property category for
 * each task stream name in the categoriesMap it shares with NEMX_MessageNode. ProcessStream lets
 * the base message node handle each stream first, then stores the task fields, decoding numeric
 * codes through the label lists and reading the completion percentage from the bits of a double.
 * CreatePropertySpec later swaps the raw values of the coded streams for those labels and takes
 * the category from the map.
 */
namespace LanneTra.Nodes.Storage.NEMX.Task
{
    using System;
    using System.Collections.Generic;
    using LanneTra.NativeWrappers;
    using LanneTra.NodesLogic;

    [NodeType("NEMX")]
    [NodeType("SkipItem")]
    public class NEMX_TaskNode : NEMX_MessageNode, NEMX_Reccurencable
    {
        /// <summary>
        /// Localized category headers, resolved once in the static constructor and used as the
        /// values of the categoriesMap entries registered there.
        /// </summary>
        internal static string DatesTimesCategory;

        internal static string AttributesCategory;

        internal static string UsersCategory;

        internal static string PropertiesCategory;

        /// <summary>
        /// Labels indexed by the numeric codes in their streams; the Initialize methods fill 5
        /// status, 5 state, 6 history, 3 ownership and 4 acceptance labels, and a code's position
        /// in the list is the code itself.
        /// </summary>
        private static List<string> StatusStrings;

        private static List<string> StateStrings;

        private static List<string> HistoryStrings;

        private static List<string> OwnershipStrings;

        private static List<string> AcceptanceStateStrings;

        /// <summary>
        /// Kept as a fraction: PercentComplete formats it with "P0", which multiplies by 100, so a
        /// stored 0.5 shows as 50 percent.
        /// </summary>
        private double percentComplete;

        private bool isTeamTask;

        /// <summary>
        /// Date fields stay at default(DateTime) when their stream never arrives.
        /// </summary>
        private DateTime startDate;

        private DateTime dueDate;

        private DateTime dateCompleted;

        private int actualEffort;

        private int estimatedEffort;

        /// <summary>
        /// Text and decoded fields start empty instead of null, so their getters and the property
        /// grid read an empty string for a missing stream.
        /// </summary>
        private string status = string.Empty;
        private string state = string.Empty;
        private string history = string.Empty;
        private string owner = string.Empty;
        private string assigner = string.Empty;
        private string lastUser = string.Empty;
        private string lastDelegate = string.Empty;
        private string role = string.Empty;
        private string ownership = string.Empty;
        private string acceptanceState = string.Empty;

        private DateTime lastUpdate;

        private bool isRecurrence;

        private bool isStatusComplete;

        private bool isTaskUpdates;

        private bool isComplete;

        private long ordinal;

        private bool isNoCompute;

        private bool isAccepted;

        /// <summary>
        /// Runs once before the type is first used, so every resource manager it reads, including
        /// Model.Model.MainModel, must be ready by then. The label lists are filled before any
        /// instance can decode a stream.
        /// </summary>
        static NEMX_TaskNode()
        {
            DatesTimesCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Task.dates_times");
            AttributesCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Task.attributes");
            UsersCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Task.users");
            PropertiesCategory = BaseContainerNode.resourceManager.GetHeader("Properties.Task.properties");
            StatusStrings = NEMX_TaskNode.InitializeStatusStrings();
            StateStrings = NEMX_TaskNode.InitializeStateStrings();
            HistoryStrings = NEMX_TaskNode.InitializeHistoryStrings();
            OwnershipStrings = NEMX_TaskNode.InitializeOwnershipStrings();
            AcceptanceStateStrings = NEMX_TaskNode.InitializeAcceptanceStateStrings();
            // Keys are stream names and must match the property names that CreatePropertySpec
            // receives. Names such as "task_priority" have a category here but no case in
            // ProcessStream, so only their category changes and their value stays as passed in.
            NEMX_MessageNode.categoriesMap.Add("task_status", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_percent_complete", DatesTimesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_is_team_task", AttributesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_start_date", DatesTimesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_due_date", DatesTimesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_date_completed", DatesTimesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_actual_effort_in_min", DatesTimesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_total_effort_in_min", DatesTimesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_task_state", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_date_last_update", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_is_recurence", AttributesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_task_history", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_is_task_updates", AttributesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_is_complete", AttributesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_owner", UsersCategory);
            NEMX_MessageNode.categoriesMap.Add("task_multiple_recipients", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_assigner", UsersCategory);
            NEMX_MessageNode.categoriesMap.Add("task_last_user", UsersCategory);
            NEMX_MessageNode.categoriesMap.Add("task_ordina", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_is_no_complete", AttributesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_last_delegate", UsersCategory);
            NEMX_MessageNode.categoriesMap.Add("task_role", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_ownership", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_acceptance_state", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_fix_offline", PropertiesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_is_status_complete", AttributesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_is_accepted", AttributesCategory);
            NEMX_MessageNode.categoriesMap.Add("task_priority", PropertiesCategory);
        }

        public NEMX_TaskNode(INode parent, StorageWrapper storage) : base(parent, storage)
        {
        }

        public string Status
        {
            get { return this.status; }
        }

        public bool IsComplete
        {
            get { return this.isComplete; }
        }

        public bool IsStatusComplete
        {
            get { return this.isStatusComplete; }
        }

        public string State
        {
            get { return this.state; }
        }

        public string Owner
        {
            get { return this.owner; }
        }

        public bool IsRecurence
        {
            get { return this.isRecurrence; }
        }

        public DateTime DateCompleted
        {
            get { return this.dateCompleted; }
        }

        public DateTime DueDate
        {
            get { return this.dueDate; }
        }

        public DateTime StartDate
        {
            get { return this.startDate; }
        }

        /// <summary>
        /// "P0" rounds to whole percent in the current culture's format, so a stored 0.456 shows as
        /// 46 percent.
        /// </summary>
        public string PercentComplete
        {
            get { return this.percentComplete.ToString("P0"); }
        }

        public override string IconName
        {
            get { return "mailtasks"; }
        }

        /// <summary>
        /// The map lookup replaces the caller's category whenever the name is registered. An
        /// unregistered name keeps the passed category.
        /// </summary>
        protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            var v = val;
            var c = category;
            // An out argument is always assigned, so on a miss c no longer holds the passed
            // category and must be restored.
            if (!NEMX_MessageNode.categoriesMap.TryGetValue(propertyName, out c))
                c = category;
            // For the coded streams the shown value is the decoded label, not the raw number: a
            // "task_status" code of 2 shows StatusStrings[2], and the percentage shows as its
            // formatted string.
            if (propertyName == "task_status")
            {
                v = this.status;
            }
            else if (propertyName == "task_task_state")
            {
                v = this.state;
            }
            else if (propertyName == "task_percent_complete")
            {
                v = this.PercentComplete;
            }
            else if (propertyName == "task_task_history")
            {
                v = this.history;
            }
            else if (propertyName == "task_ownership")
            {
                v = this.ownership;
            }
            else if (propertyName == "task_acceptance_state")
            {
                v = this.acceptanceState;
            }

            return base.CreatePropertySpec(propertyName, c, v);
        }

        /// <summary>
        /// Any index outside the list falls back to entry 0 instead of throwing: with the five
        /// status labels, codes 5 and -1 both give the label at position 0.
        /// </summary>
        private string SafeGetString(List<string> strings, int index)
        {
            var ind = index;
            if (ind < 0 || ind >= strings.Count)
            {
                ind = 0;
            }

            return strings[ind];
        }

        /// <summary>
        /// Base handling runs first for every stream, so NEMX_MessageNode sees each task stream
        /// before it's stored here. Each cast unboxes stream.Value and throws InvalidCastException
        /// if the stream carries another boxed type, such as a long where an int is expected.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            base.ProcessStream(stream);
            long l;
            switch (stream.Name)
            {
                case "task_status":
                    // Only the decoded label is kept; the raw code isn't stored.
                    this.status = this.SafeGetString(StatusStrings, (int)stream.Value);
                    break;
                case "task_percent_complete":
                    l = (long)stream.Value;
                    this.percentComplete = BitConverter.ToDouble(BitConverter.GetBytes(l), 0);
                    break;
                case "task_is_team_task":
                    this.isTeamTask = (bool)stream.Value;
                    break;
                case "task_start_date":
                    // The value is unboxed as DateTimeCaster, then turned into a DateTime through
                    // that type's conversion operator.
                    this.startDate = (DateTime)(DateTimeCaster)stream.Value;
                    break;
                case "task_due_date":
                    this.dueDate = (DateTime)(DateTimeCaster)stream.Value;
                    break;
                case "task_date_completed":
                    this.dateCompleted = (DateTime)(DateTimeCaster)stream.Value;
                    break;
                case "task_actual_effort_in_min":
                    this.actualEffort = (int)stream.Value;
                    break;
                case "task_total_effort_in_min":
                    this.estimatedEffort = (int)stream.Value;
                    break;
                case "task_task_state":
                    this.state = this.SafeGetString(StateStrings, (int)stream.Value);
                    break;
                case "task_date_last_update":
                    this.lastUpdate = (DateTime)(DateTimeCaster)stream.Value;
                    break;
                case "task_is_recurence":
                    this.isRecurrence = (bool)stream.Value;
                    break;
                case "task_is_status_complete":
                    this.isStatusComplete = (bool)stream.Value;
                    break;
                case "task_task_history":
                    this.history = this.SafeGetString(HistoryStrings, (int)stream.Value);
                    break;
                case "task_is_task_updates":
                    this.isTaskUpdates = (bool)stream.Value;
                    break;
                case "task_is_complete":
                    this.isComplete = (bool)stream.Value;
                    break;
                case "task_owner":
                    this.owner = (string)stream.Value;
                    break;
                case "task_multiple_recipients":
                    // Recognized, but nothing is stored for this stream.
                    break;
                case "task_assigner":
                    this.assigner = (string)stream.Value;
                    break;
                case "task_last_user":
                    this.lastUser = (string)stream.Value;
                    break;
                case "task_ordina":
                    this.ordinal = (long)stream.Value;
                    break;
                case "task_is_no_complete":
                    this.isNoCompute = (bool)stream.Value;
                    break;
                case "task_last_delegate":
                    this.lastDelegate = (string)stream.Value;
                    break;
                case "task_role":
                    this.role = (string)stream.Value;
                    break;
                case "task_ownership":
                    this.ownership = this.SafeGetString(OwnershipStrings, (int)stream.Value);
                    break;
                case "task_acceptance_state":
                    this.acceptanceState = this.SafeGetString(AcceptanceStateStrings, (int)stream.Value);
                    break;
                case "task_is_accepted":
                    this.isAccepted = (bool)stream.Value;
                    break;
            }
        }

        /// <summary>
        /// Builds labels for codes 0 to 4 from the "TaskNode.Status.N" headers, so list position
        /// and code agree.
        /// </summary>
        private static List<string> InitializeStatusStrings()
        {
            var l = new List<string>();
            for (int i = 0; i <= 4; i++)
            {
                l.Add(Model.Model.MainModel.ResourceManager.GetHeader("TaskNode.Status." + i.ToString()));
            }

            return l;
        }

        /// <summary>
        /// Five state labels, codes 0 to 4, read the same way from "TaskNode.State.N".
        /// </summary>
        private static List<string> InitializeStateStrings()
        {
            var l = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                l.Add(Model.Model.MainModel.ResourceManager.GetHeader("TaskNode.State." + i.ToString()));
            }

            return l;
        }

        /// <summary>
        /// Six history labels, codes 0 to 5, from "TaskNode.History.N".
        /// </summary>
        private static List<string> InitializeHistoryStrings()
        {
            List<string> l = new List<string>();
            for (int i = 0; i < 6; i++)
            {
                l.Add(Model.Model.MainModel.ResourceManager.GetHeader("TaskNode.History." + i.ToString()));
            }

            return l;
        }

        /// <summary>
        /// Three ownership labels, codes 0 to 2.
        /// </summary>
        private static List<string> InitializeOwnershipStrings()
        {
            List<string> l = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                l.Add(Model.Model.MainModel.ResourceManager.GetHeader("TaskNode.Ownership." + i.ToString()));
            }

            return l;
        }

        /// <summary>
        /// Four acceptance state labels, codes 0 to 3.
        /// </summary>
        private static List<string> InitializeAcceptanceStateStrings()
        {
            List<string> l = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                l.Add(Model.Model.MainModel.ResourceManager.GetHeader("TaskNode.AcceptanceState." + i.ToString()));
            }

            return l;
        }

        /// <summary>
        /// Factory that builds a task node for a given parent and storage.
        /// </summary>
        public class NEMX_TaskNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NEMX_TaskNode(parent, storage);
            }
        }
    }
}
