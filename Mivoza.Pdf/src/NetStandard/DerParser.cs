/*
 * Reads DER-encoded ASN.1 bytes into trees, either as generic DerElement nodes or as typed
 * Asn1Object nodes. SplitElements walks the bytes as identifier, length and content, recursing
 * into constructed content up to a depth limit. ToObjects then turns those elements into typed
 * objects. ParseObjects goes straight from bytes to objects and has no depth limit. ReadLength and
 * ReadBigEndian are the shared decoders, and any malformed header throws ArgumentException.
 */
#nullable disable
using System;
using System.Collections.Generic;
using Mivoza.Pdf.DigitalSignatures.Asn1;

namespace Mivoza.Pdf.NetStandard
{
	internal class DerParser
	{
		/// <summary>
		/// Returns the top-level elements, with the children of constructed elements nested in
		/// their Items. A maxDepth of 0 yields an empty list.
		/// </summary>
		internal static List<DerElement> SplitElements(byte[] data, int maxDepth)
		{
			List<DerElement> list = new List<DerElement>();
			SplitElements(data, list, 0, maxDepth);
			return list;
		}

		private static void SplitElements(byte[] data, List<DerElement> elements, int depth, int maxDepth)
		{
			// At the limit, constructed content is not split further, and its bytes remain only in
			// the parent element's data.
			if (depth >= maxDepth)
			{
				return;
			}
			// num is the read cursor and num2 marks where the current element starts, so num -
			// num2 spans its bytes read so far.
			int num = 0;
			int num2 = 0;
			while (num < data.Length)
			{
				// Bit 0x20 marks a constructed encoding whose content is itself a series of
				// elements.
				bool flag = (data[num] & 0x20) != 0;
				// Low five bits all set means the tag number continues in following bytes while
				// bit 0x80 is set. Running off the end of the data throws.
				if ((data[num] & 0x1F) == 31)
				{
					byte[] array;
					int num3;
					do
					{
						array = data;
						num3 = num + 1;
						num = num3;
						if (num3 >= data.Length)
						{
							throw new ArgumentException("Invalid ASN.1 encoding.");
						}
					}
					while ((array[num3] & 0x80) != 0);
				}
				num++;
				// All identifier bytes form one big-endian tag, for example 0x30 for a constructed
				// SEQUENCE.
				int num4 = ReadBigEndian(data, num2, num - num2);
				// A zero tag stops the loop, so trailing zero bytes after the last element are
				// ignored.
				if (num4 == 0)
				{
					break;
				}
				// ReadLength moves num past the length bytes, then adding the content length puts
				// num at the next element.
				int num5 = ReadLength(data, ref num, data.Length);
				num += num5;
				byte[] array2 = new byte[num - num2];
				Array.Copy(data, num2, array2, 0, num - num2);
				// The third argument is the header size. For 30 03 02 01 05 it is 5 - 3 - 0 = 2.
				DerElement element = new DerElement(num4, num5, num - num5 - num2, array2);
				elements.Add(element);
				if (flag)
				{
					SplitElements(element.Content, element.Items, depth + 1, maxDepth);
				}
				num2 = num;
			}
		}

		/// <summary>
		/// Decodes the length field at offset, moves offset past it, and requires the content to
		/// fit before end.
		/// </summary>
		private static int ReadLength(byte[] data, ref int offset, int end)
		{
			if (offset >= end)
			{
				throw new ArgumentException("Invalid ASN.1 encoding.");
			}
			int length;
			if ((data[offset] & 0x80) != 0)
			{
				// In long form the low bits count the length bytes that follow. For example, 82 01
				// 2C gives count 2, length 300, and advances offset by 3.
				int count = data[offset] & 0x1F;
				if (count > 4 || count > end - offset - 1)
				{
					throw new ArgumentException("Invalid ASN.1 encoding.");
				}
				length = ReadBigEndian(data, offset + 1, count);
				offset += count + 1;
			}
			else
			{
				length = data[offset];
				offset++;
			}
			// Rejects lengths that overran into negative values and content that would pass end.
			if (length < 0 || length > end - offset)
			{
				throw new ArgumentException("Invalid ASN.1 encoding.");
			}
			return length;
		}

		/// <summary>
		/// Folds count bytes most significant first, for example 01 2C becomes 300. Nothing here
		/// bounds count.
		/// </summary>
		internal static int ReadBigEndian(byte[] data, int offset, int count)
		{
			int num = 0;
			for (int i = 0; i < count; i++)
			{
				num = (num << 8) | data[offset + i];
			}
			return num;
		}

		internal static List<Asn1Object> ParseObjects(byte[] data)
		{
			List<Asn1Object> list = new List<Asn1Object>();
			ParseObjects(data, 0, data.Length, list);
			return list;
		}

