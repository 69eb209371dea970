/*
 * A typed list of KartellaEntry items kept in oldest-first date order, with an ordered merge and
 * two calendar-day filters.
 */
using System.Collections;
using System;

namespace Em.Kartelles
{

	public class KartellaEntriesCollection : CollectionBase
	{

		public void Insert(int index, KartellaEntry entry)
		{
			List.Insert(index, entry);
		}

		public void Add(KartellaEntry entry)
		{
			List.Add(entry);
		}

		public KartellaEntry this[int index] { get { return (KartellaEntry)List[index]; } }

		/// <summary>
		/// Assumes both lists are sorted by InvDate in ascending order, and inserts each incoming
		/// entry before the first of ours dated later; on equal dates ours stays first. Example:
		/// ours [1 Mar, 5 Mar] and incoming [3 Mar] give [1 Mar, 3 Mar, 5 Mar].
		/// </summary>
		public void MergeWith(KartellaEntriesCollection target)
		{
			int iWe = 0;
			int iOther = 0;

			while (true)
			{
				// exit condition
				if (iWe >= Count && iOther >= target.Count) break;

				// Once our list is exhausted, the rest of the incoming list is appended in its own
				// order.
				if (iWe >= Count)
				{
					// Add others...
					while (iOther < target.Count)
					{
						this.Add(target[iOther++]);
					}
					break; // exit while cycle
				}

				if (iOther >= target.Count)
					break; // exit while cycle

				DateTime meDate = this[iWe].InvDate;

				if (target[iOther].InvDate < meDate)
				{
					// Insert before.
					this.Insert(iWe, target[iOther]);
					iOther++;
				}

				else
				{
					iWe++;
				}
			}

		}

		/// <summary>
		/// Compares dates only, so entries on the threshold day go to GetEntriesAtOrLaterOf and the
		/// two filters split the list without overlap.
		/// </summary>
		public KartellaEntriesCollection GetEntriesEarlierThan(DateTime threshold)
		{
			KartellaEntriesCollection result = new KartellaEntriesCollection();

			foreach (KartellaEntry entry in this)
			{
				if (entry.InvDate.Date < threshold.Date)
					result.Add(entry);
			}

			return result;
		}

		public KartellaEntriesCollection GetEntriesAtOrLaterOf(DateTime threshold)
		{
			KartellaEntriesCollection result = new KartellaEntriesCollection();

			foreach (KartellaEntry entry in this)
			{
				if (entry.InvDate.Date >= threshold.Date)
					result.Add(entry);
			}

			return result;
		}

	}

}
