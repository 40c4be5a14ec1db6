/*
 * Splits and checks byte arrays of TLV items that have a one-byte tag and a one-byte length.
 * SplitTLVArray walks the input by calling GetTLVAtPos repeatedly and stops at the end or at a
 * padding byte; FindTagInTLVArray and IsTLVValid work on such items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelveNix.Common
{
    public static class TLVHelper
    {
        /// <summary>
        /// Requires the item's last byte, at index Pos+1+length, to lie inside the array; for {01
        /// 02 AA BB} at Pos 0 that is index 3 of 4, so 4 bytes are copied. On failure TLV is empty,
        /// not null.
        /// </summary>
        public static bool GetTLVAtPos(int Pos, byte[] InValue, out byte[] TLV)
        {
            if (InValue != null &&
                Pos >= 0 && Pos + 1 < InValue.Length && 
                Pos + 1 + InValue[Pos + 1] < InValue.Length)
            {
                TLV = new byte[2 + InValue[Pos + 1]];
                Array.Copy(InValue, Pos, TLV, 0, TLV.Length);
                return true;
            }

            TLV = new byte[0];
            return false;
        }

        private static bool IsPadding(byte Value, byte[] Padding)
        {
            if (Padding == null || Padding.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < Padding.Length; i++ )
            {
                if (Value == Padding[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the walk reaches the end or meets padding at an item boundary; empty
        /// input or leading padding gives no items. For 01 01 AA FF FF with padding FF, one item
        /// results. An item running past the end drops the list and returns false.
        /// </summary>
        public static bool SplitTLVArray(byte[] Value, byte[] Padding, out byte[][] TLVArray)
        {
            if (Value != null)
            {
                byte[] TLVElement;
                int Pos = 0;
                List<byte[]> TLVList = new List<byte[]>();
                bool Ending = false;
                if (Value.Length > 0 && IsPadding(Value[0], Padding))
                {
                    Ending = true;
                }
                while(!Ending && Pos < Value.Length && GetTLVAtPos(Pos, Value, out TLVElement))
                {
                    TLVList.Add(TLVElement);
                    Pos += TLVElement.Length;
                    if (Pos < Value.Length && IsPadding(Value[Pos], Padding))
                    {
                        Ending = true;
                    }
                }
                if (Pos >= Value.Length || Ending)
                {
                    TLVArray = TLVList.ToArray();
                    return true;
                }
            }

            TLVArray = new byte[0][];
            return false;
        }

        public static int FindTagInTLVArray(byte[][] TLVArray, byte Tag)
        {
            if (TLVArray == null || TLVArray.Length == 0)
            {
                return -1;
            }
            for (int i = 0; i < TLVArray.Length; i++)
            {
                if (TLVArray[i] != null && TLVArray[i].Length > 0 && TLVArray[i][0] == Tag)
                {
                    return i;
                }
            }
            return -1;
        }

        public static bool IsTLVValid(byte[] TLV)
        {
            // The length byte must equal the count of bytes after it: {22 01 05} passes since 3 ==
            // 1 + 2.
            return (TLV != null && TLV.Length > 1 && TLV.Length ==  TLV[1] + 2);
        }
    }
}
