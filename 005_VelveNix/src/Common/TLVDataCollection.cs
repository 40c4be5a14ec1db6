namespace VelveNix.Common
{
	/// <summary>
	/// Getter/Setter for a collection of TLV objects
	/// </summary>
	[System.Serializable]
	public class TLVDataCollection : System.Collections.IEnumerable
	{
		// Defines how to search for objects with a certain tag
		private uint m_TagToSearchFor = 0;

		// Container for TLV objects
		private readonly System.Collections.ArrayList m_TLVObjects = new System.Collections.ArrayList(10);

		/// <summary>
		/// Index of the object where the last FindFirstTag/FindLastTag/Next/Previous search
		/// stopped; -1 means no search is active or nothing was found.
		/// </summary>
		private int m_CurrentSearchIndex = -1;

		/// <summary>
		/// Initializes a new instance of the TLVDataCollection class.
		/// </summary>
		public TLVDataCollection()
		{
			// Starts with no search active, so CurrentTLV returns null and FindNextTag scans from
			// index 0.
			Reset();
		}


		/// <summary>
		/// Splits the rawData into a collection of TLVDataObjects
		/// </summary>
		/// <param name="tagCoding">Coding used of tag in rawData</param>
		/// <param name="lengthCoding">Coding used of length in rawData</param>
		/// <param name="rawData">TLV coded data to make TLVDataObjects from</param>
		public TLVDataCollection(TagCoding tagCoding, LengthCoding lengthCoding, byte[] rawData)
		{
			// The loop ends only when the cursor lands exactly on this length; stepping past it
			// means the last element's declared length overran the data.
			uint RawDataLength = (uint)rawData.Length;

			// Any failure inside the loop, including an index or copy past the end of rawData, is
			// turned into the same ArgumentException, so callers see one error kind for all
			// malformed input.
			try
			{
				// run through the entire rawData to extract TLVDataObjects
				for (uint i = 0; ; )
				{
					// End of data
					if (i == RawDataLength)
					{
						// An empty rawData gives an empty collection with no exception.
						break;
					}

					// Wrong coding
					if (i > RawDataLength)
					{
		                // Reached when the previous element's tag, length and value together
		                // claimed more bytes than remain.
		                System.Diagnostics.Trace.WriteLine("Value is not TLV encoded");
						throw new System.ArgumentException("Value is not TLV encoded");
					}

					// Skip padding
					if (rawData[i] == 0x00 || rawData[i] == 0xFF)
					{
						// A 0x00 or 0xFF byte where a tag should start is skipped one byte at a
						// time, so trailing or inter-element filler is never parsed as a tag.
						++i;
						continue;
					}

					// Get tag length in raw data
					uint TagLength = 
						TLVDataObject.GetTagLength(tagCoding, rawData, i);

					// Get length coding length in rawData
					uint LengthLength = 
						TLVDataObject.GetLengthLength(lengthCoding, rawData, i + TagLength);

					// Get encoded tag
					uint Tag = TLVDataObject.GetEncodedTag(tagCoding, rawData, i);

					// Get encoded length
					uint realLength = 
						TLVDataObject.GetEncodedLength(lengthCoding, rawData, i + TagLength);

					// Get the encoded value
					byte[] Value = new byte[realLength];
					// The value starts after the tag bytes and the length-field bytes; for
					// example, a one-byte tag and one-byte length at i = 4 put the value at offset
					// 6.
					System.Array.Copy(rawData, i + TagLength + LengthLength, 
						Value, 0, realLength);

					// make a data object for it
					TLVDataObject TLVObj = 
						new TLVDataObject(tagCoding, lengthCoding, Tag, Value);

					// add the object to the collection
					Append(TLVObj);

					// get ready for the next one
					i += realLength + TagLength + LengthLength;
				}
			}
			catch
			{
	            // Replaces the original exception, so its type and message are not passed on to
	            // the caller.
	            System.Diagnostics.Trace.WriteLine("Value is not TLV encoded");
				throw new System.ArgumentException("Value is not TLV encoded");
			}
		}

		/// <summary>
		/// Returns an enumerator that can iterate through a collection.
		/// </summary>
		/// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_TLVObjects.GetEnumerator();
		}

		/// <summary>
		/// Gets the number of TLVDataObject's in the collection
		/// </summary>
		/// <value>The number of TLVDataObject's in the collection</value>
		public int Count
		{
			// Search and indexer bounds all rely on this live count, so removals change what later
			// searches can reach.
			get {return m_TLVObjects.Count;}
		}

		/// <summary>
		/// Gets the TLVDataObject at the specified index
		/// </summary>
		/// <value>TLVDataObject at the specified index</value>
		public TLVDataObject this [ int index ]  
		{
			get  
			{
				// Checked here so callers get ArgumentOutOfRangeException naming "index" rather
				// than the ArrayList's own message.
				if (index < 0 || index >= Count)
				{
					throw new System.ArgumentOutOfRangeException("index");
				}

				return (TLVDataObject)m_TLVObjects[index];
			}
		}

		/// <summary>
		/// Get the current object in the collection
		/// The current object is the one that a tag that was searchd for was last found in
		/// </summary>
		public TLVDataObject CurrentTLV
		{
			get  
			{
				// Guards against an index left stale by RemoveAt or Clear after a search; it
				// returns null instead of throwing.
				if (m_CurrentSearchIndex >= 0 && m_CurrentSearchIndex < Count)
				{
					return (TLVDataObject)m_TLVObjects[m_CurrentSearchIndex];
				}

				return null;
			}
		}

		/// <summary>
		/// Inserts a TLVObject into the colleciton at a specific index
		/// </summary>
		/// <param name="index">The position to insert the TLV object at in the collection</param>
		/// <param name="tlvObject">The TLV object to insert</param>
		public void InsertAt(int index, TLVDataObject tlvObject)
		{
			if (tlvObject == null)
			{
				throw new System.ArgumentNullException("tlvObject");
			}

			// The allowed range is -1 to Count inclusive: -1 appends, and Count inserts at the
			// end.
			if (index < -1 || index > Count)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}

			// -1 means append
			if (index == -1)
			{
				m_TLVObjects.Add(tlvObject);
			}
			else
			{
				m_TLVObjects.Insert(index, tlvObject);
			}
		}

		/// <summary>
		/// Appends a TLV object to the end of the collection
		/// </summary>
		/// <param name="tlvObject">Object to append to collection</param>
		public void Append(TLVDataObject tlvObject)
		{
			InsertAt(-1, tlvObject);
		}

		/// <summary>
		/// Erases an arbitrary object in the collection. The subsequent items in the
		/// collection is moved to close off the gap
		/// </summary>
		/// <param name="index">The index to remove the object at</param>
		public void RemoveAt(int index)
		{
			// This does not adjust m_CurrentSearchIndex, so removing an object before the current
			// search position shifts which object CurrentTLV and FindNext/FindPreviousTag refer
			// to.
			m_TLVObjects.RemoveAt(index);
		}

		/// <summary>
		/// Clears the collection
		/// </summary>
		public void Clear()
		{
			m_TLVObjects.Clear();
			// Clearing also ends any active search so stale indexes are not reused.
			Reset();
		}

		/// <summary>
		/// Checks for the presence of an object in the collection
		/// </summary>
		/// <param name="tlvObject">Object to check for</param>
		/// <returns>True if the object is in the collection, false otherwise</returns>
		public bool Contains(TLVDataObject tlvObject)
		{
			if (tlvObject == null)
			{
				throw new System.ArgumentNullException("tlvObject");
			}

			return m_TLVObjects.Contains(tlvObject);
		}

		/// <summary>
		/// Returns the index of a certain object in the collection
		/// </summary>
		/// <param name="tlvObject">Object to find index for</param>
		/// <returns>The index of the object. -1 if object is not in collection</returns>
		public int IndexOf(TLVDataObject tlvObject)
		{
			if (tlvObject == null)
			{
				throw new System.ArgumentNullException("tlvObject");
			}

			return m_TLVObjects.IndexOf(tlvObject);
		}
		
		/// <summary>
		/// Gets the raw coded data for the TLV objects
		/// </summary>
		public byte[] RawData
		{
			get 
			{
				// The first pass sizes the output array exactly, so the second pass never has to
				// grow it; for example, objects of 3 and 5 raw bytes give an 8-byte array.
				int Length = 0;

				// calculate total length of the contained objects
                foreach (TLVDataObject obj in m_TLVObjects)
				{
					Length += obj.RawData.Length;
				}

				byte[] ConcatenatedTLVObjects = new byte[Length];
                int pos = 0;

				// copy the raw data of the children into the new array
                foreach (TLVDataObject obj in m_TLVObjects)
				{
					System.Array.Copy(obj.RawData, 0, ConcatenatedTLVObjects, 
						pos, obj.RawData.Length);
					pos += obj.RawData.Length;
				}
				return ConcatenatedTLVObjects;
			}
		}

		/// <summary>
		/// Find the first object in the collection having the supplied tag
		/// </summary>
		/// <param name="tag">Tag to search for</param>
		/// <returns>The index of the first object in the collection that has supplied tag</returns>
		public int FindFirstTag(uint tag)
		{
			// Any previous search is dropped first; if the tag is absent, the index stays -1 and
			// the remembered tag stays 0.
			Reset();

            for (int i = 0; i < Count; i++)
            {
				if (this[i].Tag == tag)
				{
					// remember what to search for, the search is now started
					m_TagToSearchFor = tag;

					// and store the current position for convenient next search
					m_CurrentSearchIndex = i;
					break;
				}
			}

			// Returns -1 when no object has the tag.
			return m_CurrentSearchIndex;
		}

		/// <summary>
		/// Find the next object in the collection containing the tag 
		/// defined by last execution of FindFirstTag or FindLastTag
		/// </summary>
		/// <returns>The index of the first object in the collection that has supplied tag</returns>
		public int FindNextTag()
		{		
			bool Found = false;

            // When no search is active the index is -1, so the scan starts at 0 and looks for tag
            // 0.
            for (int i = m_CurrentSearchIndex + 1; i < Count; i++)
            {
				if (this[i].Tag == m_TagToSearchFor)
				{
					// Next position which has the tag content we are looking for
					m_CurrentSearchIndex = i;
					Found = true;
					break;
				}
			}

			// On a miss, the current index is left unchanged, so CurrentTLV still points at the
			// last match and FindPreviousTag still works from there.
			if (!Found)
			{
				return -1;
			}

			return m_CurrentSearchIndex;
		}

		/// <summary>
		/// Find the last object in the collection having the supplied tag
		/// </summary>
		/// <param name="tag">Tag to search for</param>
		/// <returns>The index of the last object in the collection that has supplied tag</returns>
		public int FindLastTag(uint tag)
		{
			// This scans from the end; the match becomes the start point for FindPreviousTag.
			Reset();

            for (int i = Count - 1; i >= 0; i--)
            {
				if (this[i].Tag == tag)
				{
					// remember what to search for, the search is now started
					m_TagToSearchFor = tag;

					// and store the current position for convenient next search
					m_CurrentSearchIndex = i;
					break;
				}
			}

			return m_CurrentSearchIndex;
		}

		/// <summary>
		/// Find the previous object in the collection containing the tag 
		/// defined by last execution of FindFirstTag or FindLastTag
		/// </summary>
		/// <returns>The index of the previous object in the collection that has supplied tag</returns>
		public int FindPreviousTag()
		{		
			bool Found = false;

            // With no active search the index is -1, so the loop does not run and the method
            // returns -1.
            for (int i = m_CurrentSearchIndex - 1; i >= 0; i--)
            {
				if (this[i].Tag == m_TagToSearchFor)
				{
					// Previous position which has the tag content we are looking for
					m_CurrentSearchIndex = i;
					Found = true;
					break;
				}
			}

			if (!Found)
			{
				return -1;
			}

			return m_CurrentSearchIndex;
		}

		/// <summary>
		/// Resets the TLVDataCollection so the search can be performed again
		/// </summary>
		private void Reset()
		{
			// start all over again
			m_CurrentSearchIndex = -1;
			m_TagToSearchFor = 0;
		}
	}
}
