using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Represents a Sample function.
	/// </summary>
	public class PdfSampleFunction : PdfFunction
	{
		internal PdfSampleFunction(PdfCosDictionary cosDictionary)
			:base(cosDictionary)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSampleFunction"/> class.
		/// </summary>
		public PdfSampleFunction()
		{
			_cosDictionary[PdfNames.FunctionType] = new PdfCosNumber(0);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSampleFunction"/> class.
		/// </summary>
		/// <param name="size">An array of integers, one per input value, specifying the number of samples in each input dimension of the sample table.</param>
		/// <param name="bitsPerSample">The number of bits used to represent each sample.</param>
		/// <param name="interpolationMode">The order of interpolation </param>
		/// <param name="encode">An array of numbers specifying the linear mapping of sample argument values onto the domain of the function's sample table. Default value: [0 (Size0 – 1) 0 (Size1 – 1) …].</param>
		/// <param name="decode">An array of numbers specifying the linear mapping of sample values into the range appropriate for the function's output values. Default value: same as the value of Range.</param>
		/// <param name="samples">A byte array of sample values.</param>
		public PdfSampleFunction(int[] size, int bitsPerSample, PdfFunctionInterpolationMode interpolationMode, double[] encode, double[] decode, byte[] samples)
			: this()
		{
			Size = size;
			BitsPerSample = bitsPerSample;
			InterpolationMode = interpolationMode;
			Encode = encode;
			Decode = decode;
			Samples = samples;
		}

		/// <summary>
		/// Gets or sets byte array representing sampled values.
		/// throws <see cref="ArgumentNullException">ArgumnetNullException</see> when set with null value.
		/// </summary>
		public byte[] Samples
		{
			get
			{
				PdfCosStream sampleStream = _cosDictionary as PdfCosStream;

				return sampleStream.Stream;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException(nameof(Samples));

				PdfCosStream sampleStream = _cosDictionary as PdfCosStream;

				sampleStream.Stream = value;
			}
		}

		/// <summary>
		/// Gets or sets array of integers, one per input value, specifying the number of samples in each input dimension of the sampled table.
		/// throws <see cref="ArgumentNullException">ArgumnetNullException</see> when set with null value.
		/// </summary>
		public int[] Size
		{
			get
			{
				int[] size = null;

				PdfCosArray sizeArray = _cosDictionary[PdfNames.Size] as PdfCosArray;

				if (sizeArray != null)
					size = sizeArray.ToIntArray();

				return size;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException(nameof(Size));

				_cosDictionary[PdfNames.Size] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets array of numbers specifying the linear mapping of sample argument values onto the domain of the function's sample table.
		/// Set value to null to reset to default value: [0 (Size0 – 1) 0 (Size1 – 1) …].
		/// </summary>
		public double[] Encode
		{
			get
			{
				double[] encode = null;

				PdfCosArray encodeArray = _cosDictionary[PdfNames.Encode] as PdfCosArray;

				if (encodeArray != null)
					encode = encodeArray.ToDoubleArray();

				return encode;
			}
			set
			{
				if (value != null)
				{
					_cosDictionary[PdfNames.Encode] = new PdfCosArray(value);
				}
				else
				{
					_cosDictionary[PdfNames.Encode] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets array of numbers specifying the linear mapping of sample values into the range appropriate for the function's output values.
		/// Set value to null to reset to default value: same as the value of Range.
		/// </summary>
		public double[] Decode
		{
			get
			{
				double[] decode = null;

				PdfCosArray decodeArray = _cosDictionary[PdfNames.Decode] as PdfCosArray;

				if (decodeArray != null)
					decode = decodeArray.ToDoubleArray();

				return decode;
			}
			set
			{
				if (value != null)
				{
					_cosDictionary[PdfNames.Decode] = new PdfCosArray(value);
				}
				else
				{
					_cosDictionary[PdfNames.Decode] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of bits used to represent each sample.
		/// Valid values are 1, 2, 4, 8, 12, 16, 24, 32.
		/// </summary>
		public int BitsPerSample
		{
			get
			{
				return _cosDictionary.GetKeyValueAsInt("/BitsPerSample", 0);
			}
			set
			{
				_cosDictionary[PdfNames.BitsPerSample] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the order of interpolation between samples.
		/// </summary>
		public PdfFunctionInterpolationMode InterpolationMode
		{
			get
			{
				return (PdfFunctionInterpolationMode)_cosDictionary.GetKeyValueAsInt("/Order", 1);
			}
			set
			{
				_cosDictionary[PdfNames.Order] = new PdfCosNumber((int)value);
			}
		}

		/// <summary>
		/// Calculates function's result.
		/// </summary>
		/// <param name="input">Input values array.</param>
		/// <returns>Calculation result.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{
			if (_samplesArray == null) GetSamplesInMemory();

			int[] N = new int[32];
			int[] upperI = new int[32];
			int[] multiplier = new int[32];
			double[] dist = new double[32];

			int[] size = Size;
			int m = InputCount;
			int n = FunctionOutputCount;

			double[] output = new double[n];

			double[] domain = Domain;
			double[] range = Range;

			double[] encode = Encode;
			if (encode == null)
			{
				encode = new double[2 * m];

				for (int i = 0; i < m; i++)
				{
					encode[2 * i] = 0;
					encode[2 * i + 1] = size[i] - 1;
				}
			}

			double[] decode = Decode;

			if (decode == null)
			{
				decode = new double[2 * n];

				for (int i = 0; i < n; i++)
				{
					decode[2 * i] = range[2 * i];
					decode[2 * i + 1] = range[2 * i + 1];
				}
			}

			for (int i = 0; i < m; i++)
			{
				double clipped = input[i] > domain[2 * i + 1] ? domain[2 * i + 1] : (input[i] < domain[2 * i] ? domain[2 * i] : input[i]);
				double encoded = MathExtensions.EncodeValue(clipped, domain[2 * i], domain[2 * i + 1], encode[2 * i], encode[2 * i + 1]);

				encoded = encoded > (size[i] - 1) ? (size[i] - 1) : (encoded < 0 ? 0 : encoded);

				N[i] = (int)Math.Floor(encoded);
				upperI[i] = (int)Math.Ceiling(encoded);
				dist[i] = (encoded - N[i]);
			}


			multiplier[0] = n;

			for (int i = 1; i < m; i++)
			{
				multiplier[i] = multiplier[i - 1] * size[i - 1];
			}

			for (int k = 0; k < n; k++)
			{
				if (m == 1)
				{
					double sample0 = _samplesArray[N[0] * n + k];
					var sample1 = _samplesArray[upperI[0] * n + k];
					double interpolated = sample0 + (sample1 - sample0) * dist[0];
					output[k] = MathExtensions.EncodeValue(interpolated, 0, 1, decode[2 * k], decode[2 * k + 1]);

					output[k] = output[k] > range[2 * k + 1] ? range[2 * k + 1] : (output[k] < range[2 * k] ? range[2 * k] : output[k]);
				}
				else if (m == 2)
				{
					int multiplier0 = n;
					int multiplier1 = multiplier0 * size[0];

					double sample00 = _samplesArray[N[0] * multiplier0 + N[1] * multiplier1 + k];
					var sample10 = _samplesArray[upperI[0] * multiplier0 + N[1] * multiplier1 + k];
					var sample01 = _samplesArray[N[0] * multiplier0 + upperI[1] * multiplier1 + k];
					var sample11 = _samplesArray[upperI[0] * multiplier0 + upperI[1] * multiplier1 + k];

					var interpolated0 = sample00 + (sample10 - sample00) * dist[0];
					var interpolated1 = sample01 + (sample11 - sample01) * dist[0];
					var interpolated = interpolated0 + (interpolated1 - interpolated0) * dist[1];
					output[k] = MathExtensions.EncodeValue(interpolated, 0, 1, decode[2 * k], decode[2 * k + 1]);
					output[k] = output[k] > range[2 * k + 1] ? range[2 * k + 1] : (output[k] < range[2 * k] ? range[2 * k] : output[k]);
				}
				else
				{
					double calculatedValue = interpolate(_samplesArray, multiplier, N, upperI, dist, m - 1, k);
					output[k] = MathExtensions.EncodeValue(calculatedValue, 0, 1, decode[2 * k], decode[2 * k + 1]);

					output[k] = output[k] > range[2 * k + 1] ? range[2 * k + 1] : (output[k] < range[2 * k] ? range[2 * k] : output[k]);
				}
			}

			return output;
		}

		private double interpolate(double[] samples, int[] multipliers, int[] n, int[] nUpperIndex, double[] dist, int m, int nextDimension)
		{
			int offset0 = n[m] * multipliers[m] + nextDimension;
			int offset1 = nUpperIndex[m] * multipliers[m] + nextDimension;

			double value0, value1;

			if (m == 0)
			{
				value0 = samples[offset0];
				value1 = samples[offset1];
			}
			else
			{
				value0 = interpolate(samples, multipliers, n, nUpperIndex, dist, m - 1, offset0);
				value1 = interpolate(samples, multipliers, n, nUpperIndex, dist, m - 1, offset1);
			}

			return value0 + (value1 - value0) * dist[m];
		}


		void GetSamplesInMemory()
		{
			int i = 0;
			int sampleCount = BitsPerSample;
			int rank = FunctionOutputCount;
			int arity = InputCount;

			int[] size = Size;

			if (size == null || size.Length < arity)
				throw new System.IO.InvalidDataException("Sample function /Size does not match the function's input count.");

			long sampleTotal = rank;

			for (i = 0; i < arity; i++)
			{
				if (size[i] <= 0)
					throw new System.IO.InvalidDataException("Sample function /Size entries must be positive.");

				sampleTotal *= size[i];

				if (sampleTotal > int.MaxValue)
					throw new System.IO.InvalidDataException("Sample function table is too large.");
			}

			int s = (int)sampleTotal;

			_samplesArray = new double[s];
			int tempValue;
			System.IO.Stream sourceStream = ((PdfCosStream)_cosDictionary).DecodedStream;
			BitStreamReader reader = new BitStreamReader(sourceStream);

			double samples = 0;

			for (i = 0; i < s; i++)
			{

				switch (sampleCount)
				{
					case 1:
						samples = reader.ReadBits(1);
						break;
					case 2:
						samples = reader.ReadBits(2) / 3D;
						break;
					case 4:
						samples = reader.ReadBits(4) / 15D;
						break;
					case 8:
						samples = (double)sourceStream.ReadByte() / 255;
						break;
					case 12:
						samples = (double)reader.ReadBits(12) / 4095;
						break;
					case 16:
						tempValue = sourceStream.ReadByte() << 8 | sourceStream.ReadByte();
						samples = (double)tempValue / 65535;
						break;
					case 24:
						tempValue = sourceStream.ReadByte() << 16 | sourceStream.ReadByte() << 8 | sourceStream.ReadByte();
						samples = (double)tempValue / 16777215;
						break;
					case 32:
						long tempValue2 = (uint)(sourceStream.ReadByte() << 24 | sourceStream.ReadByte() << 16 | sourceStream.ReadByte() << 8 | sourceStream.ReadByte());
						samples = tempValue2 / (double)(0xFFFFFFFF);
						break;
				}

				_samplesArray[i] = samples;
			}
		}

		double[] _samplesArray;

		internal override void ConvertToGray(PdfColorSpace parentColorSpace)
		{
			if (parentColorSpace.Type == PdfColorSpaceType.Rgb)
			{
				double[] range = Range;

				if (range.Length == 6)
				{
					double[] yRange = new double[2];

					yRange[0] = 0.2126 * range[0] + 0.7152 * range[2] + 0.0722 * range[4];
					yRange[1] = 0.2126 * range[1] + 0.7152 * range[3] + 0.0722 * range[5];

					double[] decode = Decode;

					double[] yDecode = null;

					if (decode != null && decode.Length == 6)
					{
						yDecode = new double[2];

						yDecode[0] = 0.2126 * decode[0] + 0.7152 * decode[2] + 0.0722 * decode[4];
						yDecode[1] = 0.2126 * decode[1] + 0.7152 * decode[3] + 0.0722 * decode[5];
					}

					int[] sizes = Size;
					int size = 1;

					for (int j = 0; j < sizes.Length; j++)
						size *= sizes[j];

					byte[] ySamples = null;
					byte[] rgbSamples = Samples;

					if (BitsPerSample == 8)
					{
						ySamples = new byte[size];

						for (int i = 0; i < size; i++)
						{
							ySamples[i] = (byte)(0.2126 * rgbSamples[3 * i] + 0.7152 * rgbSamples[3 * i + 1] + 0.0722 * rgbSamples[3 * i + 2]);
						}
					}

					if (ySamples != null)
					{
						Samples = ySamples;
						Range = yRange;

						if (yDecode != null)
							Decode = yDecode;
					}
				}
			}
		}
	}
}
