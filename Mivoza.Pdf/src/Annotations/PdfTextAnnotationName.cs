namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Provides text annotation type names dictionary for text annotations icons.
	/// </summary>
	public class PdfTextAnnotationName
	{
		/// <summary>
		/// Indicates the comment annotation icon name.
		/// </summary>
		public const string Comment = "Comment";
		/// <summary>
		/// Indicates the check annotation icon name.
		/// </summary>
		public const string Check = "Check";
		/// <summary>
		/// Indicates the circle annotation icon name.
		/// </summary>
		public const string Circle = "Circle";
		/// <summary>
		/// Indicates the cross annotation icon name.
		/// </summary>
		public const string Cross = "Cross";
		/// <summary>
		/// Indicates the help annotation icon name.
		/// </summary>
		public const string Help = "Help";
		/// <summary>
		/// Indicates the insert annotation icon name.
		/// </summary>
		public const string Insert = "Insert";
		/// <summary>
		/// Indicates the key annotation icon name.
		/// </summary>
		public const string Key = "Key";
		/// <summary>
		/// Indicates the new paragraph annotation icon name.
		/// </summary>
		public const string NewParagraph = "NewParagraph";
		/// <summary>
		/// Indicates the note annotation icon name.
		/// </summary>
		public const string Note = "Note";
		/// <summary>
		/// Indicates the paragraph annotation icon name.
		/// </summary>
		public const string Paragraph = "Paragraph";
		/// <summary>
		/// Indicates the right arrow annotation icon name.
		/// </summary>
		public const string RightArrow = "RightArrow";
		/// <summary>
		/// Indicates the right pointer annotation icon name.
		/// </summary>
		public const string RightPointer = "RightPointer";
		/// <summary>
		/// Indicates the star annotation icon name.
		/// </summary>
		public const string Star = "Star";
		/// <summary>
		/// Indicates the up arrow annotation icon name.
		/// </summary>
		public const string UpArrow = "UpArrow";
		/// <summary>
		/// Indicates the up and left arrow annotation icon name.
		/// </summary>
		public const string UpLeftArrow = "UpLeftArrow";

		/// <summary>
		/// Returns true only for the fifteen icon names declared above, compared case-sensitively
		/// by exact string. A null or empty name falls to the default branch and returns false, so
		/// callers can test any input without a separate null check.
		/// </summary>
		internal static bool IsKnownName(string name)
		{
			// This list must be kept in step with the constants. A new icon constant is reported
			// as unknown here until its case label is added.
			switch (name)
			{
				case Comment:
				case Check:
				case Circle:
				case Cross:
				case Help:
				case Insert:
				case Key:
				case NewParagraph:
				case Note:
				case Paragraph:
				case RightArrow:
				case RightPointer:
				case Star:
				case UpArrow:
				case UpLeftArrow:
					return true;
				default:
					return false;
			}
		}
	}
}
