/*
 * Stores each user's login data and rights in the userdata table and each user's per-company
 * settings in the usercmp table, wrapping rows as UserRec and UserCmpRec records whose properties
 * read and write named fields. UserCmpTable lists the companies a user may open, in SEQ_NUM order
 * with names taken from the system company list. It also reads or upserts the default working year
 * per program for a user and company. A user-company row is keyed by user name plus company id, so
 * each pair has at most one row. Both tables adjust stored data during structure migration:
 * company ids beginning with 'AR' are shortened before the change, and rights are extended after
 * it when the migration crosses version 10.
 */
using System;
using System.Collections.Generic;

namespace EvriRio
{
	/// <summary>
	/// One usercmp row: a user's settings for one company, holding a default year per program and a
	/// FLAGS string of one-character switches.
	/// </summary>
	public class UserCmpRec : Record
	{
		public UserCmpRec(Table table)
			: base(table)
		{
			Clear();
		}

		public string UserName
		{
			get { return strField("USERNAME"); }
			set { setField("USERNAME", value); }
		}

		public string CompanyId
		{
			get { return strField("SYSID"); }
			set { setField("SYSID", value); }
		}

		public int SequenceNo
		{
			get { return intField("SEQ_NUM"); }
			set { setField("SEQ_NUM", value); }
		}

		public string EmYear
		{
			get { return strField("EMYEAR"); }
			set { setField("EMYEAR", value); }
		}

		public string GlYear
		{
			get { return strField("GLYEAR"); }
			set { setField("GLYEAR", value); }
		}

		public string SxYear
		{
			get { return strField("ESEXYEAR"); }
			set { setField("ESEXYEAR", value); }
		}

		public string Flags
		{
			get { return strField("FLAGS"); }
			set { setField("FLAGS", value); }
		}


		/// <summary>
		/// Reads one character of FLAGS at position flag_num; an empty result gives defaultValue,
		/// and any character other than "1", including a space left by padding or a "0", reads as
		/// false.
		/// </summary>
		public bool FlagGet(int flag_num, bool defaultValue)
		{
			string flags = strField("FLAGS");
			string yn = QuarofenStr.SubStr(flags, flag_num, 1);
			if(yn.Length == 0)
				return defaultValue;
			else
				return yn == "1";
		}

		public void FlagSet(int flag_num, bool value)
		{
			string flags = strField("FLAGS");
			// Pads with spaces so position flag_num exists before it is written; e.g. FlagSet(4,
			// true) on "10" pads to "10   " and writes "1" at the end, and the untouched positions
			// 2 and 3 stay spaces that FlagGet then reads as false, not as its default.
			if(flags.Length < flag_num + 1)
				flags = flags.PadRight(flag_num + 1);
			flags = QuarofenStr.SetSubStr(flags, value ? "1" : "0", flag_num, 1);
			setField("FLAGS", flags);
		}

	}

	/// <summary>
	/// One userdata row; MANAGEMENT and ALLOW_TABLET are one-character fields read through
	/// QuarofenStr.Yes.
	/// </summary>
	public class UserRec : Record
	{
		public UserRec(Table table)
			: base(table)
		{
			Clear();
		}

		public string UserName
		{
			get { return strField("USERNAME"); }
			set { setField("USERNAME", value); }
		}

		public string Password
		{
			get { return strField("PASSWORD"); }
			set { setField("PASSWORD", value); }
		}

		public bool Administrator
		{
			get { return QuarofenStr.Yes(strField("MANAGEMENT")); }
			set { setField("MANAGEMENT", value ? "N" : "O"); }
		}

		public bool AllowTablet
		{
			get { return QuarofenStr.Yes(strField("ALLOW_TABLET")); }
			set { setField("ALLOW_TABLET", value ? "N" : "O"); }
		}

		public string LastCompany
		{
			get { return strField("LAST_COMPID"); }
			set { setField("LAST_COMPID", value); }
		}

		public string Rights
		{
			get { return strField("RIGHTS"); }
			set { setField("RIGHTS", value); }
		}

		/// <summary>
		/// Administrators pass every check without consulting the RIGHTS string; other users are
		/// checked by UserRightsMapper against their stored string.
		/// </summary>
		public bool HasRight(UserRight right)
		{
			if(Administrator)
				return true;
			return UserRightsMapper.HasRight(Rights, right);
		}
	}

