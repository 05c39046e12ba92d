/*
 * Settings for one barcode recognizer: which symbologies to look for, the field name the result
 * goes to, a pattern, the scan directions, and page margins. The class is marked Serializable and
 * raises PropertyChanged only when Name is set. ToString returns "BarcodeParser" for an entry with
 * a null or empty name.
 */
using cyravik.Contract.Configuration.AutoProfiler;
using cyravik.Contract.Documentation;
using System;
using System.ComponentModel;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	[Serializable]
	public class SingleBarcodeParserSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// Each symbology is one bit, so several combine with |. For example, Code128 | QR is
		/// 0x0004 | 0x02000000 = 0x02000004. The enum is uint because Aztec uses the top bit,
		/// 0x80000000, which does not fit a positive int. Postnet (0x1000) is listed out of numeric
		/// order but holds its own bit.
		/// </summary>
		[Flags]
		public enum BarcodeType : uint
		{
			None = 0,
			Codabar = 0x0001,
			Code11 = 0x0002,
			Code128 = 0x0004,
			Standard2of5 = 0x0008,
			Interleaved2of5 = 0x0010,
			Code39 = 0x0020,
			Code93 = 0x0040,
			UPCA = 0x0080,
			UPCE = 0x0100,
			Matrix2of5 = 0x0200,
			ITF14 = 0x0400,
			CodeEmbedded = 0x0800,
			UPCWithAddOn = 0x2000,
			TwoDimensional = 0x4000,
			Postnet = 0x1000,
			EAN13 = 0x00080000,
			EAN8 = 0x00100000,
			PDF417 = 0x00020000,
			PDF417Compact = 0x00040000,
			DataMatrix = 0x01000000,
			QR = 0x02000000,
			Aztec = 0x80000000
		}

		/// <summary>
		/// Directions combine as flags too, so LeftToRight | TopToBottom is 3. None is 0 and is
		/// therefore the value on a new instance, just as BarcodeType.None is for
		/// RecognitionBarcodeType.
		/// </summary>
		[Flags]
		public enum ScanDirection
		{
			None = 0x0000,
			LeftToRight = 0x0001,
			TopToBottom = 0x0002,
			RightToLeft = 0x0004,
			BottomToTop = 0x0008,
			Angle45and135 = 0x0010,
		}

		private string _name = null;
		public SingleBarcodeParserSettings()
		{
		}

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text, SubIndex = true)]
		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
			}
		}

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string Description { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool Enabled { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public BarcodeType RecognitionBarcodeType { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string BarcodeFieldName { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string Pattern { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public ScanDirection BarcodeScanDirection { get; set; }

		/// <summary>
		/// The four margins are plain ints with no unit or range checked here, and all of them
		/// start at 0.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public int MarginTop { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public int MarginLeft { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public int MarginRight { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public int MarginBottom { get; set; }

		public override string ToString()
		{
			if (string.IsNullOrEmpty(Name))
				return "BarcodeParser";
			else
				return Name;
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
