/*
 * Wraps a 3D projection dictionary, turning its name-valued keys into enums and its numeric keys
 * into doubles that are clamped on write. A new instance starts as perspective with automatic
 * near/far clipping and a 90 field of view, while the internal constructor wraps an existing
 * dictionary instead. Every property reads and writes the dictionary directly and holds no other
 * state. Scaling depends on Type, so the order in which those two are set matters.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{

	public class Pdf3DProjection
	{
		private PdfCosDictionary variableToken;

		public Pdf3DProjection()
		{
			variableToken = new PdfCosDictionaryContainer();

			variableToken[PdfNames.Subtype] = new PdfCosString("/P");

			variableToken[PdfNames.CS] = new PdfCosString("/ANF");
			variableToken[PdfNames.FOV] = new PdfCosNumber(90);
		}

		internal Pdf3DProjection(PdfCosDictionary variableToken)
		{
			this.variableToken = variableToken;
		}

		internal PdfCosDictionary DisconnectSelection
		{
			get
			{
				return variableToken;
			}
		}

		public Pdf3DProjectionType Type
		{
			get
			{
				// A missing /Subtype reads as orthographic; any value other than /O, including /P,
				// reads as perspective.
				string subtype = variableToken.GetKeyValueAsString("/Subtype", "/O");

				if (subtype == "/O")
				{
					return Pdf3DProjectionType.Orthographic;
				}
				else
				{
					return Pdf3DProjectionType.Perspective;
				}
			}
			set
			{
				string subtype = value == Pdf3DProjectionType.Orthographic ? "/O" : "/P";

				variableToken[PdfNames.Subtype] = new PdfCosString(subtype);
			}
		}

		public Pdf3DProjectionClippingStyle ClippingStyle
		{
			get
			{
				// A missing /CS counts as automatic, and any other value counts as explicit.
				string cs = variableToken.GetKeyValueAsString("/CS", "/ANF");

				if (cs == "/ANF")
				{
					return Pdf3DProjectionClippingStyle.AutomaticNearFar;
				}
				else
				{
					return Pdf3DProjectionClippingStyle.ExplicitNearFar;
				}
			}
			set
			{
				string cs = value == Pdf3DProjectionClippingStyle.AutomaticNearFar ? "/ANF" : "/XNF";

				variableToken[PdfNames.CS] = new PdfCosString(cs);
			}
		}

		public double FarClippingDistance
		{
			get
			{
				return variableToken.GetKeyValueAsNumber("/F", 0);
			}
			set
			{
				variableToken[PdfNames.F] = new PdfCosNumber(value);
			}
		}

		public double NearClippingDistance
		{
			get
			{
				return variableToken.GetKeyValueAsNumber("/N", 0);
			}
			set
			{
				variableToken[PdfNames.N] = new PdfCosNumber(value);
			}
		}

		public double FieldOfView
		{
			get
			{
				// The read default of 0 applies only to dictionaries without /FOV, since the
				// public constructor writes 90.
				return variableToken.GetKeyValueAsNumber("/FOV", 0);
			}
			set
			{
				// Clamps to 0 to 180; for example, 200 is stored as 180 and -5 as 0.
				if (value > 180)
				{
					value = 180;
				}

				if (value < 0)
				{
					value = 0;
				}

				variableToken[PdfNames.FOV] = new PdfCosNumber(value);
			}
		}

		public double Scaling
		{
			get
			{
				// Orthographic and perspective scales live under separate keys (/OS and /PS),
				// chosen by the current Type.
				if (Type == Pdf3DProjectionType.Orthographic)
				{
					return variableToken.GetKeyValueAsNumber("/OS", 0);
				}
				else
				{
					return variableToken.GetKeyValueAsNumber("/PS", 0);
				}
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}

				// Set Type before Scaling: changing Type afterwards leaves the value under the old
				// key, and the getter then reads the other one.
				if (Type == Pdf3DProjectionType.Orthographic)
				{
					variableToken[PdfNames.OS] = new PdfCosNumber(value);
				}
				else
				{
					variableToken[PdfNames.PS] = new PdfCosNumber(value);
				}
			}
		}

		public Pdf3DProjectionOrthoScaleStrategy OrthoScaleStrategy
		{
			get
			{
				Pdf3DProjectionOrthoScaleStrategy os = Pdf3DProjectionOrthoScaleStrategy.Absolute;

				// A missing /OB or any unrecognized value reads as Absolute.
				string ob = variableToken.GetKeyValueAsString("/OB", "");

				if (ob == "/W")
				{
					os = Pdf3DProjectionOrthoScaleStrategy.Width;
				}
				else if (ob == "/H")
				{
					os = Pdf3DProjectionOrthoScaleStrategy.Height;
				}
				else if (ob == "/Min")
				{
					os = Pdf3DProjectionOrthoScaleStrategy.Min;
				}
				else if (ob == "/Max")
				{
					os = Pdf3DProjectionOrthoScaleStrategy.Max;
				}

				return os;
			}
			set
			{
				string os = "/Absolute";

				switch (value)
				{
					case Pdf3DProjectionOrthoScaleStrategy.Width:
						os = "/W";
						break;

					case Pdf3DProjectionOrthoScaleStrategy.Height:
						os = "/H";
						break;

					case Pdf3DProjectionOrthoScaleStrategy.Min:
						os = "/Min";
						break;

					case Pdf3DProjectionOrthoScaleStrategy.Max:
						os = "/Max";
						break;
				}

				variableToken[PdfNames.OB] = PdfNames.GetMatchingName(os);
			}
		}

	}

}
