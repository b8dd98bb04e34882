/*
 * A disposable whose Disposed event hands the disposed object to handlers.
 */
using System;

namespace dorlafen.Interfaces
{
    public interface ICallDisposable : IDisposable
    {
        event ICallDisposableDelegate Disposed;
    }

    public delegate void ICallDisposableDelegate(ICallDisposable self);
}
