/*
 * Four logical operators: And, Or and their negated forms And_Not and Or_Not.
 */
namespace LanneTra.Tasks.Helpers
{
    public enum Operator
    {
        And,
        Or,
        And_Not,
        Or_Not
    }
}