	public class UserCmpTable : Table
	{
		public UserCmpTable(DatabaseWithTables database)
			: base(database)
		{
			name = "usercmp";
			fields.Add("USERNAME", "Ονομα χρήστη", FieldType.String, 15, 0);
			fields.Add("SYSID", "Εταιρία", FieldType.String, 4, 0);
			fields.Add("SEQ_NUM", "Α/Α ανά χρήστη", FieldType.Numeric, 3, 0);
			fields.Add("EMYEAR", "Ετος εμπορικού", FieldType.String, 4, 0);
			fields.Add("GLYEAR", "Ετος λογιστικής", FieldType.String, 4, 0);
			fields.Add("ESEXYEAR", "Ετος εσόδων-εξόδων", FieldType.String, 4, 0);
			fields.Add("FLAGS", "Επιλογές", FieldType.String, 64, 0);

			// Unique key on user plus company, so LoadRec(username, cmpId) finds at most one row
			// and SetUserDefaultYear must update an existing row rather than insert a second.
			indexes.Add("pk", new string[] { "USERNAME", "SYSID" }, true);

			lookupColumns.Add(new QuarofenGridColumn("USERNAME", "Ονομα", 15, -1, System.Windows.Forms.HorizontalAlignment.Left));
			lookupColumns.Add(new QuarofenGridColumn("SYSID", "Εταιρία", 4, -1, System.Windows.Forms.HorizontalAlignment.Left));
			lookupOrder = "USERNAME,SYSID";
		}

		public override object Create()
		{
			return new UserCmpRec(this);
		}

		public UserCmpRec LoadRec(string username, string cmpId)
		{
			PrimaryKey key = new PrimaryKey();
			key["USERNAME"] = username;
			key["SYSID"] = cmpId;
			return LoadRec(key) as UserCmpRec;
		}

		/// <summary>
		/// Companies come back in the user's SEQ_NUM order; an id with no match in the system
		/// company list is still listed, with an empty name.
		/// </summary>
		public MultiSelectList GetUserAccessibleCompanies(UserRec user)
		{
			MultiSelectList ob = new MultiSelectList();

			List<string> compIds = new List<string>();
			List<string> compNames = new List<string>();
			((RootDatabase) Database).Sysdata.GetCompaniesIdsAndNames(compIds, compNames);

			// The user name passes through the driver's FormatString before being joined into the
			// filter text.
			ModelList userCmps = LoadMany("USERNAME = " + database.Driver.FormatString(user.UserName), "SEQ_NUM");
			for(int i = 0; i < userCmps.Count; i++)
			{
				string cmpId = ((UserCmpRec) userCmps[i]).CompanyId;
				int ndxInOverAll = compIds.IndexOf(cmpId);
				string cmpName = ndxInOverAll == -1 ? string.Empty : compNames[ndxInOverAll];
				ob.Add(cmpId, cmpName);
			}

			return ob;
		}

		/// <summary>
		/// Clears the caller's lists first, so earlier content never survives, even when the user
		/// has no rows; names are shown as id plus name, e.g. "05: " when company 05 has no entry
		/// in the system list.
		/// </summary>
		public void GetUserAccessibleCompanies(UserRec user, List<string> compIds, List<string> compNames)
		{
			List<string> overAllCompIds = new List<string>();
			List<string> overAllCompNames = new List<string>();
			((RootDatabase) Database).Sysdata.GetCompaniesIdsAndNames(overAllCompIds, overAllCompNames);

			compIds.Clear();
			compNames.Clear();
			ModelList userCmps = LoadMany("USERNAME = " + database.Driver.FormatString(user.UserName), "SEQ_NUM");
			if(userCmps.Count == 0)
			{
				return;
			}
			for(int i = 0; i < userCmps.Count; i++)
			{
				string cmpId = ((UserCmpRec) userCmps[i]).CompanyId;
				int ndxInOverAll = overAllCompIds.IndexOf(cmpId);
				string cmpName = ndxInOverAll == -1 ? string.Empty : overAllCompNames[ndxInOverAll];
				compIds.Add(cmpId);
				compNames.Add(cmpId + ": " + cmpName);
			}
		}

