namespace VelveNix.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// TLV data object, data will be encoded according to configured TagCoding and LengthCoding
    /// </summary>
    [Serializable]
    public class TLVDataObject
    {
        /// <summary>
        /// The tag coding
        /// </summary>
        private TagCoding tagCoding;

        /// <summary>
        /// The length coding
        /// </summary>
        private LengthCoding lengthCoding;

        /// <summary>
        /// The tag
        /// </summary>
        private uint theTag;

        /// <summary>
        /// The value
        /// </summary>
        private byte[] theValue;
        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object according to the following rules:
        /// 
        /// TagCoding: OneByte
        /// LengthCoding: OneByte
        /// Tag: 0x01
        /// Value: null
        /// </summary>
        public TLVDataObject()
        {
            // The value starts as an empty array rather than null, so Length, Value and RawData
            // can read it directly.
            this.tagCoding = TagCoding.OneByte;
            this.lengthCoding = LengthCoding.OneByte;
            this.theTag = 1;
            this.theValue = new byte[0];
        }

        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object with the specified rawData, based on:
        /// 
        /// TagCoding: OneByte
        /// LengthCoding: OneByte
        /// </summary>
        /// <param name="rawData">A new object consisting of the encoded tag, length and value, based on LengthCodings and TagCoding input</param>
        public TLVDataObject(byte[] rawData)
            : this()
        {
            // this() has already set OneByte for both codings, so the raw data is parsed with
            // them.
            this.Initialize(this.tagCoding, this.lengthCoding, rawData);
        }

        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object according to the following rules:
        /// 
        /// TagCoding: OneByte
        /// LengthCoding: OneByte
        /// Tag: tag parameter
        /// Value: value paramater
        /// </summary>
        /// <example>Example Code:</example>
        /// <code>
        /// byte[] test = new byte[1] { 0x12 };
        /// uint tag=1;
        /// TLVDataObject testdata = new TLVDataObject(tag, test);
        /// </code>
        /// <param name="tag">Tag of the TLV object</param>
        /// <param name="value">Value of the TLV object</param>
        public TLVDataObject(uint tag, byte[] value)
            : this()
        {
            this.Initialize(this.TagCoding, this.LengthCoding, tag, value);
        }

        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object with the specified rawData, based on:
        /// 
        /// TagCoding: <paramref name="tagCoding"/>
        /// LengthCoding: <paramref name="lengthCoding"/>
        ///</summary>
        /// <param name="tagCoding">The tag encoding parameter, one byte or BER TLV.</param>
        /// <param name="lengthCoding">The length encoding parameter, one byte or BER TLV ETSI.</param>
        public TLVDataObject(TagCoding tagCoding, LengthCoding lengthCoding)
            : this()
        {
            this.tagCoding = tagCoding;
            this.lengthCoding = lengthCoding;
        }

        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object with the specified TagCoding, LengthCoding and RawData.
        /// </summary>
        /// <param name="tagCoding">Tag coding indicates the encoding used for the TLV tag field. Either one byte (possible tag values are 0x01 to 0xFE) or BER-TLV.</param>
        /// <param name="lengthCoding">Length coding indicates the encoding used for the TLV length field. Either one byte (possible length values are 0x00 to 0xFF) or BER-TLV based on ETSI TS 102_220.</param>
        /// <param name="rawData">The raw data is used to initialize the TLV data object. LengthCoding and TagCoding will be used to verify the TLV information included in the rawData.</param>
        public TLVDataObject(TagCoding tagCoding, LengthCoding lengthCoding, byte[] rawData)
        {
            // This constructor does not chain to this(), so all fields come from Initialize. A
            // parse failure throws out of the constructor.
            this.Initialize(tagCoding, lengthCoding, rawData);
        }

        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object with the specified TagCoding, LengthCoding, tag and value.
        /// </summary>
        /// <param name="tagCoding">Tag coding indicates the encoding used for the TLV tag field. Either one byte (possible tag values are 0x01 to 0xFE) or BER-TLV.</param>
        /// <param name="lengthCoding">Length coding indicates the encoding used for the TLV length field. Either one byte (possible length values are 0x00 to 0xFF) or BER-TLV based on ETSI TS 102 220.</param>
        /// <param name="tag">The tag value to be used within the TLV data object</param>
        /// <param name="value">The value to be set for the TLV data object</param>
        public TLVDataObject(TagCoding tagCoding, LengthCoding lengthCoding, uint tag, params byte[] value)
        {
            this.Initialize(tagCoding, lengthCoding, tag, value);
        }

        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object with the specified TagCoding, LengthCoding, tag and value(s).
        /// </summary>
        /// <param name="tagCoding">Tag coding indicates the encoding used for the TLV tag field. Either one byte (possible tag values are 0x01 to 0xFE) or BER-TLV.</param>
        /// <param name="lengthCoding">Length coding indicates the encoding used for the TLV length field. Either one byte (possible length values are 0x00 to 0xFF) or BER-TLV based on ETSI TS 102 220.</param>
        /// <param name="tag">The tag value to be used within the TLV data object</param>
        /// <param name="value">The value(s) to be set for the TLV data object</param>
        public TLVDataObject(TagCoding tagCoding, LengthCoding lengthCoding, uint tag, params byte[][] value)
        {
            Initialize(tagCoding, lengthCoding, tag, Arrays.Concat(value));
        }

        /// <summary>
        /// Initializes a new instance of the TLVDataObject class.
        /// Creates a new object with the specified TagCoding, LengthCoding, tag and value(s).
        /// </summary>
        /// <param name="tagCoding">Tag coding indicates the encoding used for the TLV tag field. Either one byte (possible tag values are 0x01 to 0xFE) or BER-TLV.</param>
        /// <param name="lengthCoding">Length coding indicates the encoding used for the TLV length field. Either one byte (possible length values are 0x00 to 0xFF) or BER-TLV based on ETSI TS 102 220.</param>
        /// <param name="tag">The tag value to be used within the TLV data object</param>
        public TLVDataObject(TagCoding tagCoding, LengthCoding lengthCoding, uint tag)
        {
            // A null value passes CheckValueValid and is stored as an empty array, so Length is 0.
            Initialize(tagCoding, lengthCoding, tag, null);
        }

        /// <summary>
        /// Check for equality
        /// </summary>
        /// <param name="operand1">Left hand operand</param>
        /// <param name="operand2">Right hand operand</param>
        /// <returns>True if equal, false if not equal</returns>
        public static bool operator ==(TLVDataObject operand1, TLVDataObject operand2)
        {
            return TLVDataObject.Equals(operand1, operand2);
        }

        /// <summary>
        /// Determine if not equal
        /// </summary>
        /// <param name="operand1">Left hand operand</param>
        /// <param name="operand2">Right hand operand</param>
        /// <returns>True if not equal, false if equal</returns>
        public static bool operator !=(TLVDataObject operand1, TLVDataObject operand2)
        {
            // This is built on ==, so null operands are handled by the static Equals.
            return !(operand1 == operand2);
        }

        /// <summary>
        /// Gets the TagCoding used.
        /// </summary>
        /// <returns>The tag coding of the data object.</returns>
        public TagCoding TagCoding
        {
            get
            {
                return tagCoding;
            }
        }

        /// <summary>
        /// Gets the LengthCoding used.
        /// </summary>
        /// <returns>The length coding of the data object.</returns>
        public LengthCoding LengthCoding
        {
            get
            {
                return lengthCoding;
            }
        }

        /// <summary>
        /// Gets or sets the value of tag within the data object
        /// </summary>
        public uint Tag
        {
            get
            {
                return this.theTag;
            }

            set
            {
                // The tag is validated against the current TagCoding and stays unchanged when the
                // check throws.
                this.CheckTagValid(this.TagCoding, value);
                this.theTag = value;
            }
        }

        /// <summary>
        /// Gets the length of the value for the data object
        /// </summary>
        public uint Length
        {
            get
            {
                return (uint)theValue.Length;
            }
        }

        /// <summary>
        /// Gets the value the the data object
        /// </summary>
        public byte[] Value
        {
            get
            {
                // Returns a copy, so changes to the returned array do not alter the object.
                byte[] returnValue = new byte[Length];
                theValue.CopyTo(returnValue, 0);
                return returnValue;
            }

            set
            {
                // Validated before anything is replaced. Null is accepted and stored as an empty
                // array.
                this.CheckValueValid(this.LengthCoding, value);
                if (value == null)
                {
                    theValue = new byte[0];
                    return;
                }

                // The value is copied, so later changes to the caller's array do not reach this
                // object.
                theValue = new byte[value.Length];
                value.CopyTo(theValue, 0);
            }
        }
        /// <summary>
        /// Gets or sets the raw property of a tlv object 
        /// The setter of this property is internaly used / mostly during initialization
        /// </summary>
        public byte[] RawData
        {
            get
            {
                // The tag field is the tag's big-endian bytes with no leading zeros. For example,
                // 0x9F70 gives 9F 70, which GetEncodedTag reads back to the same number.
                byte[] tagField = UIntToByteArray(theTag);
                byte[] lengthField = null;
                switch (this.LengthCoding)
                {
                    case LengthCoding.OneByte:
                        lengthField = new byte[1];
                        // CheckValueValid caps OneByte values at 0xFF bytes, so this cast keeps
                        // the whole length.
                        lengthField[0] = (byte)(this.Length);
                        break;
                    case LengthCoding.BerTlvETSI:
                        // CheckValueValid caps BerTlvETSI values at 0xFFFFFF bytes, so
                        // GetBERTLVLength always returns an array here. For example, a length of
                        // 300 gives 82 01 2C.
                        lengthField = GetBERTLVLength(this.Length);
                        break;
                }

                // The result is tag, then length, then value. For example, tag 0x01 with value AA
                // BB under OneByte coding gives 01 02 AA BB.
                byte[] returnValue = new byte[theValue.Length + tagField.Length + lengthField.Length];
                tagField.CopyTo(returnValue, 0);
                lengthField.CopyTo(returnValue, tagField.Length);
                theValue.CopyTo(returnValue, tagField.Length + lengthField.Length);
                return returnValue;
            }

            set
            {
                // Reparses with the current codings, and the tag and value are replaced only after
                // parsing succeeds.
                Initialize(this.TagCoding, this.LengthCoding, value);
            }
        }

        /// <summary>
        /// Convert length into the coded BER TLV format
        /// </summary>
        /// <param name="length">Length of the data object</param>
        /// <returns>Raw array representation of encoded length value</returns>
        internal static byte[] GetBERTLVLength(uint length)
        {
            byte[] returnValue = null;
            // Lengths above 0xFFFFFF match no branch, and null is returned for them.
            if (length <= 0x7F)
            {
                // Everything <= 0x7F is encoded as, e.g. 0x7F, 0x01
                returnValue = new byte[1];
                returnValue[0] = (byte)length;
            }
            else if (length <= 0xFF)
            {
                // Everything >0x7F and <= 0xFF and encoded as 0x81 0xFF
                returnValue = new byte[2];
                returnValue[0] = 0x81;
                returnValue[1] = (byte)length;
            }
            else if (length <= 0xFFFF)
            {
                // Everything >0xFF and <= 0xFFFF is encoded as 0x82 FF FF
                returnValue = new byte[3];
                returnValue[0] = 0x82;
                // For example, 0x1234 gives 82 12 34.
                returnValue[1] = (byte)((length >> 8) & 0xFF);
                returnValue[2] = (byte)(length & 0xFF);
            }
            else if (length <= 0xFFFFFF)
            {
                // Everything >0xFFFF and <= 0xFFFFFF is encoded as 0x83 FF FF FF
                returnValue = new byte[4];
                returnValue[0] = 0x83;
                returnValue[1] = (byte)((length >> 16) & 0xFF);
                returnValue[2] = (byte)((length >> 8) & 0xFF);
                returnValue[3] = (byte)(length & 0xFF);
            }

            return returnValue;
        }

        /// <summary>
        /// Get hash code
        /// </summary>
        /// <returns>Hash code of object</returns>
        public override int GetHashCode()
        {
            int sum = 0;
            byte[] vBytes = this.Value;  // Just get once to avoid duplicate array copying
            for (int i = 0; i < vBytes.GetLength(0); i++)
            {
                sum = sum + vBytes[i];
            }

            // Byte sum OR tag shifted by 24 OR length shifted by 16. For example, tag 0x01 with
            // value AA BB gives 0x165 | 0x01000000 | 0x00020000 = 0x01020165. Equal objects share
            // tag, length and bytes, so their hashes match.
            sum = sum | (int)this.Tag << 24 | (int)this.Length << 16;
            return sum;
        }

        /// <summary>
        /// Determine if objects are equal
        /// </summary>
        /// <param name="obj">The other input object</param>
        /// <returns>True if objects are equal, false if objects are not equal</returns>
        public override bool Equals(Object obj)
        {
            // This resolves to the static two-argument Equals of this class.
            return Equals(this, obj);
        }

        /// <summary>
        /// Determine if objects are equal
        /// </summary>
        /// <param name="obj1">First input object</param>
        /// <param name="obj2">Second input object</param>
        /// <returns>True if objects are equal, false if objects are not equal</returns>
        public static bool Equals(Object obj1, Object obj2)
        {
            // Both parameters are typed Object, so these are reference comparisons and do not call
            // operator ==.
            if (obj1 == null && obj2 == null)
                return true;
            else if (obj1 == null || obj2 == null)
                return false;

            // The result of the as cast is typed TLVDataObject, so this comparison goes through
            // operator == and back into this method with one null argument. The null checks above
            // settle that call, so it does not recurse further.
            if (obj1 as TLVDataObject == null || obj2 as TLVDataObject == null) 
                return false;

            // Codings are compared because the same tag and value serialise to different bytes
            // under different codings.
            if (((TLVDataObject)obj1).TagCoding != ((TLVDataObject)obj2).TagCoding)
                return false;

            if (((TLVDataObject)obj1).LengthCoding != ((TLVDataObject)obj2).LengthCoding)
                return false;

            // Cast once to avoid repeated casting
            TLVDataObject data1 = (TLVDataObject)obj1;
            TLVDataObject data2 = (TLVDataObject)obj2;

            // Equal Tag and Length mean both RawData arrays have the same size, so indexing
            // data2.RawData in the loop below stays in range.
            if (data1.Tag != data2.Tag || data1.Length != data2.Length)
                return false;

            for (int i = 0; i < data1.RawData.Length; i++)
            {
                if (data1.RawData[i] != data2.RawData[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the current object into a new TLV object collection
        /// </summary>
        /// <returns>TLV collection data object</returns>
        public TLVDataCollection GetCollectionFromValue()
        {
            return new TLVDataCollection(this.tagCoding, this.lengthCoding, this.Value);
        }

        /// <summary>
        /// Type conversion from byte[] to it's value.
        /// </summary>
        /// <example>This sample shows how to assign a byte array representing the raw value to a TLVDataObject instance.
        ///          The instance now represents whatever data is presented in the byte array.</example>
        /// <code>          
        /// byte[] test = new byte[1] { 0x12 };
        /// TLVDataObject testdata = new TLVDataObject(tag, test);
        /// byte[] raw = (byte[]) testdata;
        /// Assert.IsTrue(testdata.RawData.Equals(raw));
        /// </code>
        /// <param name="value>">The instance of a TLVDataObject class to be converted.</param>
        public static implicit operator byte[](TLVDataObject value)
        {
            // value must not be null; value.RawData on a null reference throws
            // NullReferenceException.
            return value.RawData;
        }

        protected void Initialize(TagCoding tagCoding, LengthCoding lengthCoding, uint tag, byte[] value)
        {
            this.CheckTagValid(tagCoding, tag);
            // Both checks run before any field is assigned, so a failing call leaves the object as
            // it was.
            this.CheckValueValid(lengthCoding, value);

            this.tagCoding = tagCoding;
            this.lengthCoding = lengthCoding;
            // The setters validate again against the codings just assigned above.
            this.Tag = tag;
            this.Value = value;
        }

        protected void Initialize(TagCoding tagCoding, LengthCoding lengthCoding, byte[] rawData)
        {
            // Leading and trailing 0x00 and 0xFF bytes are removed first. Null input, or input
            // made only of padding, comes back as null, and GetTagLength then throws
            // ArgumentOutOfRangeException.
            rawData = FilterPadding(tagCoding, lengthCoding, rawData);

            uint tagLength = TLVDataObject.GetTagLength(tagCoding, rawData, 0);
            // The value field must fill the stripped data exactly. For example, 01 02 AA BB has
            // tag length 1, length-field length 1 and encoded length 2, and 4 - 1 - 1 = 2 matches.
            // Any non-padding bytes after the announced value cause a mismatch and the exception
            // below.
            uint lengthLength = TLVDataObject.GetLengthLength(lengthCoding, rawData, tagLength);

            // Some sanity checks   
            if (rawData.Length - tagLength - lengthLength != TLVDataObject.GetEncodedLength(lengthCoding, rawData, tagLength))
            {
                Trace.WriteLine("Encoded length information does not match given data length!");
                throw new ArgumentOutOfRangeException("Encoded length information does not match given data length!");
            }

            byte[] valueField = new byte[rawData.Length - tagLength - lengthLength];
            Array.Copy(rawData, tagLength + lengthLength, valueField, 0, valueField.Length);

            uint encodedTag = TLVDataObject.GetEncodedTag(tagCoding, rawData, 0);

            // The codings are assigned before Tag and Value because those setters validate against
            // this.TagCoding and this.LengthCoding. If the order were swapped, a parsed tag or
            // value would be checked against the previous codings.
            this.tagCoding = tagCoding;
            this.lengthCoding = lengthCoding;
            this.Tag = encodedTag;
            this.Value = valueField;
        }

        protected void CheckTagValid(TagCoding tagCoding, uint value)
        {
            byte[] tag = UIntToByteArray(value);

            if (tag.Length == 0)
            {
                Trace.WriteLine("Valid values for Tag!");
                throw new ArgumentOutOfRangeException("Valid values for Tag!");
            }

            if (tagCoding == TagCoding.OneByte)
            {
                // Tags 0x00 and 0xFF are rejected; these are also the bytes FilterPadding strips
                // as padding.
                if (tag.Length != 1 || value < 0x01 || value > 0xFE)
                {
                    Trace.WriteLine("Valid values for Tag are 0x01 to 0xFE");
                    throw new ArgumentOutOfRangeException("Valid values for Tag are 0x01 to 0xFE");
                }
            }
            else if (tagCoding == TagCoding.BerTlv)
            {
                // Sanity checks on tag using BER TLV coding
                // Check if only one tag byte is used but tag announces additional tag bytes which are not there
                if (tag.Length == 1 && (tag[0] & 0x1F) == 0x1F)
                {
                    Trace.WriteLine("The given tag indicates the existance of 1 or 2 additional tag bytes which are missing!");
                    throw new ArgumentOutOfRangeException("The given tag indicates the existance of 1 or 2 additional tag bytes which are missing!");
                }

                if (tag.Length > 1)
                {
                    if ((tag[1] >= 0x00 && tag[1] <= 0x1E) || tag[1] == 0x80)
                    {
                        Trace.WriteLine("The second tag byte must not be in range 0x00 to 0x1F or 0x80!");
                        throw new ArgumentOutOfRangeException("The second tag byte must not be in range 0x00 to 0x1F or 0x80!");
                    }
                }

                // The second byte of a 2 byte tag must not be above 0x80 (others are for multi tag bytes)
                if (tag.Length == 2 && tag[1] > 0x80)
                {
                    Trace.WriteLine("For 2 byte tags the second tag byte must be in range 0x1F to 0x7F!");
                    throw new ArgumentOutOfRangeException("For 2 byte tags the second tag byte must be in range 0x1F to 0x7F!");
                }

                // Third tag must be in range <= 0x7f only -> otherwise we have a >2 byte tag
                if (tag.Length == 3 && (tag[1] <= 0x80 || tag[2] >= 0x80))
                {
                    Trace.WriteLine("For 3 byte tags the third tag byte must be in range 0x00 to 0x7F!");
                    throw new ArgumentOutOfRangeException("For 3 byte tags the third tag byte must be in range 0x00 to 0x7F!");
                }
            }
            else
            {
                Trace.WriteLine("Specified TagCoding not supported!");
                throw new ArgumentException("Specified TagCoding not supported!");
            }
        }

        protected void CheckValueValid(LengthCoding lengthCoding, byte[] value)
        {
            // These sanity checks shall prevent that the user
            // does not try to set a very large data object's value
            // because of a wrong unit ( e.g kB/MB instead of bytes ).
            // Remark: If we have encoded these correctly we will never
            // get into that, hence these 'are only ment for the API user'
            // So don't remove 'em!
            if (value == null)
                return;

            if (lengthCoding == LengthCoding.OneByte)
            {
                // The OneByte length field holds at most 0xFF.
                if (value.Length > 0xFF)
                {
                    Trace.WriteLine("Value is too long and cannot be set");
                    throw new ArgumentException("Value is too long and cannot be set");
                }
            }
            else if (lengthCoding == LengthCoding.BerTlvETSI)
            {
                // 0xFFFFFF is the largest length GetBERTLVLength can encode, using the 0x83 form.
                if (value.Length > 0xFFFFFF)
                {
                    Trace.WriteLine("Value is too long and cannot be set");
                    throw new ArgumentException("Value is too long and cannot be set");
                }
            }
            else
            {
                Trace.WriteLine("Specified LengthCoding not supported!");
                throw new ArgumentException("Specified LengthCoding not supported!");
            }
        }

        /// <summary>
        /// Gets the length of the tag in bytes for the specified TagCoding and TLV coded data.
        /// </summary>
        /// <param name="tagCoding">The TagCoding</param>
        /// <param name="rawData">The raw data</param>
        /// <param name="tagOffset">The tag's offset within the raw data from where to start</param>
        /// <returns>Length of tag in bytes</returns>
        public static uint GetTagLength(TagCoding tagCoding, byte[] rawData, uint tagOffset)
        {
            // A null array, or an offset at or past the end, throws before any byte is read.
            if (rawData == null || rawData.Length <= tagOffset)
            {
                string nolengthinfo = "Value does not contain length information!";
                Trace.WriteLine(nolengthinfo);
                throw new ArgumentOutOfRangeException(nolengthinfo);
            }

            // encoding as single byte coding
            if (tagCoding == TagCoding.OneByte)
            {
                if (rawData[tagOffset] >= 0x01 && rawData[tagOffset] <= 0xFE)
                {
                    return 1;
                }
            }
            // encoding as BER-TLV
            else if (tagCoding == TagCoding.BerTlv)
            {
                // Low five bits below 0x1F mean the tag is this single byte.
                if ((rawData[tagOffset] & 0x1F) < 0x1F)
                {
                    return 1;
                }
                else if (rawData.Length >= tagOffset + 2 && rawData[tagOffset + 1] >= 0x1F && rawData[tagOffset + 1] <= 0x7F)
                {
                    return 2;
                }
                else if (rawData.Length >= tagOffset + 3 && rawData[tagOffset + 1] >= 0x81 && rawData[tagOffset + 1] <= 0xFF && rawData[tagOffset + 2] >= 0x00 && rawData[tagOffset + 2] <= 0x7F)
                {
                    return 3;
                }
            }
            else
            {
                string nosupport = "Specified TagCoding not supported!";
                Trace.WriteLine(nosupport);
                throw new ArgumentException(nosupport);
            }

            // Reached for OneByte tags 0x00 and 0xFF, and for BER tags matching none of the one-,
            // two- or three-byte forms.
            string nocompatible = "Value does not contain tag information that is compatible to the specified TagCoding!";
            Trace.WriteLine(nocompatible);
            throw new ArgumentOutOfRangeException(nocompatible);
        }

        /// <summary>
        /// Gets the length of the length field in bytes for the specified LengthCoding and TLV coded data
        /// </summary>
        /// <param name="lengthCoding">The LengthCoding</param>
        /// <param name="rawData">The raw data</param>
        /// <param name="lengthOffset">The length's offset within the raw data from where to start</param>
        /// <returns>Length of length field in bytes</returns>
        public static uint GetLengthLength(LengthCoding lengthCoding, byte[] rawData, uint lengthOffset)
        {
            int lengthLength = -1;

            if (rawData == null || rawData.Length <= lengthOffset)
            {
                string nolengthinfo = "Value does not contain length information!";
                Trace.WriteLine(nolengthinfo);
                throw new ArgumentOutOfRangeException(nolengthinfo);
            }

            // encoding as single byte coding
            if (lengthCoding == LengthCoding.OneByte)
            {
                // Length calculation is always possible if OneByte length coding 
                // is selected because regardless of the actual content this is
                // always a 8 bit field.
                // There is no indication possibility for more bytes, in other words
                // there will never be more than 8 bits available.
                lengthLength = 1;
            }
            // encoding as BER TLV
            else if (lengthCoding == LengthCoding.BerTlvETSI)
            {
                // 0x00 to 0x7F is the short form: the byte itself is the length, and the field is
                // one byte.
                if (rawData[lengthOffset] >= 0 && rawData[lengthOffset] <= 127)
                {
                    lengthLength = 1;
                }
                else if (rawData[lengthOffset] == 0x81 || rawData[lengthOffset] == 0x82 || rawData[lengthOffset] == 0x83)
                {
                    // The low nibble of 0x81, 0x82 or 0x83 is the number of length bytes that
                    // follow, which is 1, 2 or 3. The first bytes 0x80 and 0x84 and above match no
                    // branch and end in the exception below.
                    int additionalLengthBytes = rawData[lengthOffset] & 0x0F;

                    // Check if there are enough additional bytes
                    if (rawData.Length > lengthOffset + additionalLengthBytes)
                    {
                        // use >=0x80 for et compliance, ETSI TS 101_220 V7.2.0 Section 6.1.1.2.2
                        if (rawData[lengthOffset] == 0x81 && rawData[lengthOffset + 1] >= 0x80)
                        {
                            lengthLength = 2;
                        }
                        else if (rawData[lengthOffset + 1] >= 0x01)
                        {
                            // For example, 0x82 gives 2 + 1 = 3 bytes for the whole length field.
                            lengthLength = (rawData[lengthOffset] & 0x0F) + 1;
                        }
                    }
                }
            }
            else
            {
                string nosupport = "Specified LengthCoding not supported!";
                Trace.WriteLine(nosupport);
                throw new ArgumentException(nosupport);
            }

            // Check if we were able to calculate a length
            // This can only go down two ways, length has not been calculated
            // because it is not in a valid/compatible format, or some other weird
            // things have happend.
            if (lengthLength == -1)
            {
                string notcompatible = "Value does not contain length information that is compatible to the specified LengthCoding!";
                Trace.WriteLine(notcompatible);
                throw new ArgumentOutOfRangeException(notcompatible);
            }

            return (uint)lengthLength;
        }
        /// <summary>
        /// Gets the encoded tag of the specified TagCoding and TLV coded data
        /// </summary>
        /// <param name="tagCoding">The TagCoding</param>
        /// <param name="rawData">The raw data</param>
        /// <param name="tagOffset">The tag's offset within the raw data from where to start</param>
        /// <returns>encoded tag of tagCoding</returns>
        public static uint GetEncodedTag(TagCoding tagCoding, byte[] rawData, uint tagOffset)
        {
            uint tagLength = GetTagLength(tagCoding, rawData, tagOffset);
            uint encodedTag = 0;
            for (uint i = tagOffset; i < tagOffset + tagLength; i++)
            {
                // Tag bytes are assembled big-endian. For example, 9F 70 gives 0x9F70.
                encodedTag = (uint)((encodedTag << 8) + (uint)(rawData[i]));
            }

            return encodedTag;
        }

        /// <summary>
        /// Gets the encoded length of the specified LengthCoding and TLV coded data
        /// </summary>
        /// <param name="lengthCoding">The LengthCoding</param>
        /// <param name="rawData">The raw data</param>
        /// <param name="lengthOffset">The length's offset within the raw data from where to start</param>
        /// <returns>encoded length of lengthCoding</returns>
        public static uint GetEncodedLength(LengthCoding lengthCoding, byte[] rawData, uint lengthOffset)
        {
            // Encoded length
            int encodedLength = -1;

            // Some sanity checks
            if (rawData == null || rawData.Length <= lengthOffset)
            {
                string nolengthinfo = "Value does not contain length information!";
                Trace.WriteLine(nolengthinfo);
                throw new ArgumentOutOfRangeException(nolengthinfo);
            }

            // encoding as single byte coding
            if (lengthCoding == LengthCoding.OneByte)
            {
                // In OneByte coding the whole byte is the length, from 0 to 255.
                encodedLength = rawData[lengthOffset];
            }
            // encoding as BER TLV
            else if (lengthCoding == LengthCoding.BerTlvETSI)
            {
                if (rawData[lengthOffset] >= 0 && rawData[lengthOffset] <= 127)
                {
                    encodedLength = rawData[lengthOffset];
                }
                else if (rawData[lengthOffset] == 0x81 || rawData[lengthOffset] == 0x82 || rawData[lengthOffset] == 0x83)
                {
                    int additionalLengthBytes = rawData[lengthOffset] & 0x0F;

                    // Check if there are enough additional bytes
                    if (rawData.Length > lengthOffset + additionalLengthBytes)
                    {
                        // use >=0x80 for et compliance, ETSI TS 101_220 V7.2.0 Section 6.1.1.2.2
                        if (rawData[lengthOffset] == 0x81 && rawData[lengthOffset + 1] >= 0x80)
                        {
                            // In the 0x81 form the length is the single byte that follows.
                            encodedLength = rawData[lengthOffset + 1];
                        }
                        else if (rawData[lengthOffset + 1] >= 0x01)
                        {
                            encodedLength = 0;

                            for (int i = 0; i < additionalLengthBytes; i++)
                            {
                                // The following bytes are read big-endian. For example, 82 01 2C
                                // gives 0x012C = 300. At most three bytes are read, so the result
                                // fits in an int.
                                encodedLength = (int)((encodedLength << 8) + (int)(rawData[lengthOffset + 1 + i]));
                            }
                        }
                    }
                }
            }
            else
            {
                string nosupport = "Specified LengthCoding not supported!";
                Trace.WriteLine(nosupport);
                throw new ArgumentException(nosupport);
            }

            // Check if we were able to decode a length
            // This can only go down two ways, length has not been decoded
            // because it is not in a valid/compatible format, or some other weird
            // things have happend -> This is considered as the first case...
            if (encodedLength == -1)
            {
                string notcompatible = "Unable to decode length information with regards to the specified LengthEncoding!";
                Trace.WriteLine(notcompatible);
                throw new ArgumentOutOfRangeException(notcompatible);
            }

            return (uint)encodedLength;
        }

        /// <summary>
        /// Strips off all padding bytes from a byte arry. Padding bytes are all defined during the ETSI standardisation of the SIMToolkit.
        /// If the value would become null, i.e. only the padding bytes would be there, null is returned.
        /// </summary>
        /// <param name="tagCoding">Tagcoding parameter for matching ( determine padding start )</param>
        /// <param name="lengthCoding">Length parameter for matching ( determine padding start )</param>
        /// <param name="rawData">Raw data incluing padded bytes, which will be stripped off</param>
        /// <returns>Raw data with no padded bytes</returns>
        protected static byte[] FilterPadding(TagCoding tagCoding, LengthCoding lengthCoding, byte[] rawData)
        {
            if (rawData == null)
                return null;

            uint encodedTagStart = 0;
            while (encodedTagStart < rawData.Length)
            {
                // Leading 0x00 and 0xFF bytes are skipped as padding.
                if (rawData[encodedTagStart] != 0x00 && rawData[encodedTagStart] != 0xFF)
                    break;

                ++encodedTagStart;
            }

            // Check if we just have padding bytes, i.e. no tag ...
            if (rawData.Length == encodedTagStart)
                return null;

            // Get tag length and length length
            uint tagLength = GetTagLength(tagCoding, rawData, encodedTagStart);
            uint lengthLength = GetLengthLength(lengthCoding, rawData, encodedTagStart + tagLength);
            uint encodedLength = GetEncodedLength(lengthCoding, rawData, encodedTagStart + tagLength);

            // Now get back from the end until data is found again, i.e.
            // no padding bytes are there...
            uint valueEnd = (uint)(rawData.Length - 1);
            // Scanning back stops at the end of the value announced by the length field, so 0x00
            // or 0xFF bytes inside the value are kept. For example, 00 01 02 AA 00 FF FF starts
            // the tag at index 1, and the value ends before index 5. Only the two FF bytes are
            // stripped, leaving 01 02 AA 00.
            while (valueEnd >= encodedTagStart + tagLength + lengthLength + encodedLength)
            {
                if (rawData[valueEnd] != 0x00 && rawData[valueEnd] != 0xFF)
                    break;

                --valueEnd;
            }

            // valueEnd pointed at the last kept byte; after this it is the exclusive end for the
            // copy.
            ++valueEnd; // Last byte is not considered as padding

            // New copy without padding bytes
            byte[] returnValue = new byte[valueEnd - encodedTagStart];
            Array.Copy(rawData, encodedTagStart, returnValue, 0, valueEnd - encodedTagStart);

            return returnValue;
        }
        /// <summary>
        /// Gets the (smallest) byte array representation of a ulong. This will not add leading zeros.
        /// </summary>
        /// <param name="value">The ulong to be represented as byte array</param>
        /// <returns> The smallest byte array necessary to represent ulong</returns>
        protected static byte[] UIntToByteArray(ulong value)
        {
            // Get length, no leading zeros
            int length = 0;
            ulong i;

            i = value;
            // Counts the bytes needed. A value of 0 gives length 0 and an empty array, which
            // CheckTagValid rejects for tags.
            while (i > 0)
            {
                ++length;
                i >>= 8;
            }

            // Return value
            byte[] returnValue = new byte[length];
            while (value > 0)
            {
                // Fills from the last index backwards, so the result is big-endian.
                returnValue[length - 1] = (byte)(value & 0xFF);
                value >>= 8;
                --length;
            }

            return returnValue;
        }
    } // End of TLVDataObject class
}
