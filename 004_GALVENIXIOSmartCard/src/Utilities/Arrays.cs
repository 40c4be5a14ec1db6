using System;
using System.Diagnostics;

namespace GALVENIX.IO.SmartCard.Utilities
{
	/// <summary>
	/// Helpers built on System.Array, so they take arrays of any element type at the cost of
	/// boxing.
	/// </summary>
	public static class Arrays
	{
		/// <summary>
		/// Copies a given range of array elements to a new array.
		/// </summary>
		/// <param name="array">Array to create a copy from.</param>
		/// <param name="index">Index of the first element to copy.</param>
		/// <param name="length">Number of elements to copy to new array.</param>
		/// <returns>The newly created sub array.</returns>
		public static Array SubArray(Array array, int index, int length)
		{
			// index may equal Length; with length 0 that yields an empty array.
			if (index < 0 || index > array.Length)
			{
				throw new System.ArgumentException("ArraysIndexIsOutOfRange");
			}
			// A negative length is not caught here and fails inside Array.CreateInstance.
			if (length + index > array.Length)
			{
				throw new System.ArgumentException("ArraysLengthExceededSizeOfArray");
			}
			Type type = array.GetType().GetElementType();
			// Elements must be value types or ICloneable; anything else is rejected.
			if (type == null || (!type.IsValueType && !typeof(ICloneable).IsAssignableFrom(type)))
			{
                throw new System.ArgumentException("ArraysElementsOfTheArrayMustBeValueTypes");
			}
			Array subArray = Array.CreateInstance(type, length);
			int sourceIndex = index;
			int targetIndex = 0;
			while (sourceIndex < index + length)
			{
				// Value-type elements are copied directly; cloneable reference elements are cloned.
				if (type.IsValueType)
				{
					subArray.SetValue(array.GetValue(sourceIndex), targetIndex);
				}
				else
				{
					object value = array.GetValue(sourceIndex);
					if (value != null)
					{
						subArray.SetValue(((ICloneable)value).Clone(), targetIndex);
					}
				}
				sourceIndex++;
				targetIndex++;
			}
			return subArray;
		}

		/// <summary>
		/// Copies a given range of array elements to a new array of the same type.
		/// </summary>
		/// <param name="array">Array to create a copy from.</param>
		/// <param name="index">Index of the first element to copy.</param>
		/// <param name="length">Number of elements to copy to new array.</param>
		/// <returns>The newly created sub array.</returns>
		public static TArrayType[] SubArray<TArrayType>(TArrayType[] array, int index, int length)
		{
			return (TArrayType[])SubArray((Array)array, index, length);
		}