		/// <summary>
		/// With no usercmp row the current year is returned; a program other than Em, Gl or Sx
		/// falls back to the Em year.
		/// </summary>
		public Year GetUserDefaultYear(string username, string compId, QuarofenProgram program)
		{
			UserCmpRec userSettings = LoadRec(username, compId);
			if(userSettings == null)
				return Year.Current;

			if(program == QuarofenProgram.Em)
				return new Year(userSettings.EmYear);
            else if(program == QuarofenProgram.Gl)
                return new Year(userSettings.GlYear);
            else if(program == QuarofenProgram.Sx)
                return new Year(userSettings.SxYear);
            else
				return new Year(userSettings.EmYear);
		}

		/// <summary>
		/// Upserts the row: a missing row is created with only user and company set before the
		/// chosen year field, then inserted; an existing one is updated. Programs other than Gl and
		/// Sx write the Em year, matching what GetUserDefaultYear reads.
		/// </summary>
		public void SetUserDefaultYear(string username, string compId, QuarofenProgram program, Year year)
		{
			bool insert = false;
			UserCmpRec userSettings = LoadRec(username, compId);
			if (userSettings == null)
			{
				// no record. insert a new one
				userSettings = Create() as UserCmpRec;
				userSettings.UserName = username;
				userSettings.CompanyId = compId;
				insert = true;
			}

			if (program == QuarofenProgram.Em)
				userSettings.EmYear = year.ToString(true);
            else if (program == QuarofenProgram.Gl)
                userSettings.GlYear = year.ToString(true);
            else if (program == QuarofenProgram.Sx)
                userSettings.SxYear = year.ToString(true);
            else
				userSettings.EmYear = year.ToString(true);

			if(insert)
				userSettings.Insert();
			else
				userSettings.Update();
		}

		protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
		{
			if(!database.Driver.TableExists(name))
				return;
			// Company ids stored as 'AR' plus a code keep only characters 3 and 4, since SQL
			// SUBSTR counts from 1; e.g. 'AR05' becomes '05'. The existence check above skips this
			// on a database where the table has not been created yet.
			MassUpdate("SYSID = SUBSTR(SYSID,3,2)", "SUBSTR(SYSID,1,2)='AR'");
		}

	}

	public class UserTable : Table
	{
		public UserTable(DatabaseWithTables database)
			: base(database)
		{
			name = "userdata";
			fields.Add("USERNAME", "Ονομα χρήστη", FieldType.String, 15, 0);
			fields.Add("PASSWORD", "Κωδικός", FieldType.String, 15, 0);
			fields.Add("MANAGEMENT", "Διαχείρηση", FieldType.String, 1, 0);
			fields.Add("ALLOW_TABLET", "Tablet", FieldType.String, 1, 0);
			fields.Add("LAST_COMPID", "Τελευταία εταιρία", FieldType.String, 2, 0);
			fields.Add("RIGHTS", "Δικαιώματα", FieldType.String, 1024, 0);

			indexes.Add("pk", new string[] { "USERNAME" }, true);

			lookupColumns.Add(new QuarofenGridColumn("USERNAME", "Χρήστης", 15, -1, System.Windows.Forms.HorizontalAlignment.Left));
			lookupOrder = "USERNAME";
		}

		public override object Create()
		{
			return new UserRec(this);
		}

		protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
		{
			base.onAfterStructureMigration(existingVersion, targetVersion);
			// Before version 10 FIFO shared right 153 with the customer indexes, so a user holding
			// 153 held both and keeps FIFO at its own code.
			if (existingVersion < 10 && targetVersion >= 10)
			{
				foreach (UserRec user in LoadMany())
				{
					string rights = user.Rights;
					if (!UserRightsMapper.HasRight(rights, 153))
						continue;
					UserRightsMapper.SetRight(ref rights, UserRight.Em_Items_Fifo, true);
					user.Rights = rights;
					// Only the RIGHTS column is written back, leaving the user's other fields as
					// stored.
					user.Update(new string[] { "RIGHTS" });
				}
			}
		}

		public UserRec LoadRec(string username)
		{
			return LoadRec(new PrimaryKey("USERNAME", username)) as UserRec;
		}

		public bool RecExists(string username)
		{
			return RecExists(new PrimaryKey("USERNAME", username));
		}

	}
}
