/*
 * Parameterless void signature for the body of a unit test.
 */
namespace EvriRio.UnitTesting
{
    public delegate void TestDelegate();
}
