/*
 * Defines the "sxBridgeParams" table as seven string columns keyed on three of them. It sets the
 * lookup grid to show only the two description columns and makes SxBridgeParamsRec objects through
 * Create.
 */
namespace Sx
{
    using System;
    using EvriRio;
    using System.Windows.Forms;

    public class SxBridgeParamsTable : Table
    {
        public SxBridgeParamsTable( DatabaseWithTables database )
            : base( database )
        {
            name = "sxBridgeParams";
            caption = "Παράμετροι Γεφύρωσης";
            fields.Add( "ESO_EXO", "", FieldType.String, 3 );
            fields.Add( "PIN_CODE", "", FieldType.String, 3 );
            fields.Add( "EM_CODE", "", FieldType.String, 4 );
            fields.Add( "EM_DESCR", "", FieldType.String, 100 );
            fields.Add( "SX_CODE", "", FieldType.String, 4 );
            fields.Add( "SX_DESCR", "", FieldType.String, 100 );
            fields.Add( "CONDITION", "", FieldType.String, 100 );

            // SX_CODE is not in the key, so each ESO_EXO, PIN_CODE and EM_CODE combination holds
            // at most one row and one SX_CODE.
            indexes.Add( "pk", new string[] { "ESO_EXO", "PIN_CODE", "EM_CODE" }, true );//primary key

            lookupColumns.Add( new QuarofenGridColumn( "EM_DESCR", "Εμπορικό", 20, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "SX_DESCR", "Εσοδα - Εξοδα", 20, -1, HorizontalAlignment.Left, null ) );
        }

        public override object Create()
        {
            return new SxBridgeParamsRec( this );
        }
    }
}
