/*
 * Exception type whose four constructors pass their arguments unchanged to the base Exception.
 */
using System.Runtime.Serialization;
using System;

namespace TarpanNET.Controls.PropertyTree
{
	public class PathToFolderExits:Exception
	{
		public PathToFolderExits():base(){}
		public PathToFolderExits(string message):base(message){}
		public PathToFolderExits(string message, Exception innerException):base(message, innerException){}
		/// <summary>
		/// Deserialization constructor, so the exception can be rebuilt from serialized data.
		/// </summary>
		public PathToFolderExits(SerializationInfo info, StreamingContext context):base(info, context){}
	}
}
