/*
 * Wraps a 3D stream object: a U3D or PRC payload in a PDF stream, together with its /VA view list,
 * default view, animation and instantiate script. The public constructor makes a new stream of
 * type 3D and subtype U3D with an empty view array. The internal constructor wraps an existing
 * stream, creating /VA if it is absent and loading /AN into an animation. Views is built over the
 * same array object placed in /VA. DefaultView, DefaultViewIndex and DefaultViewName all write
 * /DV, so each setter replaces whatever the others stored.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{

	public class Pdf3DStream
	{
		private PdfCosDictionary variableToken;
		private PdfJavaScriptBlock rootSession;
		private Pdf3DViewCollection userDataLength;
		private Pdf3DView propStoreMap;
		private Pdf3DAnimation generatorAvailable;

		public Pdf3DStream()
		{
			variableToken = new PdfCosStream();

			variableToken[PdfNames.Type] = PdfNames._3D;
			variableToken[PdfNames.Subtype] = PdfNames.U3D;

			PdfCosArray views = new PdfCosArray();

			variableToken[PdfNames.VA] = views;

			userDataLength = new Pdf3DViewCollection(views);
		}

		internal Pdf3DStream(PdfCosDictionary variableToken)
		{
			this.variableToken = variableToken;

			PdfCosArray views = variableToken[PdfNames.VA] as PdfCosArray;

			if (views == null)
			{
				views = new PdfCosArray();

				variableToken[PdfNames.VA] = views;
			}

			userDataLength = new Pdf3DViewCollection(views);

			// OnInstantiate and DefaultView are not read from the dictionary here; they return
			// only what was set through this instance.
			PdfCosDictionary generator = variableToken[PdfNames.AN] as PdfCosDictionary;

			if (generator != null)
			{
				generatorAvailable = new Pdf3DAnimation(generator);
			}
		}

		internal PdfCosDictionary DisposeSymbol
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

		public Pdf3DStreamFormat Format
		{
			get
			{
				Pdf3DStreamFormat format = Pdf3DStreamFormat.Unknown;

				// A missing /Subtype gives an empty string, which falls through to Unknown.
				string subtype = variableToken.GetKeyValueAsString(PdfNames.Subtype, "");

				if (subtype == "/U3D")
				{
					format = Pdf3DStreamFormat.U3D;
				}
				else if (subtype == "/PRC")
				{
					format = Pdf3DStreamFormat.PRC;
				}

				return format;
			}
			set
			{
				if (value == Pdf3DStreamFormat.U3D)
				{
					variableToken[PdfNames.Subtype] = new PdfCosName("/U3D");
				}
				else if (value == Pdf3DStreamFormat.PRC)
				{
					variableToken[PdfNames.Subtype] = new PdfCosName("/PRC");
				}
				else
				{
					// Unknown cannot be written back.
					throw new ArgumentException("Type must be U3D or PRC.");
				}
			}
		}

		public byte[] Content
		{
			get
			{
				// Returns the decoded bytes, so content that was written compressed comes back
				// uncompressed.
				return ((variableToken as PdfCosStream).DecodedStream as PdfBlockStream).ToArray();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Content", "Content canot be null.");
				}

				(variableToken as PdfCosStream).InternalStream = PdfStreamFilters.Compress(new MemoryStream(value));

				// The filter entry must match the Flate compression just applied so that readers
				// decode the data.
				variableToken[PdfNames.Filter] = PdfNames.FlateDecode;
			}
		}

		public PdfJavaScriptBlock OnInstantiate
		{
			get
			{
				return rootSession;
			}
			set
			{
				rootSession = value;

				if (rootSession != null)
				{
					// Only the JavaScript dictionary held under /JS of the block is stored; the
					// block object itself is kept only in this instance.
					PdfCosDictionary js = rootSession.BatchBuildMenu[PdfNames.JS] as PdfCosDictionary;

					variableToken[PdfNames.OnInstantiate] = js;
				}
				else
				{
					variableToken[PdfNames.OnInstantiate] = null;
				}
			}
		}

		public Pdf3DViewCollection Views
		{
			get
			{
				return userDataLength;
			}
		}

		public Pdf3DView DefaultView
		{
			get
			{
				return propStoreMap;
			}
			set
			{
				propStoreMap = value;

				if (propStoreMap != null)
				{
					variableToken[PdfNames.DV] = propStoreMap.ViewDictionary;
				}
				else
				{
					variableToken[PdfNames.DV] = null;
				}
			}
		}

		public int DefaultViewIndex
		{
			get
			{
				// -1 is the default passed for when /DV yields no number.
				return variableToken.GetKeyValueAsInt("/DV", -1);
			}
			set
			{
				variableToken[PdfNames.DV] = new PdfCosNumber(value);
			}
		}

		public string DefaultViewName
		{
			get
			{
				return variableToken.GetKeyValueAsString("/DV", null);
			}
			set
			{
				if (value != null)
				{
					variableToken[PdfNames.DV] = new PdfCosString(value);
				}
				else
				{
					variableToken[PdfNames.DV] = null;
				}
			}
		}

		public Pdf3DAnimation Animation
		{
			get
			{
				return generatorAvailable;
			}
			set
			{
				generatorAvailable = value;

				if (generatorAvailable != null)
				{
					variableToken[PdfNames.AN] = generatorAvailable.DisconnectSelection;
				}
				else
				{
					variableToken[PdfNames.AN] = null;
				}
			}
		}

	}

}
