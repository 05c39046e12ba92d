using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// PdfCosBoolean Object.
	/// </summary>
	public class PdfCosBoolean : PdfCosObject
	{
		private bool boolValue;

		/// <summary>
		/// Creates a new cos boolean object.
		/// </summary>
		public PdfCosBoolean()
		{
			currentManager = PdfCosObjectType.Bool;
		}
		/// <summary>
		/// Creates a new cos boolean object.
		/// </summary>
		/// <param name="value"></param>
		public PdfCosBoolean(bool value)
			: this()
		{
			boolValue = value;
		}

        /// <summary>
        /// Shared instances handed out by True and False; changing their Value changes them for
        /// every user.
        /// </summary>
        private static PdfCosBoolean trueValue = new PdfCosBoolean(true);
        private static PdfCosBoolean falseValue = new PdfCosBoolean(false);

		/// <summary>
		/// Gets a CosBoolean true object.
		/// </summary>
		public static PdfCosBoolean True
		{
			get
			{
				if (trueValue == null)
					trueValue = new PdfCosBoolean(true);

				return trueValue;
			}
		}
		/// <summary>
		/// Gets a CosBoolean false object.
		/// </summary>
		public static PdfCosBoolean False
		{
			get
			{
				if (falseValue == null)
					falseValue = new PdfCosBoolean(false);

				return falseValue;
			}
		}

		/// <summary>
		/// Gets or sets the value of this boolean object.
		/// </summary>
		public bool Value
		{
			get { return boolValue; }
			set { boolValue = value; }
		}

		#region Internal code

		public override string ToString()
		{
			return (boolValue) ? "true" : "false";
		}

		#endregion

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			// Writes the PDF keywords true or false in lowercase.
			PdfTokenWriter.Write(saveContext.Output, (boolValue) ? "true" : "false");
		}

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosBoolean objectToCompare = objectToMatch as PdfCosBoolean;
            if (objectToCompare == null)
                return false;

            return objectToCompare.Value == this.Value;
        }

        internal override PdfCosObject Copy()
        {
            return new PdfCosBoolean(boolValue);
        }
    }
}
