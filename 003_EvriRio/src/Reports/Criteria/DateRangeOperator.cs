/*
 * Date filter choices for report criteria, each with a Greek Description caption. Values 0 to 17
 * cover all dates, an explicit from-to range, and named periods: yesterday, today and tomorrow;
 * the previous, current and next week, month and year; and the last and next three- and six-month
 * spans. Every member has an explicit number, so its value does not depend on where it is
 * declared.
 */
using System.ComponentModel;

namespace EvriRio.Reports.Criteria
{
    public enum DateRangeOperator
    {
        [Description("Όλα")]
        All = 0, 

        [Description("Άπό .. Εως")]
        FromTo = 1,
        
        [Description("Σήμερα")]
        Today = 2,
        
        [Description("Τρέχουσα εβδομάδα")]
        ThisWeek = 3,
        
        [Description("Τρέχων μήνας")]
        ThisMonth = 4,
        
        [Description("Τρέχον έτος")]
        ThisYear = 5,
        
        [Description("Χθες")]
        Yesterday = 6,
        
        [Description("Προηγούμενη εβδομάδα")]
        PreviousWeek = 7,
        
        [Description("Προηγούμενος μήνας")]
        PreviousMonth = 8,
        
        [Description("Προηγούμενο έτος")]
        PreviousYear = 9,

        [Description("Τελευταίο τρίμηνο")]
        LastTrimester = 10,

        [Description("Τελευταίο εξάμηνο")]
        LastSemester = 11,

        [Description("Αύριο")]
        Tomorrow = 12,

        [Description("Επόμενη εβδομάδα")]
        NextWeek = 13,

        [Description("Επόμενος μήνας")]
        NextMonth = 14,

        [Description("Επόμενο έτος")]
        NextYear = 15,

        [Description("Επόμενο τρίμηνο")]
        NextTrimester = 16,

        [Description("Επόμενο εξάμηνο")]
        NextSemester = 17,
    }
}
