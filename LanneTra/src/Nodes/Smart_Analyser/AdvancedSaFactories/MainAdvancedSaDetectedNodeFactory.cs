using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories
{
	///
	/// <summary>
	/// This is a main class of factory table which creates certain detected nodes by status of data
	/// </summary>
	
	public sealed class MainAdvancedSaDetectedNodeFactory
	{
		#region main factory dictionary
		/// <summary>
		/// Maps an ExistStatus to its factory. Access is serialized by locking the dictionary
		/// itself.
		/// </summary>
		private static Dictionary<ExistStatus, IAdvancedSaDetectedNodeFactory> detectedNodeFactoriesDic;
		#endregion

		///
		/// <summary>
		/// static constructor
		/// </summary>
		/// 
		
		static MainAdvancedSaDetectedNodeFactory()
		{
			detectedNodeFactoriesDic = new Dictionary<ExistStatus, IAdvancedSaDetectedNodeFactory>();
			
			HookStatusesWithFactories();
		}

		///
		/// <summary>
		/// This is a main function used for creating certain detected nodes
		/// </summary>
		
		public static AdvancedSaBaseDetectedNode CreateAdvancedSaDetectedNode(INode parent, DetectorsDataFound commonDataEntry
			, DetectedData dataEntry, int urlIndex)
		{
			lock (detectedNodeFactoriesDic)
			{
				IAdvancedSaDetectedNodeFactory generator = null;

				// A status without a registered factory gets a base factory, which is cached so
				// later lookups reuse it.
				if (!detectedNodeFactoriesDic.TryGetValue(dataEntry.ExistStatus, out generator))
				{
					generator = new AdvancedSaBaseDetectedNodeFactory();
					detectedNodeFactoriesDic.Add(dataEntry.ExistStatus, generator);
				}

				return generator.CreateAdvancedSaDetectedNode(parent, commonDataEntry, dataEntry, urlIndex);
			}
		}

		///
		/// <summary>
		/// this function hooks statuses with their node factories
		/// </summary>
		///
		
		private static void HookStatusesWithFactories()
		{
			detectedNodeFactoriesDic.Add(ExistStatus.Exist, new AdvancedSaAvailableNodeFactory());
			detectedNodeFactoriesDic.Add(ExistStatus.NotAvailable, new AdvancedSaNotAvailableNodeFactory());
			// NotExist and NotAvailable produce the same kind of node.
			detectedNodeFactoriesDic.Add(ExistStatus.NotExist, new AdvancedSaNotAvailableNodeFactory());
		}
	}
}
