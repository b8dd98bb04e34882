/*
 * Pairs a group id with a count; data only.
 */
namespace dorlafen.Interfaces.CaseDB
{
    public class GroupCount
    {
        public int GroupId;
        public int Count;

        public GroupCount()
        {
        }
    }
}