		/// <summary>
		/// Compares two arrays element by element. The arrays are also allowed to be null.
		/// <para>
		/// This methods delegates to the Equals method of the actual elements to compare them.
		/// This guarantees that two arrays of different type will never be treated as equal (correct behaviour).
		/// Note: This results in the requirement, that all elements in both arrays have to implement Equals correctly.
		/// </para>
		/// </summary>
		/// <param name="array1">The first array to compare. This array is allowed to be null.</param>
		/// <param name="array2">The second array to compare. This array is allowed to be null.</param>
		/// <returns>Returns true if arrays have the same length and all array elements are equals, otherwise false.</returns>
		public static bool ValueEquals(Array array1, Array array2)
		{
			// Two null arrays count as equal; a null and a non-null array never do.
			if ((array1 == null) && (array2 == null))
			{
				return true;
			}
			if ((array1 == null) || (array2 == null))
			{
				return false;
			}

			if (array1.Length != array2.Length)
			{
				return false;
			}

			for (int i = 0; i < array1.Length; i++)
			{
				// object.Equals with boxed values, so int 1 and long 1 do not match and arrays of
				// different element types compare unequal.
				if (!object.Equals(array1.GetValue(i), array2.GetValue(i)))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Fill an array with a certain value. The value may be incorporated
		/// at quite different places in the array, if the value is an object.
		/// </summary>
		/// <typeparam name="TArrayType">Type of the array.</typeparam>
		/// <param name="array">Array which has to be filled with a specific value.</param>
		/// <param name="fillValue">This value will be copied into all elements of the array.</param>
		public static void FillArray<TArrayType>(this TArrayType[] array, TArrayType fillValue)
		{
			// The shorter overloads only supply defaults: offset 0, or the rest of the array after
			// offset.
			Arrays.FillArray<TArrayType>(array, fillValue, 0, array.Length);
		}

		/// <summary>
		/// Fill an array with a certain value. The value may be incorporated
		/// at quite different places in the array, if the value is an object.
		/// </summary>
		/// <typeparam name="TArrayType">Type of the array.</typeparam>
		/// <param name="array">Array which has to be filled with a specific value.</param>
		/// <param name="fillValue">This value will be copied into all elements of the array.</param>
		/// <param name="offset">Index of the first array element to be filled.</param>
		public static void FillArray<TArrayType>(this TArrayType[] array, TArrayType fillValue, int offset)
		{
			Arrays.FillArray<TArrayType>(array, fillValue, offset, array.Length - offset);
		}

		/// <summary>
		/// Fill an array with a certain value. The value may be incorporated
		/// at quite different places in the array, if the value is an object.
		/// </summary>
		/// <typeparam name="TArrayType">Type of the array.</typeparam>
		/// <param name="array">Array which has to be filled with a specific value.</param>
		/// <param name="fillValue">This value will be copied into all elements of the array.</param>
		/// <param name="offset">Index of the first array element to be filled.</param>
		/// <param name="length">Number of elements that have to be filled.</param>
		public static void FillArray<TArrayType>(TArrayType[] array, TArrayType fillValue, int offset, int length)
		{
			// A failed check does not stop the fill; without ICloneable every slot holds the same
			// reference.
			Trace.Assert(fillValue is ValueType || fillValue is ICloneable, "Warning: paddingValue is no ValueType and does not implement ICloneable! Padding will set references instead of copies!");
			if (fillValue is ICloneable)
			{
				// Each slot gets its own Clone() result, one call per element.
				Arrays.FillArray<TArrayType>(array, delegate
				{
					return (TArrayType)((ICloneable)fillValue).Clone();
				}, offset, length);
				return;
			}
			Arrays.FillArray<TArrayType>(array, delegate
			{
				return fillValue;
			}, offset, length);
		}

		/// <summary>
		/// Fill an array with a newly created objects. Each element of the array
		/// will get its own new instance.
		/// </summary>
		/// <typeparam name="TArrayType">Type of the array and type of new object to be created.</typeparam>
		/// <param name="array">Array which has to be filled with a specific value.</param>
		/// <param name="getNewObject">This method will be called for each array element to create an instance for each element.</param>
		public static void FillArray<TArrayType>(TArrayType[] array, Arrays.CreateInstance<TArrayType> getNewObject)
		{
			Arrays.FillArray<TArrayType>(array, getNewObject, 0, array.Length);
		}

		/// <summary>
		/// Fill an array with a newly created objects. Each element of the array
		/// will get its own new instance.
		/// </summary>
		/// <typeparam name="TArrayType">Type of the array and type of new object to be created.</typeparam>
		/// <param name="array">Array which has to be filled with a specific value.</param>
		/// <param name="getNewObject">This method will be called for each array element to create an instance for each element.</param>
		/// <param name="offset">Index of the first array element to be filled.</param>
		public static void FillArray<TArrayType>(TArrayType[] array, Arrays.CreateInstance<TArrayType> getNewObject, int offset)
		{
			Arrays.FillArray<TArrayType>(array, getNewObject, offset, array.Length - offset);
		}

		/// <summary>
		/// Fill an array with a newly created objects. Each element of the array
		/// will get its own new instance.
		/// </summary>
		/// <typeparam name="TArrayType">Type of the array and type of new object to be created.</typeparam>
		/// <param name="array">Array which has to be filled with a specific value.</param>
		/// <param name="getNewObject">This method will be called for each array element to create an instance for each element.</param>
		/// <param name="offset">Index of the first array element to be filled.</param>
		/// <param name="length">Number of elements that have to be filled.</param>
		public static void FillArray<TArrayType>(TArrayType[] array, Arrays.CreateInstance<TArrayType> getNewObject, int offset, int length)
		{
			// Length zero or less, or an empty array, returns before the offset is checked, so a
			// bad offset goes unreported in that case.
			if (length <= 0 || array.Length == 0)
			{
				return;
			}
			// Range rule: offset in [0, Length) and offset+length <= Length, e.g. Length 5, offset
			// 3, length 2 fills slots 3 and 4.
			if (offset >= 0 && offset < array.Length)
			{
				if (length >= 0 && offset + length <= array.Length)
				{
					for (int i = offset; i < offset + length; i++)
					{
						// getNewObject runs once per slot, so each element gets its own instance.
						array.SetValue(getNewObject(), i);
					}
					return;
				}
				throw new System.ArgumentException("Length out of bounds.");
			}
			else
			{
				throw new System.ArgumentException("Offset out of bounds.");
			}
		}

		/// <summary>
		/// Helper Delegate to enable FillArray to create new instances of a certain type
		/// </summary>
		/// <typeparam name="TArrayType">Type of the new object which has to be created.</typeparam>
		public delegate TArrayType CreateInstance<TArrayType>();
	}

}
