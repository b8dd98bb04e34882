/*
 * Holds a task's id, session, type, value and rank, and prints them for diagnostics with Value in
 * quotes.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class Task
    {
        public int Id;
        public string SessionId;
        public string Type;
        public string Value;
        public int Rank;

        public override string ToString()
        {
            return String.Format("Task Id={0} SessionId={1} Type={2} Value=\"{3}\" Rank={4}",
                Id, SessionId, Type, Value, Rank);
        }
    }
}
