using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// A Cos Array container.
    /// </summary>
	public class PdfCosArray : PdfCosObject
	{
        /// <summary>
        /// Remembers the last activity id passed to SetModified so a repeated call with the
        /// same id stops here, which keeps a shared or cyclic graph from being walked twice.
        /// </summary>
        private int lastActivityId = 0;

		private bool isModified = false;

		/// <summary>
		/// Container with Objects within the array.
		/// </summary>
        private List<PdfCosObject> elements;

		#region Constructors

        /// <summary>
        /// Creates a new Array object
        /// </summary>
        public PdfCosArray()
            : this(new List<PdfCosObject>())
        {
        }

		/// <summary>
		/// Wraps each double in a PdfCosNumber in the given order; an empty array gives an empty
		/// array.
		/// </summary>
		public PdfCosArray(params double[] items)
			: this()
		{
			if (items == null)
				throw new ArgumentNullException("Items cannot be null");

			for (int i = 0; i < items.Length; i++)
				elements.Add(new PdfCosNumber(items[i]));
		}

		internal PdfCosArray(params PdfCosObject[] items)
			: this()
		{
            if (items == null)
				throw new ArgumentNullException("Items cannot be null");

            elements.AddRange(items);
		}

        /// <summary>
        /// Takes the list as it is without copying, so later changes to the caller's list show up
        /// here; a new array built this way counts as modified.
        /// </summary>
        internal PdfCosArray(List<PdfCosObject> items)
        {
            if (items == null)
				throw new ArgumentNullException("Items cannot be null");
        
            elements = items;
            isModified = true;

            currentManager = PdfCosObjectType.Array;
        }

		internal PdfCosArray(int[] items)
			: this()
		{
            if (items == null)
				throw new ArgumentNullException("Items cannot be null");

			for (int i = 0; i < items.Length; i++)
                elements.Add(new PdfCosNumber(items[i]));
		}
		#endregion

		#region Properties

        /// <summary>
        /// True when this array or any nested dictionary or array is modified; the getter stops at
        /// the first modified one, while the setter only sets this array's own flag.
        /// </summary>
        internal bool IsModified
        {
            get 
            {
                if (isModified == true)
                    return isModified;

                for (int i = 0; i < elements.Count; ++i)
                {
                    PdfCosDictionary curDictionary = elements[i] as PdfCosDictionary;
                    if (curDictionary != null && curDictionary.Type == PdfCosObjectType.Dictionary)
                    {
                        if (curDictionary.IsModified == true)
                            return curDictionary.IsModified;
                    }
                    else
                    {
                        PdfCosArray curArray = elements[i] as PdfCosArray;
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
        /// Sets the modified flag on this array and everything nested in it to one value; only
        /// dictionaries and arrays are visited, other elements are left alone.
        /// </summary>
        internal void SetModified(bool modified, int activityId)
        {
            if (lastActivityId == activityId)
                return;

            isModified = modified;

            lastActivityId = activityId;

            for (int i = 0; i < elements.Count; ++i)
            {
                PdfCosDictionary curDictionary = elements[i] as PdfCosDictionary;
                if (curDictionary != null)
                    curDictionary.SetModified(modified, activityId);
                else
                {
                    PdfCosArray curArray = elements[i] as PdfCosArray;
                    if (curArray != null)
                    {
                        curArray.SetModified(modified, activityId);
                    }
                }
            }

        }

		/// <summary>
		/// Gets the number of Objects in the array.
		/// </summary>
		public int Length
		{
			get { return elements.Count; }
		}
		/// <summary>
		/// Gets or sets an specific Object in the array.
		/// </summary>
		public PdfCosObject this[int index]
		{
			get
			{
				if (index < 0 || index >= elements.Count)
					throw new ArgumentOutOfRangeException("index");

				return elements[index];
			}
			set
			{
				if (index < 0 || index >= elements.Count)
					throw new ArgumentOutOfRangeException("index");

                // Storing the array inside itself is skipped without error, so a slot can never
                // point back at its owner.
                if (this != value)
                {
                    elements[index] = value;
                    isModified = true;
                }
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Adds an Object to the array.
		/// </summary>
		/// <param name="item"></param>
		public void Add(PdfCosObject item)
		{
			if(item == null)
				throw new ArgumentNullException("item", "item cannot be null.");

            // Adding the array to itself is skipped, so nested walks such as IsModified
            // cannot loop on this array.
            if (this != item)
            {
                elements.Add(item);
                isModified = true;
            }
		}
		/// <summary>
		/// Adds an entire PdfCosArray to the array.
		/// </summary>
		/// <param name="array"></param>
		public void AddRange(PdfCosArray array)
		{
			if(array == null)
				throw new ArgumentNullException("array", "array cannot be null.");

			// Goes through Add, so null checks and the self check apply to each element; the flag
			// is set afterwards even when the source is empty.
			int count = array.Length;
			for(int i = 0; i < count; i++)
				Add(array[i]);

            isModified = true;
		}

        /// <summary>
        /// Inserts an Object to the array at specified position.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, PdfCosObject item)
        {
            if (item == null)
                throw new ArgumentNullException("item", "item cannot be null.");

            // elements.Insert throws ArgumentOutOfRangeException for an index outside 0 to Length;
            // the self check is the same as in Add.
            if (this != item)
            {
                elements.Insert(index, item);
                isModified = true;
            }
        }

		/// <summary>
		/// Clears the content of the array.
		/// </summary>
		public void Clear()
		{
			elements.Clear();
			isModified = true;
		}
		/// <summary>
		/// Removes an Object from the array at specific position.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			if(index < 0 || index >= elements.Count)
				throw new ArgumentOutOfRangeException("index");

			elements.RemoveAt(index);

            isModified = true;
		}

        /// <summary>
        /// Removes a CosObject from the array.
        /// </summary>
        /// <param name="obj"></param>
        public void Remove(PdfCosObject obj)
        {
            // The flag is set even when the object was not found.
            bool removed = elements.Remove(obj);
            isModified = true;
        }

        /// <summary>
        /// Returns index of object inside the array, and -1 if object is not inside array.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int IndexOf(PdfCosObject obj)
        {
            return elements.IndexOf(obj);
        }

        /// <summary>
        /// Bounds-checked read shared by the typed getters below; an index out of range throws
        /// rather than giving the default.
        /// </summary>
        internal PdfCosObject GetElement(int index)
        {
            if (index < 0 || index >= elements.Count)
				throw new ArgumentOutOfRangeException("index");

            return elements[index];
        }

        /// <summary>
        /// Gets the value of element at positin index as number.
        /// If element at index is not a PdfCosNumber, method returns 0.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public double GetElementAsNumber(int index)
        {
            // Any element that is not a number, a reference included, gives 0 rather than an
            // error.
            PdfCosObject obj = GetElement(index);
            
            PdfCosNumber numberObject = obj as PdfCosNumber;
                
            if(numberObject == null)
                return 0;

            return numberObject.Value;             
        }

        internal int GetElementAsInt(int index)
        {
            PdfCosObject obj = GetElement(index);

            PdfCosNumber numberObject = obj as PdfCosNumber;

            if (numberObject == null)
                return 0;

            // Truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            return (int)numberObject.Value;
        }

		public string GetElementAsString(int index)
		{
            PdfCosObject obj = GetElement(index);

            // Elements are never null after Add, so this gives the element's PDF text, for example
            // "/Name" or "[1 2 ]".
            if (obj != null)
                return obj.ToString();

			return null;
		}

        public bool GetElementAsBool(int index)
        {
            PdfCosObject obj = GetElement(index);

            PdfCosBoolean boolObject = obj as PdfCosBoolean;

            if (boolObject == null)
                return false;

            return boolObject.Value;
        }

        /// <summary>
        /// Writes at any index: inside the array it replaces, at the end it appends, and past the
        /// end it pads with null objects first. For example with 2 elements and index 4 it adds
        /// nulls at 2, 3 and 4 and then replaces the one at 4.
        /// </summary>
        internal void SetElement(int index, PdfCosObject item, bool reserved)
        {
            if (item == null)
                throw new ArgumentNullException("item", "item cannot be null.");


            if (index < elements.Count)
            {
                this[index] = item;
            }
            else if (index == elements.Count)
            {
                Add(item);
            }
            else
            {
                for (int i = elements.Count; i <= index; i++)
                    Add(PdfCosNull.Instance);

                this[index] = item;
            }
        }

        /// <summary>
        /// Non-number elements come out as 0, so the result always has one entry per element.
        /// </summary>
        internal int[] ToIntArray()
        {
            int[] result = new int[elements.Count];

            for (int i = 0; i < result.Length; i++)
            {
                PdfCosNumber curNumber = elements[i] as PdfCosNumber;
                if (curNumber != null)
                {
                    result[i] = (int)curNumber.Value;
                }
            }

            return result;
        }

        internal double[] ToDoubleArray()
        {
            double[] result = new double[elements.Count];

            for (int i = 0; i < result.Length; i++)
            {
                PdfCosNumber curNumber = elements[i] as PdfCosNumber;
                if (curNumber != null)
                {
                    result[i] = curNumber.Value;
                }
            }
            return result;
        }
		#endregion

		#region Internal code

		/// <summary>
		/// Writes Cos Array to a stream.
		/// </summary>
		/// <param name="saveContext"></param>
		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			// Write beginning of array.
            PdfTokenWriter.Write(saveContext.Output, "[");

			for(int i = 0; i < elements.Count; i++)
			{
                // Indirect objects are written as "n 0 R" using their assigned number; the
                // generation number is always 0 here.
                PdfCosDictionaryContainer dic = elements[i] as PdfCosDictionaryContainer;
                // Indirect objects are written as references.
                if (dic != null)
                {
                    PdfTokenWriter.WriteIntegers(saveContext.Output, new long[] { dic.ObjectNumber });
                    PdfTokenWriter.Write(saveContext.Output, "0 R ");
                    continue;
                }

				// Write One of the objects.
				elements[i].Save(saveContext, objectNumber);
				// Each direct element is followed by a space, which keeps tokens such as two
				// numbers apart.
				PdfTokenWriter.Write(saveContext.Output, " ");
			}

			// Writes end of array.
			PdfTokenWriter.Write(saveContext.Output, "]");
		}

		/// <summary>
		/// Releases children first, then empties this array.
		/// </summary>
		internal override void ReleaseChildren()
		{
			for(int i = 0; i < elements.Count; i++)
				elements[i].ReleaseChildren();

			elements.Clear();
		}

		/// <summary>
		/// Deep copy: each element is copied through its own Copy, so the copy shares no
		/// element objects with this array.
		/// </summary>
		internal override PdfCosObject Copy()
		{
			PdfCosArray result = new PdfCosArray();

			for (int i = 0; i < elements.Count; ++i)
				result.Add(elements[i].Copy());

			return result;
		}

        /// <summary>
        /// Arrays match only with the same length and pairwise matching elements in the same order.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosArray array = objectToMatch as PdfCosArray;
            if (array == null)
                return false;

            if (array.Length != this.Length)
                return false;

            for (int i = 0; i < this.Length; ++i)
            {
                PdfCosObject curObj = array.GetElement(i);

                if (!this.GetElement(i).IsLogicalMatch(curObj))
                    return false;
            }

            return true;
        }

		#endregion

		/// <summary>
		/// Gets string representation of the item.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append("[");
			
			for(int i = 0; i < elements.Count; i++)
			{
                PdfCosDictionaryContainer dic = elements[i] as PdfCosDictionaryContainer;
                if (dic != null)
                {
                    // Before a number is assigned the stub number is shown instead, so unsaved
                    // objects can still be told apart.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0} 0 R ", dic.ObjectNumber == 0 ? dic.StubNumber : dic.ObjectNumber);
                }
                else
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0} ", elements[i].ToString());
			}
			sb.Append("]");

			return sb.ToString();
		}

	}
}
