/*
 * Static helpers for arrays: resizing with padding, filling ranges, concatenating and slicing into
 * new arrays, building byte or generic arrays from seed values, comparing, testing for one
 * repeated value, summing, and turning items into strings. The resize and fill overloads that take
 * a plain value route into the CreateInstance-based FillArray, which calls a factory once per
 * slot. As a result, an ICloneable value becomes a separate clone in each slot. Concat and
 * SubArray copy value-type elements and clone reference elements, and they reject element types
 * that are neither. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VelveNix.Enums;

namespace VelveNix.Common
{
    public abstract class Arrays
    {
        /// <summary>
        /// Factory called once for each slot that a fill or resize pads. It decides whether those
        /// slots share one object or each get their own.
        /// </summary>
        public delegate ArrayType CreateInstance<ArrayType>();

        /// <summary>
        /// Maps one element to the uint value that Sum adds up.
        /// </summary>
        public delegate uint SumDelegate<ArrayType>(ArrayType value);

        protected Arrays()
        {
        }

        #region Resize

        /// <summary>
        /// Passes a null factory, so newSmallerSize must not exceed array.Length: any padding slot
        /// would invoke that null delegate and throw NullReferenceException. For example, shrinking
        /// a length-5 array to 3 keeps elements 0 to 2.
        /// </summary>
        public static ArrayType[] ResizeArray<ArrayType>(ArrayType[] array, int newSmallerSize)
        {
            return ResizeArray(array, newSmallerSize, (CreateInstance<ArrayType>)null);
        }

        public static ArrayType[] ResizeArray<ArrayType>(ArrayType[] array, int newSize, ArrayType paddingValue)
        {
            // A reference value that is not ICloneable trips this assertion. If execution goes on,
            // the else branch puts that same reference into every padded slot.
            Trace.Assert(paddingValue is ValueType || paddingValue is ICloneable, "Warning: paddingValue is no ValueType and does not implement ICloneable! Padding will set references instead of copies!");

            if (paddingValue is ICloneable)
            {
                // Each padded slot calls Clone afresh, so padded elements never share one instance
                // of paddingValue.
                return ResizeArray(array, newSize, delegate() { return (ArrayType)((ICloneable)paddingValue).Clone(); });
            }
            else
            {
                return ResizeArray(array, newSize, delegate() { return paddingValue; });
            }
        }

        /// <summary>
        /// Allocates newSize slots, pads the tail from the factory, then copies the overlapping
        /// prefix. With 3 elements and newSize 5, slots 3 and 4 come from getNewObject and slots 0
        /// to 2 from array. With newSize 2, only slots 0 and 1 are copied and the factory is never
        /// called. The copied prefix keeps the original references; only padding goes through the
        /// factory. A negative newSize throws OverflowException on allocation.
        /// </summary>
        public static ArrayType[] ResizeArray<ArrayType>(ArrayType[] array, int newSize, CreateInstance<ArrayType> getNewObject)
        {
            ArrayType[] currArray = new ArrayType[newSize];

            if (newSize > array.Length)
            {
                // Starting at the old length, the offset overload fills exactly newSize -
                // array.Length slots past the old end.
                FillArray(currArray, getNewObject, array.Length);
            }

            // Both bounds stop the copy at the shorter of the two arrays, which is what truncates
            // when shrinking.
            for (int i = 0; i < array.Length && i < newSize; i++)
            {
                currArray.SetValue(array.GetValue(i), i);
            }

            return currArray;
        }

        #endregion

        #region Fill

        public static void FillArray<ArrayType>(ArrayType[] array, ArrayType fillValue)
        {
            FillArray(array, fillValue, 0, array.Length);
        }

        public static void FillArray<ArrayType>(ArrayType[] array, ArrayType fillValue, int offset)
        {
            // Fills from offset through the last slot. An offset equal to array.Length fills
            // nothing.
            FillArray(array, fillValue, offset, array.Length - offset);
        }

        /// <summary>
        /// When fillValue is ICloneable a separate clone is made for every slot in the range.
        /// </summary>
        public static void FillArray<ArrayType>(ArrayType[] array, ArrayType fillValue, int offset, int length)
        {
            // Same check as in ResizeArray. A value that fails it still fills every slot, with one
            // shared reference.
            Trace.Assert(fillValue is ValueType || fillValue is ICloneable, "Warning: paddingValue is no ValueType and does not implement ICloneable! Padding will set references instead of copies!");

            if (fillValue is ICloneable)
            {
                FillArray(array, delegate() { return (ArrayType)((ICloneable)fillValue).Clone(); }, offset, length);
            }
            else
            {
                // Value types get their own copy in each slot by assignment. A non-cloneable
                // reference lands in every slot as the same object.
                FillArray(array, delegate() { return fillValue; }, offset, length);
            }
        }

        public static void FillArray<ArrayType>(ArrayType[] array, CreateInstance<ArrayType> getNewObject)
        {
            FillArray(array, getNewObject, 0, array.Length);
        }

        public static void FillArray<ArrayType>(ArrayType[] array, CreateInstance<ArrayType> getNewObject, int offset)
        {
            FillArray(array, getNewObject, offset, array.Length - offset);
        }

        /// <summary>
        /// Core fill that every other FillArray overload, and a growing ResizeArray, ends in.
        /// Writes getNewObject() into offset to offset + length - 1 in ascending order, one call
        /// per slot. A zero or negative length, or an empty array, returns without calling the
        /// factory. Otherwise, an index outside the array makes SetValue throw
        /// IndexOutOfRangeException after the earlier slots are already written.
        /// </summary>
        public static void FillArray<ArrayType>(ArrayType[] array, CreateInstance<ArrayType> getNewObject, int offset, int length)
        {
            if (length > 0 && array.Length != 0)
            {
                for (int i = offset; i < offset + length; i++)
                {
                    array.SetValue(getNewObject(), i);
                }
            }
        }

        #endregion

        #region Concat

        /// <summary>
        /// Array covariance lets ArrayType[][] be viewed as Array[], and the untyped result is cast
        /// back. With no arguments the result is null, not an empty array.
        /// </summary>
        public static ArrayType[] Concat<ArrayType>(params ArrayType[][] arrays)
        {
            return (ArrayType[])Concat((Array[])arrays);
        }

        /// <summary>
        /// Works in two passes. The first validates every array and sums the lengths; the second
        /// copies elements in argument order, so {1, 2} and {3} give {1, 2, 3}. The element type
        /// comes from the first array, and every other array must have exactly that element type.
        /// So int[] with long[] throws ArgumentException, and so does an object[] argument, because
        /// object is neither a value type nor ICloneable.
        /// </summary>
        public static Array Concat(params Array[] arrays)
        {
            int size = 0;
            // Stays null when no arrays are passed.
            Array result = null;

            if (arrays.Length != 0)
            {
                Type elemType = arrays[0].GetType().GetElementType();
                if (!elemType.IsValueType && !typeof(ICloneable).IsAssignableFrom(elemType))
                {
                    throw new ArgumentException("Elements of the array must be value types or implement ICloneable");
                }

                foreach (Array array in arrays)
                {
                    if (array.Rank > 1)
                    {
                        throw new ArgumentException("Only one-dimensional arrays can be concatenated");
                    }
                    else if (array.GetType().GetElementType() != elemType)
                    {
                        throw new ArgumentException("Only arrays of the same type can be concatenated");
                    }
                    size += array.Length;
                }

                // Allocated only after every argument has passed the checks, so a rejected call
                // allocates nothing.
                result = Array.CreateInstance(elemType, size);
                int offset = 0;
                foreach (Array array in arrays)
                {
                    foreach (object obj in array)
                    {
                        // Decided per element by its runtime type. Boxed value-type elements are
                        // stored as copies, while reference elements are replaced by their Clone
                        // result rather than the input object.
                        if (obj.GetType().IsValueType)
                        {
                            result.SetValue(obj, offset);
                        }
                        else
                        {
                            result.SetValue(((ICloneable)obj).Clone(), offset);
                        }
                        offset++;
                    }
                }
            }
            return result;
        }

        #endregion

        #region SubArray

        /// <summary>
        /// Takes everything from index to the end. An index equal to array.Length yields an empty
        /// array.
        /// </summary>
        public static ArrayType[] SubArray<ArrayType>(ArrayType[] array, int index)
        {
            return SubArray(array, index, (array.Length - index));
        }

        public static Array SubArray(Array array, int index)
        {
            return SubArray(array, index, (array.Length - index));
        }

        /// <summary>
        /// Typed wrapper over the Array overload. The cast back succeeds because the result is
        /// created with the source array's element type.
        /// </summary>
        public static ArrayType[] SubArray<ArrayType>(ArrayType[] array, int index, int length)
        {
            return (ArrayType[])SubArray((Array)array, index, length);
        }

        /// <summary>
        /// Validates, then copies length elements starting at index into a new array of the same
        /// element type. For {10, 20, 30, 40, 50}, index 1 and length 3 give {20, 30, 40}; index 5
        /// with length 0 gives an empty array. index must lie in 0 to array.Length, else
        /// IndexOutOfRangeException. index + length must not exceed array.Length, else
        /// ArgumentException. A negative length passes both checks and then fails in
        /// Array.CreateInstance.
        /// </summary>
        public static Array SubArray(Array array, int index, int length)
        {
            if (index < 0 || index > array.Length)
            {
                throw new IndexOutOfRangeException();
            }
            if (length + index > array.Length)
            {
                throw new ArgumentException("Length exceeded size of array");
            }
            Type elemType = array.GetType().GetElementType();
            if (!elemType.IsValueType && !typeof(ICloneable).IsAssignableFrom(elemType))
            {
                throw new ArgumentException("Elements of the array must be value types or implement ICloneable");
            }

            Array result = Array.CreateInstance(elemType, length);
            for (int i = index, j = 0; i < (index + length); i++, j++)
            {
                // Chosen by the declared element type, so reference elements get one Clone call
                // per copied slot.
                if (elemType.IsValueType)
                {
                    result.SetValue(array.GetValue(i), j);
                }
                else
                {
                    result.SetValue(((ICloneable)array.GetValue(i)).Clone(), j);
                }
            }
            return result;
        }

        #endregion

        #region CreateArray

        /// <summary>
        /// Create an array of size length, with all its element set to given value.
        /// </summary>
        /// <param name="length">Size of the result array.</param>
        /// <param name="initializationValue">Initial value for each element.</param>
        /// <returns>Array of size length with all its element set to given value.</returns>
        [Obsolete("Use the generic implementation 'CreateArray' instead!")]
        public static byte[] CreateByteArray(int length, byte initializationValue)
        {
            // Negative lengths are rejected up front; zero gives an empty array.
            if (length < 0)
            {
                throw new ArgumentException("Invalid array length. A negative length is not allowed.", "length");
            }

            byte[] result = new byte[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = initializationValue;
            }
            return result;
        }

        /// <summary>
        /// Create an array of size length, with initializationValue initialized by positions.
        /// If the length is larger than the length of initializationValue the reminder of the target array will be filled depending on the ArrayPaddingMode value.
        /// </summary>
        /// <param name="length">The size of the resulting array.</param>
        /// <param name="initializationValue">The value with which the resulting array will be initialised.</param>
        /// <param name="paddingMode">The ArrayPaddingMode which will be used if the length is larger than the length of initializationValue.</param>
        public static byte[] CreateByteArray(int length, byte[] initializationValue, ArrayPaddingModes paddingMode)
        {
            // Checks run in this order, so a negative length is reported even when
            // initializationValue is also null.
            if (length < 0)
            {
                throw new ArgumentException("Invalid array length. A negative value is not allowed.", "length");
            }
            if (initializationValue == null)
            {
                throw new ArgumentNullException("initializationValue");
            }
            if (initializationValue.Length == 0)
            {
                throw new ArgumentException("Invalid byte array. A length of 0 is not allowed.", "initializationValue");
            }

            byte[] result = new byte[length];
            // Length 0 returns the empty array without looking at paddingMode. So does any length
            // up to initializationValue.Length, which only truncates. An unknown mode throws only
            // when padding is actually needed.
            if (length > 0)
            {
                // Plain truncating copy: seed {1, 2, 3} with length 2 gives {1, 2}.
                if (length <= initializationValue.Length)
                {
                    Array.Copy(initializationValue, 0, result, 0, result.Length);
                }
                else
                {
                    switch (paddingMode)
                    {
                        // j cycles through the seed: {1, 2} with length 5 gives {1, 2, 1, 2, 1}.
                        case ArrayPaddingModes.RepeatAllBytes:
                            for (int i = 0, j = 0; i < length; i++)
                            {
                                if (j >= initializationValue.Length)
                                {
                                    j = 0;
                                }
                                result[i] = initializationValue[j];
                                j++;
                            }
                            break;
                        // Seed {1, 2} with length 5 gives {1, 2, 2, 2, 2}.
                        case ArrayPaddingModes.RepeatLastByte:
                            for (int i = 0; i < length; i++)
                            {
                                if (i < initializationValue.Length)
                                {
                                    result[i] = initializationValue[i];
                                }
                                else
                                {
                                    result[i] = initializationValue[initializationValue.Length - 1];
                                }
                            }
                            break;
                        // Seed {1, 2} with length 5 gives {1, 2, 0, 0, 0}.
                        case ArrayPaddingModes.AppendZeros:
                            for (int i = 0; i < length; i++)
                            {
                                if (i < initializationValue.Length)
                                {
                                    result[i] = initializationValue[i];
                                }
                                else
                                {
                                    result[i] = 0x00;
                                }
                            }
                            break;
                        default:
                            throw new NotImplementedException("Unknown padding mode.");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Created an array of given length and filled with the given value.
        /// </summary>
        public static ArrayType[] CreateArray<ArrayType>(int length, ArrayType initialisationValue)
        {
            // A negative length throws OverflowException here.
            ArrayType[] result = new ArrayType[length];
            for (int i = 0; i < length; i++)
            {
                // Checked per slot, so a cloneable value is cloned once per element and result
                // never holds initialisationValue itself. Other values are assigned, which copies
                // value types and shares references. Unlike FillArray, there is no assertion.
                if (initialisationValue is ICloneable)
                {
                    result[i] = (ArrayType)((ICloneable)initialisationValue).Clone();
                }
                else
                {
                    result[i] = initialisationValue;
                }
            }
            return result;
        }

        #endregion

        #region Equals

        /// <summary>
        /// Stricter than ValueEquals. Both arrays must have the same runtime type, so int[] and
        /// object[] holding the same numbers compare unequal. Each element pair must also match in
        /// runtime type before Equals is consulted. Two nulls are equal; exactly one null is not.
        /// </summary>
        public static bool AreEqual(Array first, Array second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            if (first == null || second == null)
            {
                return false;
            }
            if (first.GetType() != second.GetType())
            {
                return false;
            }
            if (first.Length != second.Length)
            {
                return false;
            }

            // Walks both arrays with enumerators rather than GetValue(i), so arrays of any rank
            // with the same type and Length are compared element by element in enumeration order.
            System.Collections.IEnumerator firstEnum = first.GetEnumerator();
            System.Collections.IEnumerator secondEnum = second.GetEnumerator();
            firstEnum.Reset();
            secondEnum.Reset();

            for (int i = 0; i < first.Length; i++)
            {
                firstEnum.MoveNext();
                secondEnum.MoveNext();
                if (firstEnum.Current.GetType() != secondEnum.Current.GetType())
                {
                    return false;
                }
                if (!firstEnum.Current.Equals(secondEnum.Current))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares element by element with object.Equals, which treats two null elements as equal
        /// and never checks array types: int[] {1, 2} and object[] {1, 2} compare equal. It reads
        /// with GetValue(int), so it expects one-dimensional arrays.
        /// </summary>
        public static bool ValueEquals(Array array1, Array array2)
        {
            if (array1 == null && array2 == null)
            {
                return true;
            }
            if (array1 == null || array2 == null)
            {
                return false;
            }
            if (array1.Length != array2.Length)
            {
                return false;
            }

            for (int i = 0; i < array1.Length; i++)
            {
                if (!object.Equals(array1.GetValue(i), array2.GetValue(i)))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region IsFilledWith

        /// <summary>
        /// Null and empty arrays both count as not filled. Otherwise every element must Equal item:
        /// {7, 7, 7} with 7 is true, {7, 8} is false.
        /// </summary>
        public static bool IsFilledWith<ArrayType>(ArrayType[] array, ArrayType item)
        {
            if (array == null)
            {
                return false;
            }
            if (array.Length == 0)
            {
                return false;
            }

            foreach (ArrayType i in array)
            {
                if (!i.Equals(item))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Sum

        /// <summary>
        /// Adds getValue(item) for each element in order; a null array sums to 0. The additions are
        /// unchecked unless the build enables overflow checking, so totals past uint.MaxValue wrap
        /// around.
        /// </summary>
        public static uint Sum<ArrayType>(ArrayType[] array, SumDelegate<ArrayType> getValue)
        {
            uint result = 0;

            if (array == null)
            {
                return 0;
            }

            foreach (ArrayType item in array)
            {
                result += getValue(item);
            }
            return result;
        }

        #endregion

        #region ToString

        /// <summary>
        /// Produces one string per item, in enumeration order. Any IEnumerable works, not only
        /// arrays.
        /// </summary>
        public static string[] ToStringArray(System.Collections.IEnumerable array)
        {
            List<string> result = new List<string>();

            foreach (object item in array)
            {
                result.Add(item.ToString());
            }

            return result.ToArray();
        }
        #endregion
    }



}
