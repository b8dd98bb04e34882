/*
 * Condition evaluator that reads a condition's "permission" property and returns true for every
 * caller and condition.
 */
namespace dorlafen.Framework.Command
{
	/// <summary>
	/// permission check for a command condition
	/// </summary>
	class PermissionEvaluator : IConditionEvaluator
	{
		public bool IsValid(object caller, Condition condition)
		{
			string permission = condition.Properties["permission"];
			return true;
		}
	}
}
