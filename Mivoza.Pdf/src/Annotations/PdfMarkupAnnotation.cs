using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the PDF markup annotation.
	/// Markup annotations text that is intended to be 
	/// displayed for either its meaning or its appearance.
	/// @exclude
	/// </summary>
	public class PdfMarkupAnnotation : PdfAnnotation
	{
		private PdfAnnotation replyTo;

		protected PdfMarkupAnnotation()
		{
			// New markup annotations record their creation time, and the default subject is the
			// runtime class name, so subclasses get their own name.
			AnnotationDictionary[PdfNames.CreationDate] = new PdfCosString(PdfTokenConverter.FormatDate(System.DateTime.Now));
			Subject = GetType().Name;
		}

		internal PdfMarkupAnnotation(PdfCosDictionary variableToken)
			: base(variableToken)
		{
		}

		/// <summary>
		/// Gets and sets opacity (alpha constant). The value can range from 0 to 1.
		/// </summary>
		public virtual double Opacity
		{
			get
			{
				// Values outside the 0 to 1 range are clamped both when read and when written. A
				// missing /CA reads as 1.
				double result = AnnotationDictionary.GetKeyValueAsNumber("/CA", 1);
				if (result > 1)
				{
					result = 1;
				}
				if (result < 0)
				{
					result = 0;
				}
				return result;
			}
			set
			{
				// The comparison is made before clamping, so setting 5 on an opacity already at 1
				// writes nothing and skips the redraw.
				if (Opacity != value)
				{
					if (value > 1)
					{
						value = 1;
					}
					if (value < 0)
					{
						value = 0;
					}
					AnnotationDictionary[PdfNames.CA] = new PdfCosNumber(value);
					RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets and sets annotation author.
		/// </summary>
		public string Author
		{
			get
			{
				return AnnotationDictionary.GetKeyValueAsString("/T", "");
			}
			set
			{
				if (value != Author)
				{
					AnnotationDictionary[PdfNames.T] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets and sets annotation subject.
		/// </summary>
		public string Subject
		{
			get
			{
				return AnnotationDictionary.GetKeyValueAsString("/Subj", "");
			}
			set
			{
				if (value != Subject)
				{
					AnnotationDictionary[PdfNames.Subj] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets and sets annotation which markup annotation replies to.
		/// </summary>
		public PdfAnnotation InReplyTo
		{
			get
			{
				return replyTo;
			}
			set
			{
				// Setting a reply target hides this annotation and points /IRT at the target's
				// dictionary. It also fills in /RT as R and copies the target's /Rect when they
				// are missing. Clearing the target removes /IRT and /RT.
				if (value != InReplyTo || (value == null && AnnotationDictionary[PdfNames.IRT] != null))
				{
					replyTo = value;
					if (replyTo == null)
					{
						AnnotationDictionary[PdfNames.IRT] = null;
						AnnotationDictionary[PdfNames.RT] = null;
					}
					else
					{
						AnnotationDictionary[PdfNames.IRT] = replyTo.AnnotationDictionary;
						Hidden = true;
						if (AnnotationDictionary[PdfNames.RT] == null)
						{
							AnnotationDictionary[PdfNames.RT] = PdfNames.R;
						}
						if (AnnotationDictionary[PdfNames.Rect] == null)
						{
							AnnotationDictionary[PdfNames.Rect] = replyTo.AnnotationDictionary[PdfNames.Rect];
						}
					}
				}
			}
		}
	}
}
