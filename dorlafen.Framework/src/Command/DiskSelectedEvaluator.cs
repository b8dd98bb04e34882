/*
 * Condition evaluator that passes every condition: IsValid returns true for any caller.
 */
namespace dorlafen.Framework.Command
{
	/// <summary>
	/// selected disk to scan
	/// </summary>
	class DiskSelectedEvaluator : IConditionEvaluator
	{
		public bool IsValid(object caller, Condition condition)
		{
			return true;
		}
	}
}
