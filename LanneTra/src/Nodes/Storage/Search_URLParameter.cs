/*
 * A stateless marker parameter with one shared instance, used to ask that URL conversion be
 * skipped.
 */
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage
{
	public class Search_URLParameter : IURLConvertorParameter
	{
		#region static fields
		private static Search_URLParameter self = new Search_URLParameter();
		public static Search_URLParameter Self { get { return self; } }
		#endregion
	}
}
