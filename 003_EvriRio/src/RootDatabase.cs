/*
 * Defines the root database, named root, which holds shared tables for system data, calendar,
 * print forms and labels, parameter edits, users and their company links, reports, import/export
 * definitions and serialised big data. The constructor sets caption, name and scheme version, then
 * builds each table with this database as owner and registers it in the inherited tables list.
 * When migrating from a scheme older than version 6, after the base pre-migration step three
 * legacy tables are dropped and duplicate-key rows are removed from the registered tables.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using EvriRio.DAL;
using System.Globalization;

namespace EvriRio
{
   /// <summary>
   /// Root database definition. This database contains the file definitions of databases for companies. 
   /// </summary>
   public class RootDatabase : DatabaseWithTables
   {
      /// <summary>
      /// Each constructor copies this value into schemeVersion, and StaticSchemeVersion exposes it
      /// so callers can read it without a database instance.
      /// </summary>
      private static int staticSchemeVersion = 10;

      // file components: -----------------------------
      protected SysdataTable sysdata;
      protected CalendarTable calendar;
      protected PrintFormTable printForms;
      protected PrintLabelTable printLabels;
      protected SysParamsEditsTable sysParamsEdits;
      protected UserTable users;
      protected UserCmpTable userCmps;
      protected UserReportTable userReports;
      protected UserImportsExportsTable userImportsExports;
      protected ImportExport2.ImportExport2Table userImportsExports2;
      protected BigDataTable bigData;

      /// <summary>
      /// Constructs the database definition.
      /// </summary>
      public RootDatabase( QuarofenEnvironment environment )
         : base( environment )
      {
         caption = "Ριζική βάση δεδομένων";
         dbName = new DatabaseName( "root" );
         schemeVersion = staticSchemeVersion;
         initTables();
      }

      public static int StaticSchemeVersion { get { return staticSchemeVersion; } }


      // accessors to the component files: -----------------------------
      public SysdataTable Sysdata { get { return sysdata; } }
      public CalendarTable Calendar { get { return calendar; } }
      public PrintFormTable PrintForms { get { return printForms; } }
      public PrintLabelTable PrintLabels { get { return printLabels; } }
      public SysParamsEditsTable SysParamsEdits { get { return sysParamsEdits; } }
      public UserTable Users { get { return users; } }
      public UserCmpTable UserCmps { get { return userCmps; } }
      public UserReportTable UserReports { get { return userReports; } }
      public UserImportsExportsTable UserImportsExports { get { return userImportsExports; } }
      public ImportExport2.ImportExport2Table UserImportsExports2 { get { return userImportsExports2; } }
      public BigDataTable BigData { get { return bigData; } }


      // initialising methods: -----------------------------
      private void initTables()
      {
         sysdata = new SysdataTable( this );
         calendar = new CalendarTable( this );
         printForms = new PrintFormTable( this );
         printLabels = new PrintLabelTable( this );
         sysParamsEdits = new SysParamsEditsTable( this );
         users = new UserTable( this );
         userCmps = new UserCmpTable( this );
         userReports = new UserReportTable( this );
         userImportsExports = new UserImportsExportsTable( this );
         userImportsExports2 = new ImportExport2.ImportExport2Table( this );
         bigData = new BigDataTable( this );

         // This list is what beforeSchemeMigration iterates, so a table constructed above but left
         // out here would not be checked for duplicate keys. The array order is also the order of
         // the progress messages.
         tables.AddRange( new Table[]{ sysdata, calendar, printForms, printLabels, sysParamsEdits,
                                         users, userCmps, userReports, userImportsExports, userImportsExports2, bigData } );
      }

      protected override void beforeSchemeMigration( int existingVersion, int targetVersion, BackgroundWorker worker, int progressPercent )
      {
         base.beforeSchemeMigration( existingVersion, targetVersion, worker, progressPercent );

         // Versions 0 to 5 take this branch. An existing version of 5 migrated to 10 runs it,
         // while an existing version of 6 skips it.
         if ( existingVersion < 6 )
         {
            // remove old tables
            Driver.ExecuteNonQuery( "DROP TABLE IF EXISTS glcon" );
            Driver.ExecuteNonQuery( "DROP TABLE IF EXISTS glparam" );
            Driver.ExecuteNonQuery( "DROP TABLE IF EXISTS glvar" );

            foreach ( Table table in tables )
            {
               // The same percentage is reported for every table, so only the message changes.
               // worker is used without a null check, so this branch needs a real
               // BackgroundWorker.
               worker.ReportProgress( progressPercent, "Ελεγχος διπλών κλειδιών: " + table.Caption );
               // Tables without IdFieldNames, or not yet present in storage, are skipped, so
               // DeleteDuplicateRecords runs only against existing tables that declare key
               // columns.
               if ( table.IdFieldNames != null && Driver.TableExists( table.Name ) )
               {
                  Driver.DeleteDuplicateRecords( table.Name, table.IdFieldNames );
               }
            }
         }

      }
   }
}
