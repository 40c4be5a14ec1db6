using System;
using System.Runtime.InteropServices;

namespace GALVENIX.IO.SmartCard.ManagedTypes
{
    /// <summary>
    /// Sequential layout keeps the fields in the order the native reader-state structure expects,
    /// so no field may be reordered, added or removed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    	public struct CardReaderState : IEquatable<CardReaderState>
    	{
    		/// <summary>
    		/// A string that represents the name of the reader being monitored.
    		/// </summary>
    		private string reader;
    		/// <summary>
    		/// A pointer to the un-managed buffer where a user defined state instance can be placed.  This member is not used by .NET Framework.
    		/// </summary>
    		internal IntPtr UserData;
    		/// <summary>
    		/// The state the application understands the reader to be in.
    		/// </summary>
    		private uint currentState;
    		/// <summary>
    		/// The state that the reader driver understands the reader to be in.
    		/// </summary>
    		private uint eventState;
    		/// <summary>
    		/// The number of bytes in the Answer to Reset (ATR) string.
    		/// </summary>
    		internal uint Atr;
    		/// <summary>
    		/// The native structure holds a fixed 36-byte ATR buffer, and the marshaler copies
    		/// exactly that many bytes.
    		/// </summary>
    		[MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.U1, SizeConst = 36)]
    		internal byte[] atrByte;
    
    		public uint CurrentState
    		{
    			get { return this.currentState; }
    			set { this.currentState = value; }
    		}
    		public string Reader
    		{
    			get { return this.reader; }
    			set { this.reader = value; }
    		}
    		public uint EventState
    		{
    			get { return this.eventState; }
    			set { this.eventState = value; }
    		}

    		/// <summary>
    		/// Compares the reader name by string value, UserData by address, both states and the
    		/// ATR length. The atrByte contents are not compared.
    		/// </summary>
    		public bool Equals(CardReaderState other)
    		{
    			if (reader != other.reader)
    			{
    				return false;
    			}
    			if (this.UserData != other.UserData)
    			{
    				return false;
    			}
    			if (this.currentState != other.currentState)
    			{
    				return false;
    			}
    			if (this.eventState != other.eventState)
    			{
    				return false;
    			}
    			return this.Atr == other.Atr;
    		}

    		/// <summary>
    		/// Forwards to the public Equals so both call paths agree.
    		/// </summary>
    		bool IEquatable<CardReaderState>.Equals(CardReaderState other)
    		{
    			return Equals(other);
    		}
    		
    		public override int GetHashCode()
    		{
    			return base.GetHashCode();
    		}
    	}
}
