using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio.Menus;

namespace EvriRio
{
	/// <summary>
	/// Flag description with a description of a single setting flag.
	/// </summary>

	public class FlagDescription
	{
		/// <summary>
		/// The enum flag.
		/// </summary>

		public Enum FlagEnum;

		/// <summary>
		/// The title of the flag to be shown on dialogs.
		/// </summary>

		public string Title;

		/// <summary>
		/// A position index in to the comma-separated string.
		/// </summary>
	
		public int StringPos;

		/// <summary>
		/// Managed by FlagDescriptionsCollection.
		/// </summary>

		public MenuEntry runtimeMenuEntry = null;

		/// <summary>
		/// The current state of the flag.
		/// This is synchronized with the comma-separated string.
		/// </summary>

		public bool On;
		
		/// <summary>
		/// Constructor.
		/// </summary>

		public FlagDescription(Enum flagEnum, string title, int stringPos)
		{
			FlagEnum = flagEnum;
			Title = title;
			StringPos = stringPos;
		}
	}

	/// <summary>
	/// List with flag descriptions.
	/// </summary>
	/// <remarks>Derived from a List in order to preserve order.</remarks>
	
	public class FlagDescriptionsCollection : List<FlagDescription>
	{
		/// <summary>
		/// Return true if the flag is on or false if off.
		/// </summary>

		public bool IsOn(Enum flagEnum)
		{
			// The first matching flag wins. An unknown flag reads as off, so IsOff returns true
			// for it.
			foreach (FlagDescription description in this)
			{
				if (description.FlagEnum.Equals(flagEnum))
					return description.On;
			}
			return false;
		}

		/// <summary>
		/// Return true if the flag is off or false if on.
		/// </summary>

		public bool IsOff(Enum flagEnum)
		{
			return !IsOn(flagEnum);
		}

		/// <summary>
		/// Set the state of a flag.
		/// </summary>

		public void Set(Enum flagEnum, bool on)
		{
			// Every description with an equal enum is changed, not only the first. An unknown flag
			// is ignored without error, and menu check marks are not updated here.
			foreach (FlagDescription description in this)
			{
				if (description.FlagEnum.Equals(flagEnum))
					description.On = on;
			}
		}

		/// <summary>
		/// Toggle the state of a flag.
		/// </summary>

		public void Toggle(Enum flagEnum)
		{
			foreach (FlagDescription description in this)
			{
				if (description.FlagEnum.Equals(flagEnum))
					description.On = !description.On;
			}
		}

		/// <summary>
		/// Generate menu entries.
		/// </summary>
	
		public void GenerateMenuEntries(MenuEntry submenuEntry)
		{
			foreach (FlagDescription description in this)
			{
				MenuEntry entry = new MenuEntry(description.Title);

				// An entry titled "-" gets no Tag and no handler, so clicks and UpdateMenuEntries
				// leave it alone.
				if (description.Title != "-")
				{
					entry.Tag = description;

					entry.ClickHandler += delegate(MenuEntry sourceEntry)
					{
						menuEntryClicked(sourceEntry);
					};

					description.runtimeMenuEntry = entry;
				}

				submenuEntry.Entries.Add(entry);
			}
		}

		/// <summary>
		/// A menu entry has been clicked.
		/// </summary>

		private void menuEntryClicked(MenuEntry entry)
		{
			FlagDescription description = (FlagDescription) entry.Tag;
			// The state is flipped first and the check mark then mirrors it, so the menu and On
			// stay in agreement.
			description.On = !description.On;
			entry.Checked = description.On;
		}

		/// <summary>
		/// Update menu entries.
		/// </summary>
	
		public void UpdateMenuEntries(MenuEntry submenuEntry)
		{
			// Set, Toggle and LoadFromString change On without touching menus; call this
			// afterwards to bring the check marks back in line.
			foreach (MenuEntry entry in submenuEntry.Entries)
			{
				FlagDescription description = entry.Tag as FlagDescription;
				if (description != null)
					entry.Checked = description.On;
			}
		}

		/// <summary>
		/// Load settings from string.
		/// </summary>

		public void LoadFromString(string values)
		{
			foreach (FlagDescription description in this)
			{
				// A StringPos of -1 keeps a flag out of the stored string. Each flag owns one
				// character, and only "1" reads as on; for example, in "101" a flag at position 1
				// reads off.
				if (description.StringPos != -1)
					description.On = (QuarofenStr.SubStr(values, description.StringPos, 1) == "1");
			}
		}

		/// <summary>
		/// Save settings to string.
		/// </summary>
		
		public void SaveToString(ref string values)
		{
			foreach (FlagDescription description in this)
			{
				if (description.StringPos != -1)
				{
					string on = description.On ? "1" : "0";
					// Only the flag's own character is overwritten and the rest of the string is
					// kept, which is why values is passed by ref.
					values = QuarofenStr.SetSubStr(values, on, description.StringPos, 1); 
				}
			}
		}
	}
}
