/*
 * An Exception subclass with only a parameterless constructor and no members of its own.
 */
using System;

namespace LanneTra.NodesLogic
{
    public class AbortReadingException : Exception
    {
        public AbortReadingException()
        {

        }
    }
}
