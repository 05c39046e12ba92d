/*
 * Scans a content stream and records whether it uses device RGB, CMYK or gray color. It detects
 * this from color-space names, the device color operators and, by parsing each drawn form XObject
 * with a nested instance, from forms too. Inline image data is read past byte by byte so its bytes
 * are not parsed as operators. The flags only ever go from false to true, and callers read them
 * through the three properties once parsing ends.
 */
using Mivoza.Pdf.Graphics.Operators;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard {
	internal class DeviceColorUsageParser : Content.PdfContentParser {
		bool usesRgb;
		bool usesCmyk;
		bool usesGray;
		
		internal bool SelectPane {
			get{ return this.usesRgb;}
		}

		internal bool ExitForm {
			get{ return this.usesCmyk;}
		}

		internal bool GenerateBitmap {
			get{ return this.usesGray;}
		}
		
		public override void HandleOperator (PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			if(op == PdfContentStreamOperatorType.DisplayXObject){
				PdfCosName pdfCosName = objectOperands[0] as PdfCosName;
				PdfCosStream pdfCosStream = this.FindXObjectInResources(this.context as PdfCosDictionary, pdfCosName);
				// Only form XObjects are searched; image XObjects and names missing from the
				// resources add nothing.
				if(pdfCosStream != null && pdfCosStream.GetKeyValueAsString ("/Subtype", "") == "/Form"){
					DeviceColorUsageParser pdfPageStructureAnalysis = new DeviceColorUsageParser();
					// The form is given the current context as its /Parent for the nested parse,
					// and that key is cleared again once the parse ends.
					pdfCosStream[PdfNames.Parent] = this.context as PdfCosDictionary;
					pdfPageStructureAnalysis.Context = pdfCosStream;
					pdfPageStructureAnalysis.ParseContent (pdfCosStream.DecodedStream, false, true);
					pdfCosStream[PdfNames.Parent] = null;
					// Results are OR'ed, so a nested form can set a flag but never clear one.
					this.usesRgb = ((this.usesRgb) || pdfPageStructureAnalysis.SelectPane);
					this.usesCmyk = ((this.usesCmyk) || pdfPageStructureAnalysis.ExitForm);
					this.usesGray = ((this.usesGray) || pdfPageStructureAnalysis.GenerateBitmap);
				}
			}
			else if(op == PdfContentStreamOperatorType.BeginImage){
				// Reads the inline image dictionary that follows the BI operator, leaving the
				// stream at its data.
				PdfCosDictionary pdfCosDictionary = this.streamParser.ParseDictionary (base.workBuffer, 0L, 0);
				int num = this.streamParser.InputStream.ReadByte();
				// One whitespace byte after ID is skipped, with CR LF counted as one.
				if(num == 13 && this.streamParser.InputStream.Peek() == 10){
					num = this.streamParser.InputStream.ReadByte();
				}
				// Holds the byte before the current one; zero at the start.
				int num2 = 0;
				while(num != -1){
					// The end marker is accepted only when the byte after it passes the
					// PdfSyntaxHelper check and the byte before it passes the same check or is '>' or
					// '~', so those two bytes inside data are not mistaken for it.
					if(num == 69 && (num = this.streamParser.InputStream.ReadByte()) == 73 && PdfSyntaxHelper.IsWhiteSpace (this.streamParser.InputStream.Peek ()) && (PdfSyntaxHelper.IsWhiteSpace (num2) || num2 == 62 || num2 == 126)){
							break;
					}
					num2 = num;
					num = this.streamParser.InputStream.ReadByte();
				}
			}
			else if(op == PdfContentStreamOperatorType.SetStrokeColorSpace){
				PdfCosName pdfCosName = (objectOperands[0] as PdfCosName);
				// Names are compared with their leading slash, so other spaces such as /ICCBased
				// leave every flag unchanged.
				this.usesRgb = ((this.usesRgb) || pdfCosName.Value == "/DeviceRGB");
				this.usesCmyk = ((this.usesCmyk) || pdfCosName.Value == "/DeviceCMYK");
				this.usesGray = ((this.usesGray) || pdfCosName.Value == "/DeviceGray");
			}
			else if(op == PdfContentStreamOperatorType.SetFillColorSpace){
				PdfCosName pdfCosName = (objectOperands[0] as PdfCosName);
				this.usesRgb = ((this.usesRgb) || pdfCosName.Value == "/DeviceRGB");
				this.usesCmyk = ((this.usesCmyk) || pdfCosName.Value == "/DeviceCMYK");
				this.usesGray = ((this.usesGray) || pdfCosName.Value == "/DeviceGray");
			}
			else if(op == PdfContentStreamOperatorType.SetRgbStroke || op == PdfContentStreamOperatorType.SetRgbFill){
				// These operators imply RGB whatever color space was set before.
				this.usesRgb = true;
			}
			else if(op == PdfContentStreamOperatorType.SetCmykStroke || op == PdfContentStreamOperatorType.SetCmykFill){
				this.usesCmyk = true;
			}
			else if(op == PdfContentStreamOperatorType.SetGrayStroke || op == PdfContentStreamOperatorType.SetGrayFill){
				this.usesGray = true;
			}
		}
		
		internal DeviceColorUsageParser ()
		{
		}
	}
}
