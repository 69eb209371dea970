/*
 * Typed record over the rows of the bridging-parameter table, returned by
 * SxBridgeParamsTable.Create. Each property reads through strField and writes through setField by
 * column name. The names used here must match the columns that table declares.
 */
namespace Sx
{
    using EvriRio;

    public class SxBridgeParamsRec : Record
    {
        public SxBridgeParamsRec( Table table )
            : base( table )
        {
            // The constructor clears the record, so a new record starts with its fields reset
            // before any property is read.
            Clear();
        }

        public string EsoExo { get { return strField( "ESO_EXO" ); } set { setField( "ESO_EXO", value ); } }
        public string PinCode { get { return strField( "PIN_CODE" ); } set { setField( "PIN_CODE", value ); } }
        public string EmCode { get { return strField( "EM_CODE" ); } set { setField( "EM_CODE", value ); } }
        public string EmDescr { get { return strField( "EM_DESCR" ); } set { setField( "EM_DESCR", value ); } }
        public string SxCode { get { return strField( "SX_CODE" ); } set { setField( "SX_CODE", value ); } }
        public string SxDescr { get { return strField( "SX_DESCR" ); } set { setField( "SX_DESCR", value ); } }
        public string Condition { get { return strField( "CONDITION" ); } set { setField( "CONDITION", value ); } }
    }
}
