/*
 * Defines the "gltabl" parameters table, which several sub-tables share, with each row tagged by
 * PIN_CODE. The constructor declares the columns, including fifteen generic parameter slots.
 * initSubTables creates the ten sub-table objects, adds them to subTables, and indexes them by
 * Code and by PinValue. GenerateMenuItems builds menu entries for six of them and tags each with
 * its Code, so one shared click handler can tell which sub-table was chosen.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Gl.Gltabl.SubTables;

namespace Gl
{
	/// <summary>
	/// Contains parameters related to specific programs.
	/// </summary>
	public class GltablTable : TableWithSubtables
	{
		private EntryTypeSubTable	entryTypes;
		private JournalSubTable		journals;
		private CategorySubTable	accountCategories;
		private JobSubTable			jobs;
		private SyggTypeSubTable	syggInvoiceTypes;
		private CashRegisterSubTable	cashRegisters;
		private PeriodSubTable		periods;
		private TheorTotalsSubTable theorTotals;
		private LockDateSubTable	lockDate;


		private AccountPictureSubTable	accountPicture;
		public GltablTable(DatabaseWithTables database) : base(database)
		{
			name = "gltabl";
			caption = "Παράμετροι";
			fields.Add("PIN_CODE"    ,"Πίνακας",FieldType.String,3,0);
			fields.Add("PA_CODE"     ,"Κωδικός παραμέτρου",FieldType.String, 4, 0);
			fields.Add("PA_DESCR"    ,"Περιγραφή",FieldType.String, 100, 0);
			// The loop yields PA_PAR01 to PA_PAR15, using the same padding as GltablRec.PaParGet
			// and PaParSet.
			for (int i=1; i<=15; ++i)
			{
				string num = i.ToString().PadLeft(2,'0');
				fields.Add("PA_PAR" + num ,"Παράμετρος " + num , FieldType.String, 100, 0);
			}
			// A parameter code must be unique within a sub-table, but the same PA_CODE may appear
			// under different PIN_CODE values.
			indexes.Add("pk",new string[] {"PIN_CODE","PA_CODE"},true);
			
			captionFieldNames = new string[] {"PA_DESCR"};
			lookupColumns.Add(new QuarofenGridColumn("PA_CODE"	,"Κωδικός"	, 4 , -1));
			lookupColumns.Add(new QuarofenGridColumn("PA_DESCR","Περιγραφή", 35, -1));
			lookupOrder = "PIN_CODE,PA_CODE";
		}

		public override object Create() { return new GltablRec(this); }

		/// <summary>
		/// The sub-table fields, and the properties that return them, stay null until this method
		/// has run.
		/// </summary>
		protected override void initSubTables()
		{
			entryTypes			= new EntryTypeSubTable	(this);
			journals			= new JournalSubTable	(this);
			accountCategories	= new CategorySubTable	(this);
			jobs				= new JobSubTable		(this);
			syggInvoiceTypes	= new SyggTypeSubTable	(this);
			cashRegisters		= new CashRegisterSubTable(this);
			periods				= new PeriodSubTable	(this);
			theorTotals			= new TheorTotalsSubTable(this);
			lockDate			= new LockDateSubTable	(this);
			accountPicture		= new AccountPictureSubTable	(this);

			subTables.Add(entryTypes);
			subTables.Add(journals);
			subTables.Add(accountCategories);
			subTables.Add(jobs);
			subTables.Add(syggInvoiceTypes);
			subTables.Add(cashRegisters);
			subTables.Add(periods);
			subTables.Add(theorTotals);
			subTables.Add(lockDate);
			subTables.Add(accountPicture);

			foreach (SubTable subtable in subTables)
			{
				// Assigning through the indexer means a later sub-table with the same Code or
				// PinValue replaces an earlier one in that lookup.
				subTablesByCode[subtable.Code] = subtable;
				subTablesByPinValue[subtable.PinValue] = subtable;
			}
		}

		/// <summary>
		/// Only the first six sub-tables get menu items; periods, theorTotals, lockDate and
		/// accountPicture do not. The items appear in the order of these calls.
		/// </summary>
		public void GenerateMenuItems(MenuItem parent, EventHandler click)
		{
			addMenuItem(parent,click,entryTypes);
			addMenuItem(parent,click,journals);
			addMenuItem(parent,click,accountCategories);
			addMenuItem(parent,click,jobs);
			addMenuItem(parent,click,syggInvoiceTypes);
			addMenuItem(parent,click,cashRegisters);
		}

		/// <summary>
		/// The item shows the sub-table's Title, and its Tag carries the Code, which the handler
		/// receives through the sender MenuItem.
		/// </summary>
		private void addMenuItem(MenuItem parent, EventHandler handler, SubTable subtable)
		{
			MenuItem mi = new MenuItem(subtable.Title);
			mi.Tag = subtable.Code;
			mi.Click += handler;
			parent.MenuItems.Add(mi);
		}

		public EntryTypeSubTable	 EntryTypes			{ get { return entryTypes;}}
		public JournalSubTable		 Journals			{ get { return journals;}}
		public CategorySubTable		 AccountCategories  { get { return accountCategories;}}
		public JobSubTable			 Jobs				{ get { return jobs;}}
		public SyggTypeSubTable		 SyggInvoiceTypes	{ get { return syggInvoiceTypes;}}
		public CashRegisterSubTable	 CashRegisters		{ get { return cashRegisters;}}
		public PeriodSubTable		 Periods			{ get { return periods;}}
		public TheorTotalsSubTable	 TheorTotals		{ get { return theorTotals;}}
		public LockDateSubTable		 LockDate			{ get { return lockDate;}}
		public AccountPictureSubTable AccountPicture	{ get { return accountPicture;}}
	}
}
