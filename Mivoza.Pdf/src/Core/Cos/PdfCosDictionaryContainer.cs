using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Defines all objects that can be referenced by an indirect reference.
	/// </summary>
	public class PdfCosDictionaryContainer : PdfCosDictionary, AddinEditor
	{
		/// <summary>
		/// The number assigned for the current save, written in references and object headers.
		/// </summary>
		private long number;
		private long secondaryNumber;
		// Object stub is only used for reference when new number is used that is different than old.
		private long stubNumber;
        private long originalObjectNumber;

		protected int processContextID;
		protected int setObjectNumberContextID;
		protected int saveContextID;

		#region Constructors

		/// <summary>
		/// Creates a new PdfCosDictionaryContainer.
		/// </summary>
        public PdfCosDictionaryContainer()
		{
			stubNumber = 0;
			currentManager = PdfCosObjectType.Cos;
		}

        internal PdfCosDictionaryContainer(Dictionary<PdfCosName, PdfCosObject> entries)
            : base(entries)
        {
            stubNumber = 0;
            currentManager = PdfCosObjectType.Cos;
        }

        /// <summary>
		/// Creates a new PdfCosDictionaryContainer.
		/// </summary>
		internal PdfCosDictionaryContainer(params PdfCosObject[] keysAndValues)
			: base(keysAndValues)
		{
			stubNumber = 0;
			currentManager = PdfCosObjectType.Cos;
		}

        public PdfCosDictionaryContainer(PdfCosDictionary dictionary)
        {
            stubNumber = 0;
			currentManager = PdfCosObjectType.Cos;

            foreach (string item in dictionary.Keys)
            {
                this[item] = dictionary[item];
            }

            // Copying the entries sets the modified flag, so it is cleared again to treat the copy
            // as unchanged.
            IsModified = false;
        }
		#endregion

		#region Properties

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get { return number; }
			// The public setter does nothing; numbers are changed only through ObjectNumber.
			set { }
		}

		internal long ObjectNumber
		{
			get { return number; }
			set { number = value; }
		}

		internal long SecondaryNumber
		{
			get { return secondaryNumber; }
			set { secondaryNumber = value; }
		}
		internal long StubNumber
		{
			get { return stubNumber; }
			set { stubNumber = value; }
		}
		/// <summary>
		/// Object number before translation. Usable for appearence streams that contain references.
		/// </summary>
		public long OriginalObjectNumber
		{
			get { return originalObjectNumber; }
			internal set { originalObjectNumber = value; }
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Unlike PdfCosArray, this does not release the children; it only empties the entries.
		/// </summary>
		internal override void ReleaseChildren()
		{
			Items.Clear();
		}

		/// <summary>
		/// Assigns a number at most once per save context. Without stub reuse, or when the stub is
		/// 0, it takes the next number; otherwise it reuses the stub. For example, with no stub and
		/// objectNumber 7 it takes 7 and returns 8.
		/// </summary>
		internal virtual long ProcessDrive(PdfSaveContext saveContext, long objectNumber)
		{
			// Check if object is in the stream. If not assign it a number.
			// if its in the stream use its registered number.
			if (saveContext.ContextId != setObjectNumberContextID)
			{
				setObjectNumberContextID = saveContext.ContextId;

				// Gets set when indirect references values that are called first get a number.
				if (!saveContext.Incremental)
				{
                    ObjectNumber = objectNumber;
					objectNumber++;
				}
				else
				{
                    if (stubNumber == 0)
                    {
                        ObjectNumber = objectNumber;
                        objectNumber++;
                    } 
                    else
                        ObjectNumber = stubNumber;
				}
			}
            
            return objectNumber;
		}
        
		public bool ProcessObject(object saveContext)
		{
			PdfSaveContext context = saveContext as PdfSaveContext;
			// True only on the first call in a context, so each object is processed once per save.
			bool retVal = !(processContextID == context.ContextId);
			processContextID = context.ContextId;
			return retVal;
		}

		internal bool RebuildSolution(int contextId)
		{
			return (processContextID == contextId);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return ProcessDrive(saveContext as PdfSaveContext, objectNumber);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
		{
			// Numbers the object even if it already has a number in this context, and marks it so
			// ProcessDrive will not renumber it.
			setObjectNumberContextID = (saveContext as PdfSaveContext).ContextId;
			ObjectNumber = objectNumber;
			return objectNumber = objectNumber + 1;
		}

		#endregion

		#region Internal code

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			// Skipped only when stub reuse is on, the object is unchanged and it kept its stub
			// number; otherwise it is written at most once per save context.
			if (IsModified == true || (saveContext.Incremental == false || StubNumber != ObjectNumber))
			{
				if (saveContext.ContextId != saveContextID)
				{
					// Write indirect object.
					WriteNoCheck(saveContext, objectNumber);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			Save(saveContext as PdfSaveContext, objectNumber);
		}

		/// <summary>
		/// Writes indirect object to a stream.
		/// </summary>
		/// <param name="saveContext"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void WriteNoCheck(object saveContextObj, long objectNumber)
		{
			PdfSaveContext saveContext = saveContextObj as PdfSaveContext;

			saveContextID = saveContext.ContextId;

			// Register indirect object offset.
            saveContext.Offsets[ObjectNumber] = saveContext.Output.Position;

			// Write the indirect object header.
            PdfTokenWriter.WriteIntegers(saveContext.Output, new long[] { ObjectNumber });

			// Writes the "obj" string.
			saveContext.Output.Write(objKeywordBytes, 0, objKeywordLength);

			// Saves the indirect objects container.
            base.Save(saveContext, ObjectNumber);

			// Write the indirect object footer.
			saveContext.Output.Write(endobjKeywordBytes, 0, endobjKeywordLength);
		}

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            // A container never matches a plain dictionary, although the base comparison would
            // accept one.
            if (!(objectToMatch is PdfCosDictionaryContainer))
                return false;

            return base.IsLogicalMatch(objectToMatch);
        }
		#endregion
	}
}