		/// <summary>
		/// Parses the window [offset, offset + length). Unlike SplitElements, a zero tag does not
		/// stop the loop.
		/// </summary>
		internal static void ParseObjects(byte[] data, int offset, int length, List<Asn1Object> objects)
		{
			int num = offset;
			int num2 = offset;
			while (num < offset + length)
			{
				bool flag = (data[num] & 0x20) != 0;
				if ((data[num] & 0x1F) == 31)
				{
					byte[] array;
					int num3;
					do
					{
						array = data;
						num3 = num + 1;
						num = num3;
						if (num3 >= offset + length)
						{
							throw new ArgumentException("Invalid ASN.1 encoding.");
						}
					}
					while ((array[num3] & 0x80) != 0);
				}
				num++;
				Asn1Tag asn1Tag = (Asn1Tag)ReadBigEndian(data, num2, num - num2);
				if (flag)
				{
					// Clearing the constructed bit lets the switch match universal tag numbers.
					asn1Tag = (Asn1Tag)((int)asn1Tag & ~0x20);
				}
				int num4 = ReadLength(data, ref num, offset + length);
				// num5 keeps the content start before num moves on to the element's end.
				int num5 = num;
				num += num4;
				switch (asn1Tag)
				{
				case Asn1Tag.Sequence:
				{
					Asn1Sequence asn1Sequence = new Asn1Sequence();
					objects.Add(asn1Sequence);
					if (flag)
					{
						ParseObjects(data, num5, num4, asn1Sequence.Data);
					}
					break;
				}
				case Asn1Tag.Set:
				{
					Asn1Set asn1Set = new Asn1Set();
					objects.Add(asn1Set);
					if (flag)
					{
						ParseObjects(data, num5, num4, asn1Set.Data);
					}
					break;
				}
				default:
					// A constructed element with bit 0x80 set becomes a container numbered by the
					// low four bits of its tag.
					if (flag && (asn1Tag & (Asn1Tag)128) == (Asn1Tag)128)
					{
						Asn1ContextSpecificSequence asn1ContextSpecificSequence = new Asn1ContextSpecificSequence((int)asn1Tag & 0xF, create: true);
						objects.Add(asn1ContextSpecificSequence);
						ParseObjects(data, num5, num4, asn1ContextSpecificSequence.Data);
					}
					else
					{
						// Any other element keeps its full encoding, header included, as opaque
						// data.
						byte[] array2 = new byte[num - num2];
						Array.Copy(data, num2, array2, 0, num - num2);
						Asn1EncodedData item = new Asn1EncodedData(array2);
						objects.Add(item);
					}
					break;
				}
				num2 = num;
			}
		}

		internal static void ToObjects(List<DerElement> elements, IList<Asn1Object> objects)
		{
			int i = 0;
			while (i < elements.Count)
			{
				int tag = elements[i].Tag;
				bool flag = (tag & 0x20) != 0;
				// Only the low five bits choose the case, so class bits do not affect the choice.
				Asn1Tag asn1Tag = (Asn1Tag)(tag & 0x1F);
				if (flag)
				{
					switch (asn1Tag)
					{
					case Asn1Tag.Sequence:
					{
						Asn1Sequence asn1Sequence = new Asn1Sequence();
						objects.Add(asn1Sequence);
						ToObjects(elements[i].Items, asn1Sequence);
						break;
					}
					case Asn1Tag.Set:
					{
						Asn1Set asn1Set = new Asn1Set();
						objects.Add(asn1Set);
						ToObjects(elements[i].Items, asn1Set);
						break;
					}
					default:
					{
						// The full tag, including class and constructed bits, is passed to the
						// container.
						Asn1ContextSpecificSequence asn1ContextSpecificSequence = new Asn1ContextSpecificSequence(tag, false);
						objects.Add(asn1ContextSpecificSequence);
						ToObjects(elements[i].Items, asn1ContextSpecificSequence);
						break;
					}
					}
				}
				else
				{
					switch (asn1Tag)
					{
					case Asn1Tag.Null:
					{
						Asn1Null item3 = new Asn1Null();
						objects.Add(item3);
						break;
					}
					case Asn1Tag.ObjectIdentifier:
					{
						Asn1ObjectIdentifier item6 = new Asn1ObjectIdentifier(elements[i].Content);
						objects.Add(item6);
						break;
					}
					case Asn1Tag.Integer:
					{
						Asn1Integer item4 = new Asn1Integer(elements[i].Content);
						objects.Add(item4);
						break;
					}
					case Asn1Tag.Utf8String:
					{
						Asn1Utf8String item17 = new Asn1Utf8String(elements[i].Content);
						objects.Add(item17);
						break;
					}
					case Asn1Tag.IA5String:
					{
						Asn1Ia5String item13 = new Asn1Ia5String(elements[i].Content);
						objects.Add(item13);
						break;
					}
					case Asn1Tag.PrintableString:
					{
						Asn1PrintableString item16 = new Asn1PrintableString(elements[i].Content);
						objects.Add(item16);
						break;
					}
					case Asn1Tag.Boolean:
					{
						Asn1Boolean item11 = new Asn1Boolean(elements[i].Content);
						objects.Add(item11);
						break;
					}
					case Asn1Tag.UtcTime:
					{
						Asn1UtcTime item14 = new Asn1UtcTime(elements[i].Content);
						objects.Add(item14);
						break;
					}
					case Asn1Tag.OctetString:
					{
						Asn1OctetString item15 = new Asn1OctetString(elements[i].Content);
						objects.Add(item15);
						break;
					}
					case Asn1Tag.BitString:
					{
						Asn1BitString item12 = new Asn1BitString(elements[i].Content);
						objects.Add(item12);
						break;
					}
					default:
					{
						// RawData keeps the element's complete encoding for tags not handled
						// above.
						Asn1EncodedData item10 = new Asn1EncodedData(elements[i].RawData);
						objects.Add(item10);
						break;
					}
					}
				}
				i++;
			}
		}
	}
}
