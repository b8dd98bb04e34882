using System;

namespace UtilsLib.Generic
{
    /// <summary>
    /// A helper class holding a value by reference
    /// </summary>
    public class ObjectRef<ValueType>
    {
        /// <summary>
        /// The wrapped value.
        /// </summary>
        public ValueType Value;

        /// <summary>
        /// Create the object holding the given value.
        /// </summary>
        public ObjectRef(ValueType value)
        {
            // Being a class, this gives a shared mutable holder that can also serve as a lock
            // target.
            this.Value = value;
        }

        /// <summary>
        /// Allow an implcit cast from an ObjectRef{T} to the contained type.
        /// </summary>
        /// <summary>
        /// Locks this holder until the returned guard is disposed
        /// </summary>
        public IDisposable Lock()
        {
            Utills.SynGuard guard = new Utills.SynGuard(this);
            guard.Enter();
            return guard;
        }

        public static implicit operator ValueType(ObjectRef<ValueType> objRef)
        {
            // A null objRef throws NullReferenceException on conversion.
            return objRef.Value;
        }
    }
}
