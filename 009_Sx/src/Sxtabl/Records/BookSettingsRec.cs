/*
 * SxtablRec subtype whose constructor only forwards the table to its base.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class BookSettingsRec
        : SxtablRec
    {
        
        public BookSettingsRec(Table table)
            : base(table)
        {
        }
    }
}
