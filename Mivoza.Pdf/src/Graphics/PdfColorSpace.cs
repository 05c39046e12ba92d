/*
 * Serves as the base for every colour space. It holds the COS object that describes the space, a
 * generated resource name, the stroke and fill operators, and a Type that subclasses set.
 * ToRgbColor runs a subclass's ConvertToRgb through a per-instance byte buffer.
 * CreateFromCosColorSpace maps a COS name or array to the matching subclass. The base conversion
 * methods leave their output untouched, so a plain PdfColorSpace created for an unrecognised array
 * converts nothing.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public class PdfColorSpace
	{
		protected byte[] workBuffer;
		protected string strokeOperator;
		protected string fillOperator;

		private PdfCosObject objectToken;
		protected string name;

		protected PdfColorSpaceType type;

		internal PdfColorSpace(PdfCosObject cosColorSpace) 
		{
			this.objectToken = cosColorSpace;
			this.type = PdfColorSpaceType.Unknown;

			// Gives each instance a unique name: /CS_ followed by the 32 uppercase hex digits of a
			// GUID. Subclasses may replace it through FreePlugin.
			this.name = "/CS_" + Guid.NewGuid().ToString("N").ToUpper();
			// SC and sc are the PDF content-stream operators that set the stroke and fill colour
			// in the current space.
			this.strokeOperator = "SC";
			this.fillOperator = "sc";

			// Byte buffer for ToRgbColor. A fresh PdfRgbColor is built from it each time, so
			// later calls do not change results already returned.
			this.workBuffer = new byte[8];
		}

		internal string AttachStub
		{
			get
			{
				return this.strokeOperator;
			}
		}

		internal string HideServer
		{
			get
			{
				return this.fillOperator;
			}
		}

		internal PdfCosObject ViewAssistant
		{
			get
			{
                return objectToken;
            }
			set
			{
				this.objectToken = value;
			}
		}

		public PdfCosObject CosObject
		{
			get { return this.objectToken; }
		}

		internal virtual string FreePlugin
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public PdfColorSpaceType Type
		{
			get { return this.type; }
		}

		public virtual int ColorComponentCount
		{
			get { return 1; }
		}

		internal virtual PdfColorSpaceType RemoveConfig
		{
			get { return PdfColorSpaceType.Gray; }
		}

		/// <summary>
		/// Reads only the first three bytes of workBuffer. In this base class ConvertToRgb writes
		/// nothing, so the buffer keeps its initial zeros and the result is black.
		/// </summary>
		internal virtual PdfRgbColor ToRgbColor(double[] color)
		{
			this.ConvertToRgb(color, 0, this.workBuffer, 0);

			PdfRgbColor result = new PdfRgbColor(this.workBuffer[0], this.workBuffer[1], this.workBuffer[2]);

			return result;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			//implemented in derived classes
		}

		internal virtual void ResolveMemory(double[] color, int colorOffset, double[] values, int valuesOffset)
		{
			//implemented in derived classes
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void Init()
		{
		}

		internal virtual PdfColor CreateColor(double[] color)
		{
			return null;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static PdfColorSpace CreateFromCosColorSpace(PdfCosObject cosColorSpace)
		{
			PdfColorSpace result = null;

		 	// Names are compared with their leading slash. The bare-name form also accepts /RGB,
		 	// /CMYK and /G. An unknown name returns null, and /Pattern yields a pattern space with
		 	// no pattern.
		 	PdfCosName name = cosColorSpace as PdfCosName;
			if (name != null)
			{
				if (name.Value == "/DeviceRGB" || name.Value == "/RGB")
				{
					result = new PdfRgbColorSpace();
				}
				else if(name.Value == "/DeviceCMYK" || name.Value == "/CMYK")
				{
					result = new PdfCmykColorSpace();
				}
				else if(name.Value == "/DeviceGray" || name.Value == "/G")
				{
					result = new PdfGrayColorSpace();
				}
				else if (name.Value == "/Pattern")
				{
					result = new PdfPatternColorSpace((PdfPattern)null);
				}
			}
			else
			{
				// A null input, any input that is neither a name nor an array, and an empty array
				// all return null.
				PdfCosArray cosArray = cosColorSpace as PdfCosArray;

				if (cosArray != null)
				{
					if (cosArray.Length > 0)
					{ 
						// Only element 0 decides the type. The parameterised spaces receive the
						// whole array, while the Device spaces ignore its other elements.
						string colorSpaceName = cosArray.GetElementAsString(0);

						if (colorSpaceName == "/DeviceRGB")
						{
							result = new PdfRgbColorSpace();
						}
						else if(colorSpaceName == "/DeviceCMYK")
						{
							result = new PdfCmykColorSpace();
						}
						else if (colorSpaceName == "/DeviceGray")
						{
							result = new PdfGrayColorSpace();
						}
						else if (colorSpaceName == "/ICCBased")
						{
							result = new PdfIccColorSpace(cosArray);
						}
						else if (colorSpaceName == "/Indexed" || colorSpaceName == "/I")
						{
							result = new PdfIndexedColorSpace(cosArray);
						}
						else if (colorSpaceName == "/Separation")
						{
							result = new PdfSeparationColorSpace(cosArray);
						}
						else if (colorSpaceName == "/Lab")
						{
							result = new PdfLabColorSpace(cosArray);
						}
						else if (colorSpaceName == "/CalGray")
						{
							result = new PdfCalGrayColorSpace(cosArray);
						}
						else if (colorSpaceName == "/CalRGB")
						{
							result = new PdfCalRgbColorSpace(cosArray);
						}
						else if (colorSpaceName == "/DeviceN")
						{
							result = new PdfDeviceNColorSpace(cosArray);
						}
						else if (colorSpaceName == "/Pattern")
						{
							result = new PdfPatternColorSpace(cosArray);
						}
						else
						{
							// An unrecognised family name still yields a base PdfColorSpace
							// wrapping the array, with Type Unknown and one component.
							result = new PdfColorSpace(cosArray);
						}
					} 			
				}
			}

			return result;
		}
	}
}
