/*
 * Unit tests that pin the expected results of the string and math helpers.
 */
using System;
using EvriRio.UnitTesting;

namespace EvriRio.Tests
{
    [TestClass]
    class QuarofenConvertorsTest
    {
        [TestMethod]
        void TestQuarofenStr()
        {
            // Yes is false for null, empty, Latin and Greek O in either case, and '0'; it is true
            // for Latin and Greek N in either case.
            Assert.IsFalse(QuarofenStr.Yes((string) null));
            Assert.IsFalse(QuarofenStr.Yes(""));
            Assert.IsFalse(QuarofenStr.Yes("o"));
            Assert.IsFalse(QuarofenStr.Yes("O"));
            Assert.IsFalse(QuarofenStr.Yes("ο"));
            Assert.IsFalse(QuarofenStr.Yes("Ο"));
            Assert.IsFalse(QuarofenStr.Yes("0"));
            
            Assert.IsTrue (QuarofenStr.Yes("N"));
            Assert.IsTrue (QuarofenStr.Yes("n"));
            Assert.IsTrue (QuarofenStr.Yes("Ν"));
            Assert.IsTrue (QuarofenStr.Yes("ν"));

            // Sign gives 0 for null, empty, blank and '0', and gives +1 or -1 for the two sign
            // characters.
            Assert.AreEqual(QuarofenStr.Sign(null), 0);
            Assert.AreEqual(QuarofenStr.Sign(""), 0);
            Assert.AreEqual(QuarofenStr.Sign(" "), 0);
            Assert.AreEqual(QuarofenStr.Sign("0"), 0);
            Assert.AreEqual(QuarofenStr.Sign("+"), +1);
            Assert.AreEqual(QuarofenStr.Sign("-"), -1);
            
        }

        [TestMethod]
        void TestQuarofenMath()
        {
            Assert.AreEqual(QuarofenMath.Round(0m, 0), 0);

            // The Decimal constructor with scale 1 builds 0.4, 0.5, -0.4 and -0.5; rounding to 0
            // places is expected to move halves away from zero.
            Assert.AreEqual(QuarofenMath.Round(new Decimal( 4, 0, 0, false, 1), 0),  0);
            Assert.AreEqual(QuarofenMath.Round(new Decimal( 5, 0, 0, false, 1), 0),  1);
            Assert.AreEqual(QuarofenMath.Round(new Decimal( 4, 0, 0, true, 1), 0),  0);
            Assert.AreEqual(QuarofenMath.Round(new Decimal( 5, 0, 0, true, 1), 0), -1);

            // 10% of 200 is 20; 180 against 200 is a 10% discount; applying and undoing that
            // discount moves between 200 and 180.
            Assert.AreEqual(QuarofenMath.GetDiscAmount(200m, 10.0m), 20.0m);
            Assert.AreEqual(QuarofenMath.GetDiscPercentage(200m, 180m), 10.0m);
            Assert.AreEqual(QuarofenMath.ApplyDiscount(200m, 10.0m), 180m);
            Assert.AreEqual(QuarofenMath.UnapplyDiscount(180m, 10.0m), 200m);

            Assert.AreEqual(QuarofenMath.ApplyEpibar(50m, 100m, 10.0m), 55.0m);

            // At 23% VAT, net 200 plus 46 gives 246, and both the VAT and the net are recovered
            // from the gross.
            Assert.AreEqual(QuarofenMath.AddVat (200m, 23.0m), 246m);
            Assert.AreEqual(QuarofenMath.GetVatFromClean(200m, 23.0m), 46m);
            Assert.AreEqual(QuarofenMath.GetVatFromMixed(246m, 23.0m), 46m);
            Assert.AreEqual(QuarofenMath.RemoveVat(246m, 23.0m), 200m);
            
            // InRange clamps the first value into the range 1 to 3.
            Assert.AreEqual(QuarofenMath.InRange(0, 1, 3), 1);
            Assert.AreEqual(QuarofenMath.InRange(1, 1, 3), 1);
            Assert.AreEqual(QuarofenMath.InRange(2, 1, 3), 2);
            Assert.AreEqual(QuarofenMath.InRange(3, 1, 3), 3);
            Assert.AreEqual(QuarofenMath.InRange(4, 1, 3), 3);
        }
    }
}
