/*
 * Starts a new thread for a delegate with zero to four arguments and returns it already running.
 * The typed overloads wrap the delegate and its arguments in SafeHandler, converted to
 * ThreadStart.
 */
using System.Threading;

namespace dorlafen.Framework.Generic
{
    public class CustomThread
    {
        public static Thread Run(ThreadStart del)
        {
            // New threads are foreground threads, so a running one keeps the process alive;
            // callers can Join the returned Thread to wait for it.
            Thread t = new Thread(del);
            t.Start();
            return t;
        }
        public static Thread Run<T1>(CustomDelegate<T1> del, T1 param1)
        {
            Thread t = new Thread((ThreadStart)new SafeHandler<T1>(del, param1));
            t.Start();
            return t;
        }
        public static Thread Run<T1, T2>(CustomDelegate<T1, T2> del, T1 param1, T2 param2)
        {
            Thread t = new Thread((ThreadStart)new SafeHandler<T1, T2>(del, param1, param2));
            t.Start();
            return t;
        }
        public static Thread Run<T1, T2, T3>(CustomDelegate<T1, T2, T3> del, T1 param1, T2 param2, T3 param3)
        {
            Thread t = new Thread((ThreadStart)new SafeHandler<T1, T2, T3>(del, param1, param2, param3));
            t.Start();
            return t;
        }

        public static Thread Run<T1, T2, T3, T4>(CustomDelegate<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            Thread t = new Thread((ThreadStart)new SafeHandler<T1, T2, T3, T4>(del, param1, param2, param3, param4));
            t.Start();
            return t;
        }
    }
}
