/*
 * The tax machine model in use, or None when there is none.
 */
namespace EvriRio.Gsis
{
    public enum TaxMachineType
    {
        None,
        FmuPunto,
        SynthexA
    }
}
