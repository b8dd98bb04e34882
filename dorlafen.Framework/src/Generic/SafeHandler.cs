/*
 * Wraps a delegate and fixed arguments so they can be handed over as a plain ThreadStart. Any
 * exception the delegate throws goes to ErrorObserver.OnError with an optional parent object
 * instead of propagating. Each class covers a different argument count, from none up to five. It
 * stores the delegate and arguments in its constructor and subscribes its private Do method to a
 * private ThreadStart event. An implicit conversion then returns that event's delegate.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using Common.ControlManager;

namespace dorlafen.Framework.Generic
{
	public class SafeHandler
	{
		/// <summary>
		/// Inside the class, the event is read as its backing delegate, which the conversion
		/// operator returns. It holds only Do.
		/// </summary>
		private event ThreadStart _do;
		private object _parent;
		private ThreadStart _del;

		/// <summary>
		/// Chains with a null parent, so errors are reported without a source object.
		/// </summary>
		public SafeHandler(ThreadStart del)
			: this(null, del)
		{
		}
		public SafeHandler(object parent, ThreadStart del)
		{
			_parent = parent;
			_del = del;
			// Subscribing Do gives the conversion a delegate to return. Without this line the
			// conversion would yield null.
			_do += Do;
		}

		/// <summary>
		/// Runs the wrapped delegate. Any exception is caught and passed to ErrorObserver rather
		/// than leaving the calling thread.
		/// </summary>
		private void Do()
		{
			try
			{
				_del();
			}
			catch (Exception ex)
			{
				ErrorObserver.OnError(_parent, ex);
			}
		}

		/// <summary>
		/// Every conversion returns the same delegate instance, so the handler can run any number
		/// of times, each time with the arguments captured at construction.
		/// </summary>
		public static implicit operator ThreadStart(SafeHandler obj)
		{
			return obj._do;
		}
	}

	/// <summary>
	/// Same scheme as SafeHandler, passing one argument stored at construction to the
	/// CustomDelegate on each run.
	/// </summary>
	public class SafeHandler<T1>
	{
		private event ThreadStart _do;
		private object _parent;
		private CustomDelegate<T1> _del;
		private T1 _param1;

		public SafeHandler(CustomDelegate<T1> del, T1 param1)
			: this(null, del, param1)
		{
		}
		public SafeHandler(object parent, CustomDelegate<T1> del, T1 param1)
		{
			_parent = parent;
			_del = del;
			_param1 = param1;
			_do += Do;
		}

		private void Do()
		{
			try
			{
				_del(_param1);
			}
			catch (Exception ex)
			{
				ErrorObserver.OnError(_parent, ex);
			}
		}


		public static implicit operator ThreadStart(SafeHandler<T1> obj)
		{
			return obj._do;
		}
	}


	/// <summary>
	/// Same scheme with two stored arguments, passed in constructor order.
	/// </summary>
	public class SafeHandler<T1, T2>
	{
		private event ThreadStart _do;
		private object _parent;
		private CustomDelegate<T1, T2> _del;
		private T1 _param1;
		private T2 _param2;

		public SafeHandler(CustomDelegate<T1, T2> del, T1 param1, T2 param2)
			: this(null, del, param1, param2)
		{
		}
		public SafeHandler(object parent, CustomDelegate<T1, T2> del, T1 param1, T2 param2)
		{
			_parent = parent;
			_del = del;
			_param1 = param1;
			_param2 = param2;
			_do += Do;
		}

		private void Do()
		{
			try
			{
				_del(_param1, _param2);
			}
			catch (Exception ex)
			{
				ErrorObserver.OnError(_parent, ex);
			}
		}

		public static implicit operator ThreadStart(SafeHandler<T1, T2> obj)
		{
			return obj._do;
		}
	}

	/// <summary>
	/// Same scheme with three stored arguments.
	/// </summary>
	public class SafeHandler<T1, T2, T3>
	{
		private event ThreadStart _do;
		private object _parent;
		private CustomDelegate<T1, T2, T3> _del;
		private T1 _param1;
		private T2 _param2;
		private T3 _param3;

		public SafeHandler(CustomDelegate<T1, T2, T3> del, T1 param1, T2 param2, T3 param3)
			: this(null, del, param1, param2, param3)
		{
		}
		public SafeHandler(object parent, CustomDelegate<T1, T2, T3> del, T1 param1, T2 param2, T3 param3)
		{
			_parent = parent;
			_del = del;
			_param1 = param1;
			_param2 = param2;
			_param3 = param3;
			_do += Do;
		}

		private void Do()
		{
			try
			{
				_del(_param1, _param2, _param3);
			}
			catch (Exception ex)
			{
				ErrorObserver.OnError(_parent, ex);
			}
		}

		public static implicit operator ThreadStart(SafeHandler<T1, T2, T3> obj)
		{
			return obj._do;
		}
	}

	/// <summary>
	/// Same scheme with four stored arguments.
	/// </summary>
	public class SafeHandler<T1, T2, T3, T4>
	{
		private event ThreadStart _do;
		private object _parent;
		private CustomDelegate<T1, T2, T3, T4> _del;
		private T1 _param1;
		private T2 _param2;
		private T3 _param3;
		private T4 _param4;

		public SafeHandler(CustomDelegate<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4)
			: this(null, del, param1, param2, param3, param4)
		{
		}
		public SafeHandler(object parent, CustomDelegate<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4)
		{
			_parent = parent;
			_del = del;
			_param1 = param1;
			_param2 = param2;
			_param3 = param3;
			_param4 = param4;
			_do += Do;
		}

		private void Do()
		{
			try
			{
				_del(_param1, _param2, _param3, _param4);
			}
			catch (Exception ex)
			{
				ErrorObserver.OnError(_parent, ex);
			}
		}

		public static implicit operator ThreadStart(SafeHandler<T1, T2, T3, T4> obj)
		{
			return obj._do;
		}
	}

	/// <summary>
	/// Same scheme with five stored arguments.
	/// </summary>
	public class SafeHandler<T1, T2, T3, T4, T5>
	{
		private event ThreadStart _do;
		private object _parent;
		private CustomDelegate<T1, T2, T3, T4, T5> _del;
		private T1 _param1;
		private T2 _param2;
		private T3 _param3;
		private T4 _param4;
		private T5 _param5;

		public SafeHandler(CustomDelegate<T1, T2, T3, T4, T5> del, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
			: this(null, del, param1, param2, param3, param4, param5)
		{
		}
		public SafeHandler(object parent, CustomDelegate<T1, T2, T3, T4, T5> del, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
		{
			_parent = parent;
			_del = del;
			_param1 = param1;
			_param2 = param2;
			_param3 = param3;
			_param4 = param4;
			_param5 = param5;
			_do += Do;
		}

		private void Do()
		{
			try
			{
				_del(_param1, _param2, _param3, _param4, _param5);
			}
			catch (Exception ex)
			{
				ErrorObserver.OnError(_parent, ex);
			}
		}

		public static implicit operator ThreadStart(SafeHandler<T1, T2, T3, T4, T5> obj)
		{
			return obj._do;
		}
	}
}
