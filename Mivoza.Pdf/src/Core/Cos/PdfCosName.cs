using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// PDF name object. The value holds the leading slash, for example "/Type".
	/// </summary>
	public class PdfCosName : PdfCosObject
	{
		private string nameValue;

		/// <summary>
		/// Creates a new name object.
		/// </summary>
		public PdfCosName(string value)
		{
			currentManager = PdfCosObjectType.Name;
			nameValue = value;
		}

		/// <summary>
		/// Gets the name with its leading slash.
		/// </summary>
		public string Value
		{
			get { return nameValue; }
			set { nameValue = value; }
		}

		/// <summary>
		/// A name is used where text is expected as its value, for example as dictionary key.
		/// </summary>
		public static implicit operator string(PdfCosName name)
		{
			return name == null ? null : name.nameValue;
		}

		public override string ToString()
		{
			return nameValue;
		}

		public override bool Equals(object obj)
		{
			PdfCosName other = obj as PdfCosName;
			return (other != null) && string.Equals(other.nameValue, nameValue, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return nameValue == null ? 0 : nameValue.GetHashCode();
		}

		internal override void Save(PdfSaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.Write(saveContext.Output, PdfSyntaxHelper.EscapeName(nameValue, true));
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			return this.Equals(objectToMatch);
		}

		internal override PdfCosObject Copy()
		{
			return new PdfCosName(nameValue);
		}
	}
}
