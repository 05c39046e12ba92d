/*
 * Builds the per-output-pixel weight table for resampling one dimension. PublishDevice drives the
 * build: HideOptions allocates the table, then for each output pixel RemoveConfig opens a record.
 * ResolveMemory adds one fixed-point weight per source sample in the window, and FreePlugin
 * corrects the total toward 256. When wrap is set, SortTextFile pads the record and reorders it by
 * source index modulo the window size. Records must be built in index order, because RemoveConfig
 * places each record after the previous one using that record's stored length.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Weight table for resampling one dimension. Records holds count record offsets, one
	/// per output pixel, then the records as [first source index, length, weights...]. Weights are
	/// fixed point, with 256 standing for 1.
	/// </summary>
	internal class ResampleWeights
	{
		
		// Fields
		private int sequence;

		/// <summary>
		/// The number of weights a record is sized for, and the modulus SortTextFile uses.
		/// </summary>
		private int windowSize;

		private int userValue;

		private bool userFlag;

		/// <summary>
		/// Set nonzero by RemoveConfig. The first kept ResolveMemory call for the record uses it to
		/// set the start index, then clears it.
		/// </summary>
		private int startPending;

		private int[] data;

		
		// Properties
		internal int SaveToolbar
		{
			get
			{
				return sequence;
			}
			set
			{
				sequence = value;
			}
		}

		internal int JoinProcess
		{
			get
			{
				return windowSize;
			}
			set
			{
				windowSize = value;
			}
		}

		internal int NavigateMemory
		{
			get
			{
				return userValue;
			}
			set
			{
				userValue = value;
			}
		}

		internal bool InsertGroup
		{
			get
			{
				return userFlag;
			}
			set
			{
				userFlag = value;
			}
		}

		internal int AllocateCommand
		{
			get
			{
				return startPending;
			}
			set
			{
				startPending = value;
			}
		}

		internal int[] Records
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		
		// Methods
		public  ResampleWeights()
		{
		}

		internal static ResampleWeights HideOptions(ResampleFilter filter, int sourceSize, double scaledSize, int count, int userValue, bool userFlag)
		{
			int size;
			if (sourceSize > scaledSize)
			{
				// When shrinking, the window is the filter diameter stretched by the reduction
				// ratio. For example, support 1 with 100 source samples and 30 output gives
				// ceil(2*100/30) = 7, capped at sourceSize. When enlarging, it is 2*support.
				size = (int)Math.Ceiling(2.0 * (double)filter.Support * (double)sourceSize / scaledSize);
				if (size > sourceSize)
				{
					size = sourceSize;
				}
			}
			else
			{
				size = 2 * filter.Support;
			}
			// SaveToolbar starts at -1. RemoveConfig adds 1 per record and PublishDevice adds 1 at
			// the end, so a finished table of count records holds count.
			ResampleWeights clientQueue = new ResampleWeights
			{
				SaveToolbar = -1,
				JoinProcess = size,
				Records = new int[1 + (size + 3) * (count + 1)]
			};
			// Records[0] = count serves both as the count and as the offset of record 0, which
			// starts right after the count offset slots.
			clientQueue.Records[0] = count;
			clientQueue.NavigateMemory = userValue;
			clientQueue.InsertGroup = userFlag;
			return clientQueue;
		}

		internal static void RemoveConfig(ResampleWeights queue, int index)
		{
			ResampleWeights clientQueue = queue;
			int saveToolbar = queue.SaveToolbar;
			clientQueue.SaveToolbar = saveToolbar + 1;
			queue.AllocateCommand = 1;
			int offset;
			// Record 0 starts at offset count. Each later record starts after the previous
			// record's two header entries and its weights, so a record at 4 with length 3 puts the
			// next one at 9.
			if (index == 0)
			{
				offset = queue.Records[0];
			}
			else
			{
				offset = queue.Records[index - 1];
				offset += 2 + queue.Records[offset + 1];
			}
			queue.Records[index] = offset;
			queue.Records[offset] = 0;
			queue.Records[offset + 1] = 0;
		}

		internal static void ResolveMemory(ResampleWeights queue, int index, int sourceIndex, ResampleFilter filter, double offset, double filterScale, double scale, int sourceSize, double scaledSize)
		{
			// Takes the gap between the output pixel centre and the source sample centre in output
			// units, times scale. Scale is 1 when shrinking, and sourceSize/scaledSize when
			// enlarging, which turns the gap into source units.
			double distance = ((double)index - offset + 0.5 - ((double)sourceIndex + 0.5) * scaledSize / (double)sourceSize) * scale;
			if (distance < 0.0)
			{
				distance = 0.0 - distance;
			}
			double weight = filter.Curve(distance) * filterScale;
			// Rounds to fixed point with 256 standing for 1, so 0.375 becomes 96. For negative
			// weights, the cast truncates toward zero.
			int value = (int)(256.0 * weight + 0.5);
			// A weight that rounds to 0 is dropped before the record is touched, so it never
			// widens the span.
			if (value == 0)
			{
				return;
			}
			// Samples outside the source are pinned to the nearest edge with weight 0. They can
			// widen the span to that edge but add nothing.
			if (sourceIndex < 0)
			{
				sourceIndex = 0;
				value = 0;
			}
			else if (sourceIndex >= sourceSize)
			{
				sourceIndex = sourceSize - 1;
				value = 0;
			}
			if (queue.AllocateCommand != 0)
			{
				queue.AllocateCommand = 0;
				int start = queue.Records[index];
				queue.Records[start] = sourceIndex;
				queue.Records[start + 1] = 0;
			}
			int position = queue.Records[index];
			int first = queue.Records[position++];
			int length = queue.Records[position++];
			// If the sample lies left of the span, each pass shifts the weights right one slot,
			// puts a 0 in front and lowers first. This repeats until first reaches sourceIndex.
			while (sourceIndex < first)
			{
				for (int k = length; k > 0; k--)
				{
					queue.data[position + k] = queue.data[position + k - 1];
				}
				queue.data[position] = 0;
				first--;
				length++;
				queue.data[position - 2] = first;
				queue.data[position - 1] = length;
			}
			// If the sample lies past the end, any gap is zero-filled before the value is stored.
			// For example, with first 5, length 2 and sourceIndex 8, the slot for 7 gets 0, the
			// slot for 8 gets the value, and length becomes 4.
			if (sourceIndex - first >= length)
			{
				while (sourceIndex - first >= ++length)
				{
					queue.data[position + length - 1] = 0;
				}
				queue.data[position + sourceIndex - first] = value;
				queue.data[position - 1] = length;
			}
			else
			{
				// If the sample is already covered, its weight is added to what the slot already
				// holds.
				queue.data[position + sourceIndex - first] += value;
			}
		}

		internal static void SortTextFile(ResampleWeights queue, int index, int sourceSize)
		{
			int position = queue.Records[index];
			int first = queue.Records[position++];
			int length = queue.Records[position++];
			int size = queue.JoinProcess;
			// Scratch area just past the window, where the weights are copied before being written
			// back in the new order.
			int temp = position + size;
			for (int i = 0; i < length; i++)
			{
				queue.Records[temp + i] = queue.Records[position + i];
			}
			int shift = 0;
			// A short record is padded with zeros to exactly size weights. If that runs past the
			// last source sample, first moves back, and shift keeps each weight at its own source
			// index modulo size.
			if (length < size)
			{
				Array.Clear(queue.Records, temp + length, size - length);
				length = size;
				if (first + length > sourceSize)
				{
					shift = first + length - sourceSize;
					first = sourceSize - length;
					queue.data[position - 2] = first;
				}
				queue.data[position - 1] = length;
			}
			for (int j = 0; j < length; j++)
			{
				// Worked example: with size 4, sourceSize 8, first 6 and length 2, the record
				// becomes first 4, length 4 and shift 2. Source 6 goes to slot 2, source 7 to slot
				// 3, and zeros go to slots 0 and 1.
				queue.data[position + (first + j + shift) % size] = queue.data[temp + j];
			}
		}

		internal static void FreePlugin(ResampleWeights queue, int index, int count)
		{
			int sum = 0;
			int max = -256;
			int maxPosition = 0;
			int position = queue.Records[index];
			position++;
			int length = queue.Records[position++];
			for (int i = 0; i < length; i++)
			{
				int weight = queue.Records[position++];
				sum += weight;
				// The strict > keeps the earliest of several equal maxima. maxPosition points one
				// past that weight.
				if (weight > max)
				{
					max = weight;
					maxPosition = position;
				}
			}
			// The first and last output pixels keep a total of 256 or less as it is. Every other
			// record, and an edge record above 256, is corrected to sum to 256.
			if ((index == 0 || index == count - 1) && sum <= 256)
			{
				return;
			}
			// The whole correction goes to the largest weight, so 60, 130, 60 (sum 250) becomes
			// 60, 136, 60. If no weight exceeds -256, as in an empty record, maxPosition stays 0
			// and nothing changes.
			if (maxPosition - 1 >= 0)
			{
				queue.Records[maxPosition - 1] += 256 - sum;
			}
		}

		internal static ResampleWeights PublishDevice(int sourceSize, double offset, double scaledSize, ResampleFilter filter, int wrap, int count, int userValue, bool userFlag)
		{
			double filterScale;
			double scale;
			// When shrinking, weights are scaled by scaledSize/sourceSize and support grows by the
			// inverse. When enlarging, weights keep full size and distances are mapped to source
			// units.
			if (scaledSize < (double)sourceSize)
			{
				filterScale = scaledSize / (double)sourceSize;
				scale = 1.0;
			}
			else
			{
				filterScale = 1.0;
				scale = (double)sourceSize / scaledSize;
			}
			double support = (double)filter.Support / filterScale;
			ResampleWeights clientQueue = HideOptions(filter, sourceSize, scaledSize, count, userValue, userFlag);
			if (clientQueue == null)
			{
				return null;
			}
			for (int i = 0; i < count; i++)
			{
				// This is the source-space centre of output pixel i. For example, with Triangle,
				// 100 to 50, offset 0 and i = 0: the centre is 0.5, support is 2, and the window
				// is -1..2. The weights come out as 0 for the pinned -1, then 96, 96 and 32.
				// FreePlugin leaves them as they are, since i = 0 and the sum 224 is at most 256.
				double center = ((double)i - offset + 0.5) * (double)sourceSize / scaledSize - 0.5;
				int first = (int)Math.Ceiling(center - support);
				int last = (int)Math.Floor(center + support);
				RemoveConfig(clientQueue, i);
				while (first <= last)
				{
					ResolveMemory(clientQueue, i, first, filter, offset, filterScale, scale, sourceSize, scaledSize);
					first++;
				}
				// Normalizes before the optional reorder. SortTextFile may raise the stored
				// length, and the next RemoveConfig uses that length to place record i + 1.
				FreePlugin(clientQueue, i, count);
				if (wrap != 0)
				{
					SortTextFile(clientQueue, i, sourceSize);
				}
			}
			ResampleWeights clientQueue2 = clientQueue;
			int saveToolbar = clientQueue.SaveToolbar;
			clientQueue2.SaveToolbar = saveToolbar + 1;
			return clientQueue;
		}
	}
}
