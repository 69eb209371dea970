/*
 * Comparison choices for lookup criteria, each with a Greek Description caption: all, a from-to
 * range, equality and ordering tests, not equal, starts or ends with, contains or not, and empty
 * or not. Only All is numbered explicitly (0); the other thirteen take 1 to 13 from their
 * declaration order.
 */
using System.ComponentModel;

namespace EvriRio.Reports.Criteria
{
    public enum LookupRangeOperator
    {
        [Description("Ολα")]
        All = 0,

        [Description("Από .. Εως")]
        FromTo,

        [Description("Ίσο με")]
        IsEqual,

        [Description("Μεγαλύτερο του")]
        IsMoreThan,

        [Description("Μικρότερο του")]
        IsLessThan,

        [Description("Μεγ. ίσο του")]
        IsMoreOrEqualTo,

        [Description("Μικρ. ίσο του")]
        IsLessOrEqualTo,

        [Description("Διάφορο του")]
        IsDifferentThan,

        [Description("Ξεκινά με")]
        StartsWith,

        [Description("Τελειώνει σε")]
        EndsWith,

        [Description("Περιέχει")]
        Contains,

        [Description("Δεν περιέχει")]
        DoesNotContain,

        [Description("Είναι κενό")]
        IsEmpty,

        [Description("Μη κενό")]
        IsNotEmpty
    }
}
