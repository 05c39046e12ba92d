/*
 * Wraps a 3D render mode dictionary. The public constructor builds one of type 3DRenderMode with
 * solid mode, opacity 0.5 and crease value 45, while the internal one adopts an existing
 * dictionary. Colors are kept as four-element arrays holding a colour space name followed by three
 * components in the range 0 to 1, and they are converted to and from byte RGB on each access. Mode
 * maps /Subtype names to enum values, and the numeric properties clamp on write. No state is held
 * beyond the dictionary, which DisconnectSelection exposes and can replace.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{

	public class Pdf3DRendering
	{
		private PdfCosDictionary variableToken;

		public Pdf3DRendering()
		{
			variableToken = new PdfCosDictionaryContainer();

			variableToken[PdfNames.Type] = PdfNames._3DRenderMode;
			variableToken[PdfNames.Subtype] = PdfNames.GetMatchingName("/Solid");

			variableToken[PdfNames.O] = new PdfCosNumber(0.5);
			variableToken[PdfNames.CV] = new PdfCosNumber(45);
		}

		internal Pdf3DRendering(PdfCosDictionary variableToken)
		{
			this.variableToken = variableToken;
		}

		internal PdfCosDictionary DisconnectSelection
		{
			get
			{
				return variableToken;
			}
			set
			{
				variableToken = value;
			}
		}

		public PdfRgbColor AuxiliaryColor
		{
			get
			{
				PdfRgbColor value = null;

				PdfCosArray ac = variableToken[PdfNames.AC] as PdfCosArray;

				if (ac != null)
				{
					// Only a four-element array is read; the first element, the colour space name,
					// is skipped unchecked, and any other length yields null.
					if (ac.Length == 4)
					{
						// Scales to 0 to 255 and rounds by adding 0.5 before truncating, so 0.5
						// becomes 128 (127.5 + 0.5 = 128).
						byte r = (byte)(ac.GetElementAsNumber(1) * 255 + 0.5);

						byte g = (byte)(ac.GetElementAsNumber(2) * 255 + 0.5);

						byte b = (byte)(ac.GetElementAsNumber(3) * 255 + 0.5);

						value = new PdfRgbColor(r, g, b);
					}
				}

				return value;
			}
			set
			{
				if (value != null)
				{
					PdfCosArray ac = new PdfCosArray();

					ac.Add(PdfNames.DeviceRGB);
					// Stores each byte as a fraction of 255, so 128 becomes about 0.502, which the
					// getter rounds back to 128.
					ac.Add(new PdfCosNumber(value.R / 255.0));
					ac.Add(new PdfCosNumber(value.G / 255.0));
					ac.Add(new PdfCosNumber(value.B / 255.0));

					variableToken[PdfNames.AC] = ac;
				}
				else
				{
					variableToken[PdfNames.AC] = null;
				}
			}
		}

		public PdfRgbColor FaceColor
		{
			get
			{
				PdfRgbColor value = null;

				PdfCosArray ac = variableToken[PdfNames.FC] as PdfCosArray;

				if (ac != null)
				{
					// FaceColor uses the same array layout and rounding as AuxiliaryColor, but
					// under /FC.
					if (ac.Length == 4)
					{
						byte r = (byte)(ac.GetElementAsNumber(1) * 255 + 0.5);

						byte g = (byte)(ac.GetElementAsNumber(2) * 255 + 0.5);

						byte b = (byte)(ac.GetElementAsNumber(3) * 255 + 0.5);

						value = new PdfRgbColor(r, g, b);
					}
				}

				return value;
			}
			set
			{
				if (value != null)
				{
					PdfCosArray ac = new PdfCosArray();

					ac.Add(PdfNames.DeviceRGB);
					ac.Add(new PdfCosNumber(value.R / 255.0));
					ac.Add(new PdfCosNumber(value.G / 255.0));
					ac.Add(new PdfCosNumber(value.B / 255.0));

					variableToken[PdfNames.FC] = ac;
				}
				else
				{
					variableToken[PdfNames.FC] = null;
				}
			}
		}

		public Pdf3DRenderingMode Mode
		{
			get
			{
				Pdf3DRenderingMode value = Pdf3DRenderingMode.Solid;

				// A missing or unrecognized /Subtype falls back to Solid.
				string mode = variableToken.GetKeyValueAsString("/Subtype", "/Solid");

				if (mode == "/Solid")
				{
					value = Pdf3DRenderingMode.Solid;
				}
				else if (mode == "/SolidWireframe")
				{
					value = Pdf3DRenderingMode.SolidWireframe;
				}
				else if (mode == "/Transparent")
				{
					value = Pdf3DRenderingMode.Transparent;
				}
				else if (mode == "/TransparentWireframe")
				{
					value = Pdf3DRenderingMode.TransparentWireframe;
				}
				else if (mode == "/BoundingBox")
				{
					value = Pdf3DRenderingMode.BoundingBox;
				}
				else if (mode == "/TransparentBoundingBox")
				{
					value = Pdf3DRenderingMode.TransparentBoundingBox;
				}
				else if (mode == "/TransparentBoundingBoxOutline")
				{
					value = Pdf3DRenderingMode.TransparentBoundingBoxOutline;
				}
				else if (mode == "/Wireframe")
				{
					value = Pdf3DRenderingMode.Wireframe;
				}
				else if (mode == "/ShadedWireframe")
				{
					value = Pdf3DRenderingMode.ShadedWireframe;
				}
				else if (mode == "/HiddenWireframe")
				{
					value = Pdf3DRenderingMode.HiddenWireframe;
				}
				else if (mode == "/Vertices")
				{
					value = Pdf3DRenderingMode.Vertices;
				}
				else if (mode == "/ShadedVertices")
				{
					value = Pdf3DRenderingMode.ShadedVertices;
				}
				else if (mode == "/Illustration")
				{
					value = Pdf3DRenderingMode.Illustration;
				}
				else if (mode == "/SolidOutline")
				{
					value = Pdf3DRenderingMode.SolidOutline;
				}
				else if (mode == "/ShadedIllustration")
				{
					value = Pdf3DRenderingMode.ShadedIllustration;
				}

				return value;
			}
			set
			{
				// Relies on each enum member's name matching its PDF name; for example,
				// SolidWireframe becomes /SolidWireframe.
				variableToken[PdfNames.Subtype] = PdfNames.GetMatchingName("/" + value.ToString());
			}
		}

		public double Opacity
		{
			get
			{
				return variableToken.GetKeyValueAsNumber("/O", 0.5);
			}
			set
			{
				// Clamps to 0 to 1, so 1.5 is stored as 1.
				if (value < 0)
				{
					value = 0;
				}

				if (value > 1)
				{
					value = 1;
				}

				variableToken[PdfNames.O] = new PdfCosNumber(value);
			}
		}

		public double CreaseValue
		{
			get
			{
				return variableToken.GetKeyValueAsNumber("/CV", 45);
			}
			set
			{
				// Clamps to 0 to 360; the getter's default of 45 matches the value the constructor
				// writes.
				if (value < 0)
				{
					value = 0;
				}

				if (value > 360)
				{
					value = 360;
				}

				variableToken[PdfNames.CV] = new PdfCosNumber(value);
			}
		}

	}

}
