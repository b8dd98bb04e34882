/*
 * Turns a URL pointing at a record-like leaf node into its parent's URL with an "item" query, and
 * retargets the node to that parent. NodeTypes lists the node classes this conversion is declared
 * for. A Search_URLParameter turns the conversion off.
 */
using System;

using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.Nodes.Storage.Chat.Hello;
using LanneTra.Nodes.Storage.Chat.Yahoo;
using LanneTra.Nodes.Storage.Chat.ICQ;
using LanneTra.Nodes.Storage.Chat.Trillian;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.Chrome;
using LanneTra.Nodes.Storage.NEMX.Contacts;
using LanneTra.Nodes.Storage.NEMX.Calendar;
using LanneTra.Nodes.Storage.NEMX.Task;
using LanneTra.Nodes.Storage.Chat.ICQold;
using LanneTra.Nodes.Storage.Chat.Skype;
using LanneTra.Nodes.Storage.IECache;

namespace LanneTra.Nodes.Storage
{
	public class ItemSelectURLConvertor : IURLConvertor
	{
		#region IURLConvertor implementation
		/// <summary>
		/// Builds a new array on every call.
		/// </summary>
		public Type[] NodeTypes { get { return new Type[] {typeof(RegistryValueNode), typeof(Hello_ThumbnailNode), typeof(Yahoo_MessageNode), typeof(ICQ_MessageNode), 
							typeof(ICQold_MessageNode), typeof(Skype_MessageNode), typeof(Hello_MessageNode), typeof(Trillian_MessageNode), typeof(NEMX_MessageNode), 
							typeof(NEMX_AppointmentNode), typeof(NEMX_ContactRecordNode), typeof(NEMX_TaskNode), typeof(IECacheRecordNode),
							typeof(LanneTra.Nodes.Storage.Firefox.FirefoxPlacesRecordNode), typeof(ChromeHistoryItemNode), typeof(ChromeKeywordsItemNode), typeof(ChromeAutofillItemsItemNode)}; } }

		public void Convert(ref string URL, ref INode node, IURLConvertorParameter param)
		{
			// Keep original node when search URL conversion is required
			if (param is Search_URLParameter)
				return;

			// For example, a parent URL "x/y" and a URLName "r5" give "x/y?item=r5". The ref node
			// is then replaced by the parent.
			URL = string.Format("{0}?item={1}", node.Parent.URL, node.URLName);
			node = node.Parent;
		}
		#endregion IURLConvertor implementation
	}
}
