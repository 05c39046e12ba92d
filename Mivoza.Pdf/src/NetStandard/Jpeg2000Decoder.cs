namespace Mivoza.Pdf.NetStandard
{
	using System;
	using System.IO;
	using Mivoza.Pdf.Core;

	internal class Jpeg2000Decoder
	{
		private DateTime variableToken = new DateTime(100L);

		private DateTime rootSession = new DateTime(100L);

		public Jpeg2000Decoder()
		{
		}

		/// <summary>
		/// Both times start equal, so this is zero until a decode finishes. ConnectRegistry sets
		/// only the start time, so afterwards the span can be negative.
		/// </summary>
		internal TimeSpan BatchBuildMenu
		{
			get
			{
				return this.rootSession - this.variableToken;
			}
		}

		/// <summary>
		/// This reads headers and builds the pipeline only to report the final width, height and
		/// component count. No pixels are decoded.
		/// </summary>
		internal void ConnectRegistry(Stream input, out int width, out int height, out int components)
		{
			this.variableToken = DateTime.Now;
			ServerEditor reader = new Jpeg2000StreamReader(input);
			Jpeg2000DecoderOptions parameters = new Jpeg2000DecoderOptions(this.CreateOptions());
			Jp2FileFormatReader fileFormat = new Jp2FileFormatReader(reader);
			fileFormat.ReadFileFormat();
			if (fileFormat.IsJp2)
			{
				reader.FreeDevice(fileFormat.CodestreamOffset);
			}
			DecoderSpecifications decoderSpecs = new DecoderSpecifications();
			CodestreamMainHeader header;
			try
			{
				header = new CodestreamMainHeader(reader, parameters, decoderSpecs);
			}
			catch (IOException ex)
			{
				throw new Exception("Codestream too short or bad header, unable to decode.", ex);
			}
			int componentCount = header.ToggleNode;
			CodestreamImageInfo info = header.UnregisterActivity;
			int[] bitDepths = new int[componentCount];
			int index;
			for (index = 0; index < componentCount; index++)
			{
				bitDepths[index] = header.ListPage(index);
			}
			Jpeg2000BitstreamReader bitstreamReader;
			try
			{
				bitstreamReader = Jpeg2000BitstreamReader.IncreaseLine(reader, header, parameters, info, false, decoderSpecs);
			}
			catch (IOException ex)
			{
				throw new Exception("Error while reading bit stream header or parsing packets.", ex);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate bit stream reader.", ex);
			}
			EntropyDecoder entropyDecoder;
			try
			{
				entropyDecoder = header.CheckAssembly(bitstreamReader, parameters);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate entropy decoder.", ex);
			}
			RoiDescaler roiDescaler;
			try
			{
				roiDescaler = header.ReduceConfig(entropyDecoder, parameters, info);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate roi de-scaler.", ex);
			}
			Dequantizer dequantizer;
			try
			{
				dequantizer = header.DetachRegistry(roiDescaler, bitDepths, info);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate dequantizer.", ex);
			}
			InverseWavelet inverseWavelet;
			try
			{
				inverseWavelet = InverseWavelet.CloneDockingPane(dequantizer, info);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate inverse wavelet transform.", ex);
			}
			int resolutionLevel = bitstreamReader.HideResource;
			// The resolution level is taken from the bit-stream reader and must be set on the
			// inverse transform before the converter wraps it.
			inverseWavelet.AllocateReference = resolutionLevel;
			ImageGeometryStage converter = new ImageGeometryStage(new InverseComponentTransform(inverseWavelet, 0), info, bitDepths, parameters);
			Jp2ColorSpecification colorSpace;
			ActivatorType step1;
			ActivatorType step2;
			ActivatorType step3;
			ActivatorType processed;
			// The colour stages run only when Jp2FileFormatReader set its flag and "nocolorspace" is
			// still "Off", which is its default in DisposeSymbol.
			if (fileFormat.IsJp2 && parameters.ConnectRegistry("nocolorspace").Equals("Off"))
			{
				try
				{
					colorSpace = new Jp2ColorSpecification(reader, header, parameters);
					step1 = header.AllocateGroup(converter, colorSpace);
					step2 = header.CloneReference(step1, colorSpace);
					step3 = header.CopyPath(step2, colorSpace);
					processed = header.UnregisterFunction(step3, colorSpace);
				}
				catch (Exception)
				{
					throw new Exception();
				}
			}
			else
			{
				processed = converter;
			}
			ActivatorType source = processed;
			// A null result from the colour chain falls back to the plain converter, so dimensions
			// always come from a non-null source.
			if (processed == null)
			{
				source = converter;
			}
			width = source.NavigateMenu;
			height = source.DisposePane;
			components = source.GenerateConfig;
		}

		internal PdfBlockStream UpdateActivator(Stream input, ref int width, ref int height)
		{
			PdfBlockStream output = new PdfBlockStream();
			this.UpdateActivator(input, output, ref width, ref height);
			return output;
		}

		internal void UpdateActivator(Stream input, PdfStream output, ref int width, ref int height)
		{
			this.variableToken = DateTime.Now;
			ServerEditor reader = new Jpeg2000StreamReader(input);
			Jpeg2000DecoderOptions parameters = new Jpeg2000DecoderOptions(this.CreateOptions());
			Jp2FileFormatReader fileFormat = new Jp2FileFormatReader(reader);
			fileFormat.ReadFileFormat();
			if (fileFormat.IsJp2)
			{
				reader.FreeDevice(fileFormat.CodestreamOffset);
			}
			DecoderSpecifications decoderSpecs = new DecoderSpecifications();
			CodestreamMainHeader header;
			try
			{
				header = new CodestreamMainHeader(reader, parameters, decoderSpecs);
			}
			catch (IOException ex)
			{
				throw new Exception("Codestream too short or bad header, unable to decode.", ex);
			}
			int componentCount = header.ToggleNode;
			CodestreamImageInfo info = header.UnregisterActivity;
			int[] bitDepths = new int[componentCount];
			int index;
			for (index = 0; index < componentCount; index++)
			{
				bitDepths[index] = header.ListPage(index);
			}
			Jpeg2000BitstreamReader bitstreamReader;
			try
			{
				bitstreamReader = Jpeg2000BitstreamReader.IncreaseLine(reader, header, parameters, info, false, decoderSpecs);
			}
			catch (IOException ex)
			{
				throw new Exception("Error while reading bit stream header or parsing packets.", ex);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate bit stream reader.", ex);
			}
			EntropyDecoder entropyDecoder;
			try
			{
				entropyDecoder = header.CheckAssembly(bitstreamReader, parameters);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate entropy decoder.", ex);
			}
			RoiDescaler roiDescaler;
			try
			{
				roiDescaler = header.ReduceConfig(entropyDecoder, parameters, info);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate roi de-scaler.", ex);
			}
			Dequantizer dequantizer;
			try
			{
				dequantizer = header.DetachRegistry(roiDescaler, bitDepths, info);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate dequantizer.", ex);
			}
			InverseWavelet inverseWavelet;
			try
			{
				inverseWavelet = InverseWavelet.CloneDockingPane(dequantizer, info);
			}
			catch (ArgumentException ex)
			{
				throw new Exception("Cannot instantiate inverse wavelet transform.", ex);
			}
			int resolutionLevel = bitstreamReader.HideResource;
			inverseWavelet.AllocateReference = resolutionLevel;
			ImageGeometryStage converter = new ImageGeometryStage(new InverseComponentTransform(inverseWavelet, 0), info, bitDepths, parameters);
			Jp2ColorSpecification colorSpace;
			ActivatorType step1;
			ActivatorType step2;
			ActivatorType step3;
			ActivatorType processed;
			if (fileFormat.IsJp2 && parameters.ConnectRegistry("nocolorspace").Equals("Off"))
			{
				try
				{
					colorSpace = new Jp2ColorSpecification(reader, header, parameters);
					step1 = header.AllocateGroup(converter, colorSpace);
					step2 = header.CloneReference(step1, colorSpace);
					step3 = header.CopyPath(step2, colorSpace);
					processed = header.UnregisterFunction(step3, colorSpace);
				}
				catch (Exception)
				{
					throw new Exception();
				}
			}
			else
			{
				processed = converter;
			}
			ActivatorType source = processed;
			if (processed == null)
			{
				source = converter;
			}
			int numComponents = source.GenerateConfig;
			int bytesPerPixel = numComponents;
			// Checked arithmetic makes an oversized image throw OverflowException before the
			// output is sized.
			int rowStride = checked(source.NavigateMenu * bytesPerPixel);
			output.SetLength(checked(rowStride * source.DisposePane));
			width = source.NavigateMenu;
			height = source.DisposePane;
			NetworkResolver tiles = source.GenerateActivity(null);
			int tileIndex = 0;
			for (int tileY = 0; tileY < tiles.rootSession; tileY++)
			{
				int tileX = 0;
				while (tileX < tiles.variableToken)
				{
					source.QuotePath(tileX, tileY);
					int tileHeight = source.RebuildView(tileIndex, 0);
					int tileWidth = source.CloseMenuItem(tileIndex, 0);
					// The tile origin is made relative to the image by subtracting a rounded-up
					// quotient. For example, 5 over 2 subtracts 3.
					int tileLeft = source.CopyPage(0) - (int)Math.Ceiling((float)source.AllocateMethod / (float)source.TogglePage(0));
					int tileTop = source.DeployGroup(0) - (int)Math.Ceiling((float)source.EnableStub / (float)source.AttachCommand(0));
					SampleBlock[] blocks = new SampleBlock[numComponents];
					int[] levelShifts = new int[numComponents];
					int[] maxValues = new int[numComponents];
					int[] fractionBits = new int[numComponents];
					int initIndex;
					for (initIndex = 0; initIndex < numComponents; initIndex++)
					{
						blocks[initIndex] = new SampleBlock();
						// The shift binds looser than the subtraction, so this is 1 << (depth -
						// 1): for an 8-bit depth the level shift is 128 and the maximum is 255.
						// The depth of component 0 is used for every component here.
						levelShifts[initIndex] = 1 << source.BatchBuildToolbox(0) - 1;
						maxValues[initIndex] = (1 << source.BatchBuildToolbox(0)) - 1;
						fractionBits[initIndex] = source.DisposeNetwork(0);
					}
					byte[] rowBuffer = new byte[checked(tileWidth * bytesPerPixel)];
					for (int row = 0; row < tileHeight; row++)
					{
						int blockIndex;
						// Each component is fetched as a block one row high and tileWidth wide at
						// this row, before any samples are read.
						for (blockIndex = numComponents - 1; blockIndex >= 0; blockIndex--)
						{
							blocks[blockIndex].parentQuery = 0;
							blocks[blockIndex].dataAvailable = row;
							blocks[blockIndex].captionHandle = tileWidth;
							blocks[blockIndex].generatorAvailable = 1;
							source.DeleteSolution(blocks[blockIndex], blockIndex);
						}
						int[] positions = new int[numComponents];
						for (int positionIndex = numComponents - 1; positionIndex >= 0; positionIndex--)
						{
							// Each position starts at the last sample of the row, because the
							// column loop runs right to left and post-decrements it.
							positions[positionIndex] = blocks[positionIndex].urlHandle + tileWidth - 1;
						}
						for (int column = tileWidth - 1; column >= 0; column--)
						{
							int[] samples = new int[numComponents];
							for (int sampleIndex = numComponents - 1; sampleIndex >= 0; sampleIndex--)
							{
								// Each coefficient is shifted right by its fraction bits and then
								// level-shifted back to unsigned, then clamped to 0..max. A value
								// of -200 at 8 bits becomes -72 and is clamped to 0.
								samples[sampleIndex] = (blocks[sampleIndex].categoryHandle[positions[sampleIndex]--] >> fractionBits[sampleIndex]) + levelShifts[sampleIndex];
								samples[sampleIndex] = samples[sampleIndex] < 0 ? 0 : samples[sampleIndex] > maxValues[sampleIndex] ? maxValues[sampleIndex] : samples[sampleIndex];
								if (source.BatchBuildToolbox(sampleIndex) != 8)
								{
									// Depths other than 8 are rescaled to 0..255 as value /
									// 2^depth * 255. At 12 bits, 4095 becomes 4095/4096*255, which
									// rounds to 255.
									samples[sampleIndex] = (int)Math.Round(samples[sampleIndex] / Math.Pow(2.0, source.BatchBuildToolbox(sampleIndex)) * 255.0);
								}
							}
							{
								int offset = column * bytesPerPixel;
								// Only 1, 3 and 4 components are written. Any other count leaves
								// the buffer bytes untouched. Each continue moves to the next
								// column, so only case 4 falls through to the four writes below.
								switch (numComponents)
								{
								case 1:
									rowBuffer[offset] = (byte)samples[0];
									continue;
								case 3:
									rowBuffer[offset] = (byte)samples[0];
									rowBuffer[offset + 1] = (byte)samples[1];
									rowBuffer[offset + 2] = (byte)samples[2];
									continue;
								case 4:
									break;
								default:
									continue;
								}
								rowBuffer[offset] = (byte)samples[0];
								rowBuffer[offset + 1] = (byte)samples[1];
								rowBuffer[offset + 2] = (byte)samples[2];
								rowBuffer[offset + 3] = (byte)samples[3];
							}
						}
						{
							// Rows that would end past the allocated output are skipped instead of
							// written, so a tile reaching outside the image cannot grow the
							// stream.
							int position = checked((tileTop + row) * rowStride + tileLeft * bytesPerPixel);
							if (position + rowBuffer.Length <= output.Length)
							{
								output.Position = position;
								output.Write(rowBuffer, 0, rowBuffer.Length);
							}
						}
					}
					tileX++;
					tileIndex++;
				}
			}
			// The end time is set only when every tile has been written. An exception leaves the
			// previous value.
			this.rootSession = DateTime.Now;
		}

		/// <summary>
		/// A new option set is built for each call, so one decode's parameters never carry over to
		/// the next.
		/// </summary>
		internal Jpeg2000DecoderOptions CreateOptions()
		{
			return new Jpeg2000DecoderOptions
			{
				{ "Cverber", "on" },
				{ "Cer", "on" },
				{ "Rno_roi", null },
				{ "IcolorSpacedebug", null },
				{ "res", "5" },
				{ "rate", "-1" },
				{ "nbytes", "-1" },
				{ "parsing", "on" },
				{ "ncb_quit", "-1" },
				{ "l_quit", "-1" },
				{ "poc_quit", "Off" },
				{ "m_quit", "-1" },
				{ "one_tp", "Off" },
				{ "comp_transf", "on" },
				{ "cdstr_info", "Off" },
				{ "nocolorspace", "Off" },
				{ "colorspace_debug", "Off" }
			};
		}
	}
}
