using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// A predefined view of 3D artwork (an entry of the 3D stream's /VA array).
	/// </summary>
	public class Pdf3DView
	{
		private PdfCosDictionary viewDictionary;

		/// <summary>
		/// Creates a view.
		/// </summary>
		public Pdf3DView()
		{
			viewDictionary = new PdfCosDictionary();
			viewDictionary[PdfNames.Type] = new PdfCosName("/3DView");
		}

		internal Pdf3DView(PdfCosDictionary viewDictionary)
		{
			this.viewDictionary = viewDictionary;
		}

		/// <summary>
		/// Gets or sets the name shown in the viewer's view list (/XN).
		/// </summary>
		public string ExternalName
		{
			get { return viewDictionary.GetKeyValueAsString("/XN", ""); }
			set { viewDictionary["/XN"] = value == null ? null : new PdfCosString(value); }
		}

		/// <summary>
		/// The view dictionary.
		/// </summary>
		internal PdfCosDictionary ViewDictionary
		{
			get { return viewDictionary; }
		}
	}
}
