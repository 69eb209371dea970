/*
 * A typed list of FifoKartellaEntry items kept in newest-first date order. It offers an ordered
 * merge with a second list and two filters that split the list by calendar day.
 */
using System.Collections;
using System;

namespace Em.Kartelles
{

	public class FifoEntriesCollection : CollectionBase
	{

		public void Insert(int index, FifoKartellaEntry entry)
		{
			List.Insert(index, entry);
		}

		public void Add(FifoKartellaEntry entry)
		{
			List.Add(entry);
		}

		public FifoKartellaEntry this [int index] { get { return (FifoKartellaEntry)List[index]; } }

		/// <summary>
		/// Assumes both lists are sorted by InvDate in descending order. Two indexes walk the
		/// lists, and each incoming entry is inserted before the first of ours that is not older;
		/// on equal dates our entry stays first. Example: ours [5 Mar, 1 Mar] and incoming [3 Mar]
		/// give [5 Mar, 3 Mar, 1 Mar]. The incoming list itself is not changed.
		/// </summary>
		public void MergeWith(FifoEntriesCollection target)
		{
			int iWe = 0;
			int iOther = 0;

			while (true)
			{
				// exit condition
				if (iWe >= Count && iOther >= target.Count) break;

				if (iWe >= Count)
				{
					// Add others...
					while (iOther < target.Count)
					{
						this.Add(target[iOther++]);
					}
					break; // exit while cycle
				}

				// Once the incoming list is used up, the rest of ours is already in place.
				if (iOther >= target.Count)
					break; // exit while cycle

				DateTime meDate = this[iWe].InvDate;

				if (target[iOther].InvDate > meDate)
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
		/// Compares dates only, so an entry on the threshold day, at any time, goes to
		/// GetEntriesAtOrLaterOf; the two filters split the list without overlap and keep its
		/// order.
		/// </summary>
		public FifoEntriesCollection GetEntriesEarlierThan(DateTime threshold)
		{
			FifoEntriesCollection result = new FifoEntriesCollection();

			foreach (FifoKartellaEntry entry in this)
			{
				if (entry.InvDate.Date < threshold.Date)
					result.Add(entry);
			}

			return result;
		}

		public FifoEntriesCollection GetEntriesAtOrLaterOf(DateTime threshold)
		{
			FifoEntriesCollection result = new FifoEntriesCollection();

			foreach (FifoKartellaEntry entry in this)
			{
				if (entry.InvDate.Date >= threshold.Date)
					result.Add(entry);
			}

			return result;
		}

	}

}
