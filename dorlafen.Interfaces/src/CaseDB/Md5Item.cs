/*
 * Holds an id, hash value and description, printed space-separated, e.g. "5 abc desc".
 */
using System;

namespace dorlafen.Interfaces.CaseDB
{
    public class Md5Item
    {
        public int Id;
        public string Value;
        public string Description;

        public override string ToString()
        {
            return String.Format("{0} {1} {2}", Id, Value, Description);
        }
    }
}
