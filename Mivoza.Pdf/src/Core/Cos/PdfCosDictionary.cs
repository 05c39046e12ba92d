using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a PdfCosDictionary Object.
	/// </summary>
	public class PdfCosDictionary : PdfCosObject
	{
         /// <summary>
         /// Same repeat guard as in PdfCosArray, keyed by the activity id.
         /// </summary>
         private int lastActivityId = 0;

		private bool isModified = false;

		/// <summary>
		/// Keys are PdfCosName objects, so lookups depend on PdfCosName's equality; the string
		/// indexer relies on PdfNames.GetMatchingName giving a matching name.
		/// </summary>
		protected Dictionary<PdfCosName, PdfCosObject> items;

		#region Constructors
		/// <summary>
		/// Creates a new Cos Dictionary.
		/// </summary>
		public PdfCosDictionary()
		{
			items = new Dictionary<PdfCosName, PdfCosObject>();

            // A new empty dictionary counts as modified, whereas one wrapped around given entries
            // does not.
            isModified = true;
            currentManager = PdfCosObjectType.Dictionary;
		}

        internal PdfCosDictionary(params PdfCosObject[] keysAndValues)
            : this()
        {
            // Reads pairs of key and value; an odd trailing item is ignored, and a later duplicate
            // key overwrites the earlier one.
            for (int z = 0; z < keysAndValues.Length / 2; z++)
                items[keysAndValues[2 * z] as PdfCosName] = keysAndValues[2 * z + 1];
        }

        internal PdfCosDictionary(Dictionary<PdfCosName, PdfCosObject> entries)
        {
            // Takes the given dictionary without copying, so both owners see later changes; null
            // gives an empty one.
            this.items = entries == null ? new Dictionary<PdfCosName, PdfCosObject>() : entries;
            isModified = false;

            currentManager = PdfCosObjectType.Dictionary;
        }
		#endregion

		#region Properties
        /// <summary>
        /// Same rule as PdfCosArray: true if this dictionary or any nested dictionary or array is
        /// modified.
        /// </summary>
        internal bool IsModified
        {
            get
            {
                if (isModified == true)
                    return isModified;

                foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in items)
                {
                    PdfCosDictionary curDictionary = pair.Value as PdfCosDictionary;
                    if (curDictionary != null && curDictionary.Type == PdfCosObjectType.Dictionary)
                    {
                        if (curDictionary.IsModified == true)
                            return curDictionary.IsModified;
                    }
                    else
                    {
                        PdfCosArray curArray = pair.Value as PdfCosArray;
                        if (curArray != null)
                        {
                            if (curArray.IsModified == true)
                                return curArray.IsModified;
                        }
                    }
                }

                return false;

            }
            set { isModified = value; }
        }

        /// <summary>
        /// Exposes the live storage, so changes made through it skip the modified flag.
        /// </summary>
        internal Dictionary<PdfCosName, PdfCosObject> Items
        {
            get { return items; }
        }

		/// <summary>
		/// Gets the number of Cos Objects in the Pdf Cos Dictionary.
		/// </summary>
		public int Count
		{
			get{ return items.Count; }
		}
		/// <summary>
		/// Gets the keys stored in the Pdf Cos Dictionary.
		/// </summary>
		public string[] Keys
		{
			get
			{
                string[] retVal = new string[Count];
				
				// Get all the keys into the array.
				int i = 0;
				foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in items)
				{
					retVal[i] = pair.Key.Value;
					i++;
				}

				return retVal;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Gets or sets a Cos Object in the Cos Dicionary.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public PdfCosObject this[PdfCosName key]
		{
			get
			{
				// A missing key gives null instead of throwing.
				if (!items.ContainsKey(key))
                    return null;

				return items[key];
			}
			set
			{
                // Setting null removes the key; a missing key is left alone and the flag stays as
                // it was.
                if (value != null)
                {
                    items[key] = value;
                    isModified = true;
                }
                else
                {
                    // Remove object, because value is set to null.
                    if (items.ContainsKey(key))
                    {
                        bool removed = items.Remove(key);
                        isModified = true;
                    }
                }
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<<\n");
			// Keys come out in the order Dictionary enumerates them, which is not guaranteed to be
			// insertion order.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in items)
			{
                PdfCosDictionaryContainer dic = pair.Value as PdfCosDictionaryContainer;
                if (dic != null)
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} 0 R\n", pair.Key, dic.ObjectNumber == 0 ? dic.StubNumber : dic.ObjectNumber);
                else
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}\n", pair.Key, pair.Value.ToString());
			}
			sb.Append(">>");

			return sb.ToString();
		}

        internal void SetModified(bool modified, int activityId)
        {
            if (lastActivityId == activityId)
                return;

            isModified = modified;

            lastActivityId = activityId;

            foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in items)
            {
                PdfCosDictionary curDictionary = pair.Value as PdfCosDictionary;
                if (curDictionary != null)
                    curDictionary.SetModified(modified, activityId);
                else
                {
                    PdfCosArray curArray = pair.Value as PdfCosArray;
                    if (curArray != null)
                    { 
                        curArray.SetModified(modified, activityId);
                    }
                }
            }
        }
         #endregion

		#region Internal code

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			WriteDictionary(saveContext, objectNumber);
		}

        internal void WriteDictionary(PdfSaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.Write(saveContext.Output, "<<");

            WriteEntries(saveContext, objectNumber);
            
            PdfTokenWriter.Write(saveContext.Output, ">>");
        }

        /// <summary>
        /// Writes only the entries without the brackets, so subclasses can wrap them in their own
        /// output.
        /// </summary>
        internal void WriteEntries(PdfSaveContext saveContext, long objectNumber)
        {
            foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in items)
            {
                // Writes the key in PDF name syntax followed by one space before its value.
                PdfTokenWriter.Write(saveContext.Output, PdfSyntaxHelper.EscapeName(pair.Key.Value, true));
                saveContext.Output.WriteByte((byte)' ');

                // Objects that can be referenced indirectly are written as "n 0 R" rather than
                // inline.
                AddinEditor obj = pair.Value as AddinEditor;
                if (obj != null)
                { 
                    PdfTokenWriter.WriteIntegers(saveContext.Output, new long[] { obj.Number });
                    PdfTokenWriter.Write(saveContext.Output, "0 R");
                }
                else
                    pair.Value.Save(saveContext, objectNumber);
            }
        }

        #endregion

		/// <summary>
		/// Simple indexer to return or set a value by its string key.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		/// <returns>The value at the key or null.</returns>
		public PdfCosObject this[string key]
		{
			get
			{
                PdfCosName theKey = PdfNames.GetMatchingName(key);

                return this[theKey];
			}
			set
			{
                // Validates the key only when it is not already present, so an existing key is
                // never rejected here.
                if (this[key] == null)
				    CheckKey(key);

                PdfCosName theKey = PdfNames.GetMatchingName(key);

                this[theKey] = value;
			}
		}

		/// <summary>
		/// Keys must be non-empty and start with "/", for example "/Type".
		/// </summary>
		private void CheckKey(string key)
		{
			if(key == null || key.Length == 0)
				throw new ArgumentNullException("Dictionary key cannot be null or empty.");

			if(!key.StartsWith("/"))
				throw new ArgumentException("Dictionary key must start with /.");
		}

		/// <summary>
		/// Tries to get string value from dictionary specofied by key. Returns default value if dictionary at key does not 
		/// have string value or such value does not exist.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		/// <param name="defaultValue">Value returned if string cannot be returned from dictionary.</param>
		/// <returns>String value or provided default value.</returns>
		internal byte[] GetKeyValueAsBytes(string key, byte[] defaultValue)
		{
			// Only PdfCosString values count; other types give the default.
			PdfCosString value = this[key] as PdfCosString;

			return value == null ? defaultValue : value.BinaryValue;
		}

        /// <summary>
		/// Tries to get array value from dictionary specofied by key. Returns default value if dictionary at key does not 
		/// have array value or such value does not exist.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		/// <param name="defaultValue">Value returned if array cannot be returned from dictionary.</param>
		/// <returns>PdfCosArray value or provided default value.</returns>
		internal PdfCosArray GetKeyValueAsArray(string key, PdfCosArray defaultValue)
		{
			PdfCosArray value = this[key] as PdfCosArray;

			return value != null ? value : defaultValue;
		}

        /// <summary>
        /// Tries to get PdfCosDictionaryContainer value from dictionary specofied by key. Returns default value if dictionary at key does not 
        /// have dictionary value or such value does not exist.
        /// </summary>
        /// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
        /// <param name="defaultValue">Value returned if dictionary cannot be returned from dictionary.</param>
        /// <returns>PdfCosDictionaryContainer value or provided default value.</returns>
        internal PdfCosDictionaryContainer GetKeyValueAsDictionary(string key, PdfCosDictionaryContainer defaultValue)
        {
            PdfCosDictionaryContainer value = this[key] as PdfCosDictionaryContainer;

            return value != null ? value : defaultValue;
        }

        /// <summary>
		/// Tries to get number value from dictionary specofied by key. Returns default value if dictionary at key does not 
		/// have number value or such value does not exist.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		/// <param name="defaultValue">Value returned if number cannot be returned from dictionary.</param>
		/// <returns>Number value or provided default value.</returns>
		internal double GetKeyValueAsNumber(string key, double defaultValue)
		{
			PdfCosNumber value = this[key] as PdfCosNumber;

			return value != null ? value.Value : defaultValue;
		}

        /// <summary>
        /// Tries to get PdfCosNumber value from dictionary specofied by key. Returns default value if dictionary at key does not 
        /// have Number value or such value does not exist.
        /// </summary>
        /// <param name="key">The PdfCosName key to be used for this operation.</param>
        /// <param name="defaultValue">Value returned if PdfCosNumber cannot be returned from dictionary.</param>
        /// <returns>PdfCosNumber value or provided default value.</returns>
        public double GetKeyValueAsNumber(PdfCosName key, double defaultValue)
        {
            PdfCosNumber value = this[key] as PdfCosNumber;

            return value != null ? value.Value : defaultValue;
        }

		/// <summary>
		/// Tries to get int value from dictionary specofied by key. Returns default value if dictionary at key does not 
		/// have Number value or such value does not exist.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		/// <param name="defaultValue">Value returned if PdfCosNumber cannot be returned from dictionary.</param>
		/// <returns>PdfCosNumber value or provided default value.</returns>
		internal int GetKeyValueAsInt(string key, int defaultValue)
		{
			PdfCosNumber value = this[key] as PdfCosNumber;

			// Truncates toward zero in the same way as PdfCosArray.TestNetwork.
			return value != null ? (int)value.Value : defaultValue;
		}

        /// <summary>
        /// Tries to get int value from dictionary specofied by key. Returns default value if dictionary at key does not 
        /// have Number value or such value does not exist.
        /// </summary>
        /// <param name="key">The PdfCosName key to be used for this operation.</param>
        /// <param name="defaultValue">Value returned if PdfCosNumber cannot be returned from dictionary.</param>
        /// <returns>PdfCosNumber value or provided default value.</returns>
        internal int GetKeyValueAsInt(PdfCosName key, int defaultValue)
        {
            PdfCosNumber value = this[key] as PdfCosNumber;

            return value != null ? (int)value.Value : defaultValue;
        }

        /// <summary>
		/// Tries to get string value from dictionary specofied by key. Returns default value if dictionary at key does not 
		/// have string value or such value does not exist.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		/// <param name="defaultValue">Value returned if string cannot be returned from dictionary.</param>
		/// <returns>String value or provided default value.</returns>
		internal string GetKeyValueAsString(string key, string defaultValue)
		{
			// Any value type is turned into text with ToString, so a number 5 gives "5" rather
			// than the default.
			PdfCosObject value = this[key];

			return value != null ? value.ToString() : defaultValue;
		}

        /// <summary>
        /// Tries to get string value from dictionary specofied by key. Returns default value if dictionary at key does not 
        /// have string value or such value does not exist.
        /// </summary>
        /// <param name="key">The PdfCosName key to be used for this operation.</param>
        /// <param name="defaultValue">Value returned if string cannot be returned from dictionary.</param>
        /// <returns>String value or provided default value.</returns>
        public string GetKeyValueAsString(PdfCosName key, string defaultValue)
        {
            PdfCosObject value = this[key];

            return value != null ? value.ToString() : defaultValue;
        }

		/// <summary>
		/// Tries to get boolean value from dictionary specofied by key. Returns default value if dictionary at key does not 
		/// have boolean value or such value does not exist.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		/// <param name="defaultValue">Value returned if boolean cannot be returned from dictionary.</param>
		/// <returns>Boolean value or provided default value.</returns>
		internal bool GetKeyValueAsBool(string key, bool defaultValue)
		{
			PdfCosBoolean value = this[key] as PdfCosBoolean;

			return value != null ? value.Value : defaultValue;
		}

        /// <summary>
        /// Tries to get boolean value from dictionary specofied by key. Returns default value if dictionary at key does not 
        /// have boolean value or such value does not exist.
        /// </summary>
        /// <param name="key">The PdfCosName key to be used for this operation.</param>
        /// <param name="defaultValue">Value returned if boolean cannot be returned from dictionary.</param>
        /// <returns>Boolean value or provided default value.</returns>
        public bool GetKeyValueAsBool(PdfCosName key, bool defaultValue)
        {
            PdfCosBoolean value = this[key] as PdfCosBoolean;

            return value != null ? value.Value : defaultValue;
        }

		/// <summary>
		/// Removed entry from dictionary.
		/// </summary>
		/// <param name="key">The string key PdfCosName to be used for this operation, must begin with "/".</param>
		internal void RemoveKey(string key)
		{
			// Unlike the setter, this always checks the key and always marks the dictionary
			// modified, even when nothing was removed.
			CheckKey(key);

            PdfCosName theKey = PdfNames.GetMatchingName(key);
            
            this[theKey] = null;

            isModified = true;
		}

        /// <summary>
        /// The new container shares this dictionary's entries without copying.
        /// </summary>
        internal PdfCosDictionaryContainer ToContainer()
        {
            return new PdfCosDictionaryContainer(items);
        }

        internal PdfCosStream ToStream()
        {
            return new PdfCosStream(items);
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosDictionary objectToCompare = objectToMatch as PdfCosDictionary;
            if (objectToCompare == null)
                return false;

            // Counts are checked first, so each key of the other dictionary only needs to be found
            // here.
            if (objectToCompare.Items.Count != this.items.Count)
                return false;

            foreach (KeyValuePair<PdfCosName, PdfCosObject> curPair in objectToCompare.items)
            {
                PdfCosObject myObj;
                
                myObj = this[curPair.Key];
                
                if (myObj == null)
                    return false;

                if (!curPair.Value.IsLogicalMatch(myObj))
                    return false;
            }

            return true;
        }
	}
}
