/*
 * Holds a value in a mutable reference that converts implicitly back to the value.
 */
namespace dorlafen.Framework.Generic
{
	public class ObjectRef<ValueType>
	{
		public ValueType Value;
		public ObjectRef(ValueType value)
		{
			Value = value;
		}
		public static implicit operator ValueType(ObjectRef<ValueType> objRef)
		{
			return objRef.Value;
		}
	}
}
