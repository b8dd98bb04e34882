/*
 * Serializable description of a date-range condition: a logical operator, the kind of date to
 * test, and the from and to bounds. ToString and the Str properties render the filter as text.
 * They use fixed English labels for the operator and the date type, and the main model's
 * configured format for the two bounds.
 */
using System;
using System.Text;
using System.ComponentModel;
using LanneTra.Model;

namespace LanneTra.Tasks.Helpers
{
	[Serializable]
	public class DateTimeFilter
	{
		/// <summary>
		/// Stored as int rather than as Operator, so OperatorID accepts any integer; only the four
		/// values that GetOperatorString knows can be turned into text.
		/// </summary>
		private int operatorId;
		private int typeOfDateId;
		private DateTime from;
		private DateTime to;

		/// <summary>
		/// A new filter uses Or with any date type, and both bounds are the local time at creation,
		/// so the range starts as a single instant.
		/// </summary>
		public DateTimeFilter()
		{
			operatorId = (int)Operator.Or;
			typeOfDateId = (int)DateType.Any;
			from = DateTime.Now;
			to = DateTime.Now;
		}

		private static String GetOperatorString(int op)
		{
			switch (op)
			{
				case (int)Operator.And:
					return "And";
				case (int)Operator.And_Not:
					return "And Not";
				case (int)Operator.Or_Not:
					return "Or Not";
				case (int)Operator.Or:
					return "Or";
				// An unknown id throws ArgumentException, so ToString and OperatorIDStr also throw
				// for it.
				default:
					throw new ArgumentException(
						"DateTimeFilter operator id hasn't string interpretation",
						"operatorId");
			}
		}

		private static String GetTypeOfDateString(int typeId)
		{
			switch (typeId)
			{
				case (int)DateType.Any:
					return "Any date between:";
				case (int)DateType.Created:
					return "Created between:";
				case (int)DateType.Deleted:
					return "Deleted between:";
				case (int)DateType.LastAccessed:
					return "Last accessed between:";
				case (int)DateType.Modified:
					return "Modified between:";
				case (int)DateType.Received:
					return "Received between:";
				case (int)DateType.Sent:
					return "Sent between:";
				case (int)DateType.Changed:
					return "Last changes between:";
				default:
					throw new ArgumentException(
						"DateTimeFilter type of date id hasn't string interpretation",
						"typeOfDateId");
			}
		}

		/// <summary>
		/// The result is the operator, the date type label, then the from and to bounds separated
		/// by two spaces; Or with Any gives "Or Any date between: " followed by the two formatted
		/// dates.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(String.Format("{0} ", GetOperatorString(operatorId)));
			sb.Append(String.Format("{0} ", GetTypeOfDateString(typeOfDateId)));
			sb.Append(from.ToString(LanneTra.Model.Model.MainModel.Config.DateTimeFormat));
			sb.Append("  ");
			sb.Append(to.ToString(LanneTra.Model.Model.MainModel.Config.DateTimeFormat));

			return sb.ToString();
		}

		/// <summary>
		/// Hidden from editor tooling and property browsing; it exposes only the text form of
		/// OperatorID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public String OperatorIDStr
		{
			get { return GetOperatorString(operatorId); }
			set { }
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public String TypeOfDateIDStr
		{
			get { return GetTypeOfDateString(typeOfDateId); }
			set { }
		}

		/// <summary>
		/// Formats From with the configured date format, so reading it needs Model.MainModel and
		/// its Config to be set.
		/// </summary>
		public String FromStr
		{
			get
			{
				return from.ToString(LanneTra.Model.Model.MainModel.Config.DateTimeFormat);
			}
			set
			{
			}
		}

		public String ToStr
		{
			get
			{
				return to.ToString(LanneTra.Model.Model.MainModel.Config.DateTimeFormat);
			}
			set
			{
			}
		}

		public Int32 OperatorID
		{
			get { return operatorId; }
			set { operatorId = value; }
		}

		public Int32 TypeOfDateID
		{
			get { return typeOfDateId; }
			set { typeOfDateId = value; }
		}

		public DateTime From
		{
			get { return from; }
			set { from = value; }
		}

		public DateTime To
		{
			get { return to; }
			set { to = value; }
		}
	}

}
