using System;

namespace EvriRio
{
	/// <summary>
	/// Used to allocate user right "metadata" for reports and transactions.
	/// </summary>

	[AttributeUsage(AttributeTargets.All)]
	public class UserRightMetadata : Attribute
	{
		/// <summary>
		/// Constructor for no metadata.
		/// </summary>

		public UserRightMetadata()
		{
			// Position 0 is also the first valid index, so on its own it cannot tell an empty
			// instance from one pointing at the first right.
			position = 0;
			description = null;
		}

		/// <summary>
		/// Constructor
		/// </summary>

		public UserRightMetadata(int position, string description)
		{
			// Position is not range-checked against the rights string here.
			this.position = position;
			this.description = description;
		}

		/// <summary>
		/// Normally this attribute is attached to a method.
		/// Description is a description of the mehtod.
		/// </summary>

		public string Description
		{
			get
			{
				return description;
			}
		}

		/// <summary>
		/// Zero based position into the user's string of rights.
		/// </summary>

		public int Position
		{
			get
			{
				return position;
			}
		}

		private string description;
		private int position;
	}
}
