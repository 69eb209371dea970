/*
 * A test class with the test attribute but no test methods.
 */
using EvriRio.DAL;
using EvriRio.UnitTesting;

namespace EvriRio.Tests
{
    [TestClass]
    class DataAccessLayerTest
    {
    }
}
