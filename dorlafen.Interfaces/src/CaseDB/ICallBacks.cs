/*
 * Callback type given an IndexMd5 and a ref bool it may set.
 */
using dorlafen.Interfaces.CaseDB;

namespace dorlafen.Interfaces.CaseDB
{
    public delegate void GetIndexMD5Delegate(IndexMd5 md5, ref bool _continue);
}
