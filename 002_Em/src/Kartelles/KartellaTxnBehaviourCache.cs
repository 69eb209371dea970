/*
 * Keys behaviours by each entry's GetBehaviourHashCode string, so entries with equal keys share
 * one behaviour. Put overwrites an existing key, and Get throws KeyNotFoundException when the key
 * is absent, so callers check Contains first.
 */
using System.Collections.Generic;

namespace Em.Kartelles
{
	public class KartellaTxnBehaviourCache
	{

		#region Private
		private Dictionary<string, KartellaTxnBehaviour> dict = new Dictionary<string, KartellaTxnBehaviour>();
		#endregion

		public bool Contains(KartellaEntry entry)
		{
			return dict.ContainsKey(entry.GetBehaviourHashCode());
		}

		public void Put(KartellaEntry entry, KartellaTxnBehaviour behaviour)
		{
			dict[entry.GetBehaviourHashCode()] = behaviour;
		}

		public KartellaTxnBehaviour Get(KartellaEntry entry)
		{
			return dict[entry.GetBehaviourHashCode()];
		}

	}

}
