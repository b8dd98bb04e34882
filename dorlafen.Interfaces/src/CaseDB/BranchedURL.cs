/*
 * Holds a URL with its Id and ParentId and prints all three for diagnostics.
 */
using System;

namespace dorlafen.Interfaces.CaseDB
{
    public class BranchedURL
    {
        public int Id;
        public string URL;
        public int ParentId;

        public override string ToString()
        {
            return String.Format("BranchedURL Id={0} URL={1} ParentId={2}", 
                Id, URL, ParentId);
        }
    }
}
