/*
 * NUnit tests for the Arrays helpers: SubArray bounds checks and slicing, ValueEquals null and
 * length handling, and FillArray with and without a start offset. In the failure tests, the Assert
 * line never completes, because the expected ArgumentException must come from SubArray first.
 */
using System;
using NUnit.Framework;

namespace GALVENIX.IO.SmartCard.Utilities._UnitTest
{
    [TestFixture]
    public class ArraysTest
    {
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void SubArrayTestNegativeWithIndexLessThanZero()
        {
            Assert.AreEqual(Arrays.SubArray(new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 }, -3, 2), "1,2,3"); //index<0

        }

        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void SubArrayTestNegativeWithIndexLessThanLength()
        {

            // Index 5 with count 2 needs elements up to 7, past the 6-element input, so SubArray
            // must reject it.
            Assert.AreEqual(Arrays.SubArray(new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 }, 5, 2), "1,2,3"); //index>=length

        }
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void SubArrayTestNegativeWithLengthIndexSumGreaterThanLength()
        {

            // Index 3 plus count 6 reaches 9, beyond the 6 elements available.
            Assert.AreEqual(Arrays.SubArray(new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 }, 3, 6), "1,2,3"); //index+length>length


        }

        [Test]
        public void SubArrayTestPositive()
        {

            var input = new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 };
            var expected = new byte[] { 0x22, 0x2D, 0x38 };
            // Starting at index 2 and taking 3 elements yields 0x22, 0x2D, 0x38.
            var result = Arrays.SubArray(input, 2, 3);
            Assert.AreEqual(result, expected);

        }

        [Test]
        public void ValueEqualsTestNegativeWhenLengthsAreNotEqual()
        {

            var input = new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 };
            var input2 = new byte[] { 0x22, 0x2D, 0x38 };

            // The lengths differ, 6 against 3, so the arrays compare unequal before any element is
            // checked.
            Assert.IsFalse(Arrays.ValueEquals(input, input2));
        }

        [Test]
        public void ValueEqualsTestNegativeWhenOneArrayIsNull()
        {

            Assert.IsFalse(Arrays.ValueEquals(new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 }, null));
        }


        [Test]
        public void ValueEqualsTestPositiveWhenBothArraysAreNull()
        {

            // Two null references count as equal, while one null against an array counts as
            // unequal.
            Assert.IsTrue(Arrays.ValueEquals(null, null));
        }


        [Test]
        public void ValueEqualsTestPositiveWhenBothArraysAreSame()
        {
            var input1 = new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 };
            var input2 = new[] { 0x0c, 0x17, 0x22, 0x2D, 0x38, 0x43 };

            // These are two separate instances, so passing shows that contents are compared, not
            // references.
            Assert.IsTrue(Arrays.ValueEquals(input1, input2));
        }

        [Test]
        public void FillValueArrayTest()
        {
            var arrayA = new int[10];
            arrayA.FillArray(16);
            Assert.AreEqual(arrayA[0], 16);
        }

        [Test]
        public void FillValueArrayTestForSpecifiedOffset()
        {
            var arrayA = new int[10];
            // With offset 5, the slots before index 5 keep their default 0.
            arrayA.FillArray(16, 5);
            Assert.AreEqual(arrayA[0], 0);
            Assert.AreEqual(arrayA[5], 16);
        }
    }
}
