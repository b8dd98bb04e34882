namespace dorlafen.Framework.Generic
{
    /// <summary>
    /// Callbacks with stored arguments, run by SafeHandler and CustomThread.
    /// </summary>
    public delegate void CustomDelegate<T1>(T1 param1);

    public delegate void CustomDelegate<T1, T2>(T1 param1, T2 param2);

    public delegate void CustomDelegate<T1, T2, T3>(T1 param1, T2 param2, T3 param3);

    public delegate void CustomDelegate<T1, T2, T3, T4>(T1 param1, T2 param2, T3 param3, T4 param4);

    public delegate void CustomDelegate<T1, T2, T3, T4, T5>(T1 param1, T2 param2, T3 param3, T4 param4, T5 param5);
}
