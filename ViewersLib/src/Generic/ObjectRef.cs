/*
 * Boxes a value in a mutable reference object that converts implicitly back to it.
 */
using System;

namespace ViewersLib.Generic {
	public class ObjectRef<ValueType> {
		public ObjectRef ( ValueType value ) {
			Value = value;
		}

		public static implicit operator ValueType ( ObjectRef<ValueType> objRef ) {
			return objRef.Value;
		}

		public ValueType Value;
	}
}
