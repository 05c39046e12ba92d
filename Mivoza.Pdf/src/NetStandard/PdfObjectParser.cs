/*
 * Turns the lexer's token stream into COS objects: arrays, dictionaries, single values and whole
 * indirect objects with optional stream data. Each parse method reads tokens into a
 * caller-supplied buffer and dispatches on the token type. Arrays and dictionaries recurse into
 * each other for nested values. Strings are passed through the current security handler, keyed by
 * object and generation number. ParseIndirectObject reads the object header, parses the value,
 * then checks for stream data and reads it straight from the shared stream via ReadStreamData.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
	internal class PdfObjectParser
	{
		/// <summary>
		/// Shared by the lexer and by the direct byte reads in ParseIndirectObject and
		/// ReadStreamData.
		/// </summary>
		private PdfStream stream;

		private PdfLexer lexer;

		/// <summary>
		/// Starts as a PdfNullSecurityHandler; swap it through SecurityHandler before parsing so
		/// strings and stream data are decrypted with the right handler.
		/// </summary>
		private PdfSecurityHandler securityHandler;

		internal PdfStream InputStream
		{
			get
			{
				return stream;
			}
		}

		internal PdfLexer Lexer
		{
			get
			{
				return lexer;
			}
		}

		internal PdfSecurityHandler SecurityHandler
		{
			get
			{
				return securityHandler;
			}
			set
			{
				securityHandler = value;
			}
		}

		internal PdfObjectParser(PdfStream stream)
		{
			this.stream = stream;
			lexer = new PdfLexer(stream);
			securityHandler = new PdfNullSecurityHandler();
		}

		/// <summary>
		/// Called after the opening token has been consumed, and reads until the nextVersion token;
		/// returns null on a read failure, an unknown token or a malformed reference, and any
		/// nested failure propagates as null. Integer tokens are held back, up to two, because two
		/// integers followed by userDataLength form an indirect reference rather than two numbers.
		/// Each ReadToken overwrites the buffer, so every token is parsed before the next read.
		/// </summary>
		internal PdfCosArray ParseArray(byte[] buffer, long objectNumber, int generation)
		{
			// The two held integers and how many of them are pending (0 to 2).
			int firstNumber = 0;
			int secondNumber = 0;
			int pendingNumbers = 0;
			PdfCosArray pdfCosArray = new PdfCosArray();
			while (true)
			{
				ConnectionStack tokenType;
				int tokenLength = lexer.ReadToken(buffer, out tokenType);
				if (tokenLength < 0)
				{
					return null;
				}
				// Any token that cannot continue a reference flushes the held integers as plain
				// numbers, in order.
				if (tokenType != ConnectionStack.variableToken && tokenType != ConnectionStack.userDataLength)
				{
					if (pendingNumbers > 0)
					{
						pdfCosArray.Add(new PdfCosNumber((double)firstNumber));
					}
					if (pendingNumbers > 1)
					{
						pdfCosArray.Add(new PdfCosNumber((double)secondNumber));
					}
					pendingNumbers = 0;
				}
				// A third integer in a row means the oldest held one cannot be part of a
				// reference. For tokens 1 2 3 then nextVersion: 1 and 2 are held, 3 flushes 1 and
				// shifts 2 into first, then 3 becomes second, and the end token flushes 2 and 3.
				if (tokenType == ConnectionStack.variableToken && pendingNumbers == 2)
				{
					pdfCosArray.Add(new PdfCosNumber((double)firstNumber));
					firstNumber = secondNumber;
					pendingNumbers--;
				}
				switch (tokenType)
				{
				case ConnectionStack.nextVersion:
					pdfCosArray.IsModified = false;
					return pdfCosArray;
				case ConnectionStack.variableToken:
					if (pendingNumbers == 0)
					{
						firstNumber = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
					}
					if (pendingNumbers == 1)
					{
						secondNumber = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
					}
					pendingNumbers++;
					break;
				// Only valid with exactly two held integers; for example 5 0 followed by this
				// token adds a reference to object 5, generation 0.
				case ConnectionStack.userDataLength:
					if (pendingNumbers != 2)
					{
						return null;
					}
					pdfCosArray.Add(new PdfCosIndirectReference(firstNumber, secondNumber));
					pendingNumbers = 0;
					break;
				case ConnectionStack.sessionCollection:
				{
					PdfCosArray childArray = ParseArray(buffer, objectNumber, generation);
					if (childArray == null)
					{
						return null;
					}
					pdfCosArray.Add(childArray);
					break;
				}
				case ConnectionStack.filterList:
				{
					PdfCosDictionary pdfCosDictionary = ParseNestedDictionary(buffer, objectNumber, generation);
					if (pdfCosDictionary == null)
					{
						return null;
					}
					pdfCosArray.Add(pdfCosDictionary);
					break;
				}
				case ConnectionStack.reasonHeader:
					pdfCosArray.Add(PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, tokenLength)));
					break;
				case ConnectionStack.rootSession:
					pdfCosArray.Add(new PdfCosNumber(PdfTokenConverter.ParseNumber(buffer, 0, tokenLength)));
					break;
				case ConnectionStack.generator:
				{
					// The token is copied because the buffer is reused for later tokens. A null
					// result from Decrypt becomes an empty byte array, so the string is still
					// added.
					byte[] data = new byte[tokenLength];
					Array.Copy(buffer, data, tokenLength);
					data = securityHandler.Decrypt(data, (int)objectNumber, generation);
					if (data == null)
					{
						data = new byte[0];
					}
					PdfCosString pdfCosString = new PdfCosString(PdfTokenConverter.DecodeTextString(data, 0, data.Length))
					{
						BinaryValue = data
					};
					pdfCosArray.Add(pdfCosString);
					break;
				}
				case ConnectionStack.propStoreMap:
					pdfCosArray.Add(new PdfCosBoolean(true));
					break;
				case ConnectionStack.generatorAvailable:
					pdfCosArray.Add(new PdfCosBoolean(false));
					break;
				case ConnectionStack.activeHandler:
					pdfCosArray.Add(PdfCosNull.Instance);
					break;
				default:
					return null;
				}
			}
		}

		/// <summary>
		/// Unlike ParseNestedDictionary, the entry map is passed on without a null check.
		/// </summary>
		internal PdfCosDictionary ParseDictionary(byte[] buffer, long objectNumber, int generation)
		{
			Dictionary<PdfCosName, PdfCosObject> value = ParseDictionaryEntries(buffer, objectNumber, generation);
			return new PdfCosDictionary(value);
		}

		/// <summary>
		/// Wraps the entries of a dictionary inside an array, dictionary or object; a null entry map
		/// gives null, so the value that holds it is rejected.
		/// </summary>
		private PdfCosDictionary ParseNestedDictionary(byte[] buffer, long objectNumber, int generation)
		{
			Dictionary<PdfCosName, PdfCosObject> value = ParseDictionaryEntries(buffer, objectNumber, generation);
			if (value == null)
			{
				return null;
			}
			return new PdfCosDictionary(value);
		}

		/// <summary>
		/// Reads key/value pairs until firstUri, or until the two-byte idCount token whose bytes
		/// are 73 and 68; both end it without consuming anything further. Any key token other than
		/// reasonHeader, a read failure or a bad value gives null. A repeated key overwrites the
		/// earlier value.
		/// </summary>
		internal Dictionary<PdfCosName, PdfCosObject> ParseDictionaryEntries(byte[] buffer, long objectNumber, int generation)
		{
			string keyName = null;
			bool reuseToken = true;
			Dictionary<PdfCosName, PdfCosObject> dictionary = new Dictionary<PdfCosName, PdfCosObject>();
			while (true)
			{
				ConnectionStack tokenType;
				int tokenLength = lexer.ReadToken(buffer, out tokenType);
				if (tokenLength < 0)
				{
					return null;
				}
				// The inner loop lets a token read ahead while checking a number be processed
				// again as the next key or as the end marker without reading another token.
				reuseToken = true;
				while (reuseToken)
				{
					reuseToken = false;
					if (tokenType == ConnectionStack.firstUri)
					{
						return dictionary;
					}
					if (tokenType == ConnectionStack.idCount && tokenLength == 2 && buffer[0] == 73 && buffer[1] == 68)
					{
						return dictionary;
					}
					if (tokenType != ConnectionStack.reasonHeader)
					{
						return null;
					}
					// The key is saved as text because the buffer is about to be overwritten by
					// the value token.
					keyName = PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, tokenLength);
					tokenLength = lexer.ReadToken(buffer, out tokenType);
					if (tokenLength < 0)
					{
						return null;
					}
					PdfCosObject node;
					switch (tokenType)
					{
					case ConnectionStack.sessionCollection:
						node = ParseArray(buffer, objectNumber, generation);
						if (node == null)
						{
							return null;
						}
						break;
					case ConnectionStack.filterList:
						node = ParseNestedDictionary(buffer, objectNumber, generation);
						if (node == null)
						{
							return null;
						}
						break;
					case ConnectionStack.reasonHeader:
						node = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, tokenLength));
						break;
					case ConnectionStack.rootSession:
						node = new PdfCosNumber(PdfTokenConverter.ParseNumber(buffer, 0, tokenLength));
						break;
					case ConnectionStack.generator:
					{
						byte[] data = new byte[tokenLength];
						Array.Copy(buffer, data, tokenLength);
						data = securityHandler.Decrypt(data, (int)objectNumber, generation);
						// When Decrypt returns null the entry still gets a PdfCosString, built
						// with the parameterless constructor.
						node = ((data == null) ? ((PdfCosObject)new PdfCosString()) : ((PdfCosObject)new PdfCosString(PdfTokenConverter.DecodeTextString(data, 0, data.Length)) { BinaryValue = data }));
						break;
					}
					case ConnectionStack.propStoreMap:
						node = new PdfCosBoolean(true);
						break;
					case ConnectionStack.generatorAvailable:
						node = new PdfCosBoolean(false);
						break;
					case ConnectionStack.activeHandler:
						node = PdfCosNull.Instance;
						break;
					// An integer needs one token of lookahead: a key or an end marker after it
					// means a plain number, while a second integer must be followed by
					// userDataLength to make a reference. Anything else rejects the whole
					// dictionary.
					case ConnectionStack.variableToken:
					{
						long firstNumber = (long)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
						tokenLength = lexer.ReadToken(buffer, out tokenType);
						if (tokenLength < 0)
						{
							return null;
						}
						if (tokenType == ConnectionStack.firstUri || tokenType == ConnectionStack.reasonHeader || (tokenType == ConnectionStack.idCount && tokenLength == 2 && buffer[0] == 73 && buffer[1] == 68))
						{
							// For /A 5 /B, the value 5 is stored under A here and the token /B is
							// looped back to be read as the next key.
							dictionary[PdfNames.GetMatchingName("/" + keyName)] = new PdfCosNumber((double)firstNumber);
							reuseToken = true;
							continue;
						}
						if (tokenType == ConnectionStack.variableToken)
						{
							long secondNumber = (long)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
							tokenLength = lexer.ReadToken(buffer, out tokenType);
							if (tokenLength < 0)
							{
								return null;
							}
							if (tokenType == ConnectionStack.userDataLength)
							{
								node = new PdfCosIndirectReference((int)firstNumber, (int)secondNumber);
								break;
							}
						}
						return null;
					}
					default:
						return null;
					}
					// keyName is always set by this point, so the entry is stored under the name
					// with a leading slash.
					if (keyName != null)
					{
						PdfCosName key = PdfNames.GetMatchingName("/" + keyName);
						dictionary[key] = node;
					}
					keyName = null;
				}
			}
		}

		/// <summary>
		/// Parses one bare value with no object header. objectNumber is only used to stamp a
		/// dictionary result; nested arrays and dictionaries get object 0, generation 0. Strings
		/// are decoded straight from the buffer without the security handler, and any unknown token
		/// gives null.
		/// </summary>
		internal PdfCosObject ParseValue(byte[] buffer, int objectNumber)
		{
			PdfCosObject pdfCosObject = null;
			ConnectionStack tokenType;
			int tokenLength = lexer.ReadToken(buffer, out tokenType);
			if (tokenLength < 0)
			{
				return null;
			}
			switch (tokenType)
			{
			case ConnectionStack.sessionCollection:
				pdfCosObject = ParseArray(buffer, 0L, 0);
				if (pdfCosObject == null)
				{
					return null;
				}
				break;
			case ConnectionStack.filterList:
			{
				Dictionary<PdfCosName, PdfCosObject> dictionary = ParseDictionaryEntries(buffer, 0L, 0);
				if (dictionary == null)
				{
					return null;
				}
				PdfCosDictionaryContainer container = new PdfCosDictionaryContainer(dictionary);
				container.StubNumber = objectNumber;
				container.OriginalObjectNumber = objectNumber;
				pdfCosObject = container;
				break;
			}
			case ConnectionStack.reasonHeader:
				pdfCosObject = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, tokenLength));
				break;
			case ConnectionStack.variableToken:
			case ConnectionStack.rootSession:
				pdfCosObject = new PdfCosNumber(PdfTokenConverter.ParseNumber(buffer, 0, tokenLength));
				break;
			case ConnectionStack.generator:
				pdfCosObject = new PdfCosString(PdfTokenConverter.DecodeTextString(buffer, 0, tokenLength));
				break;
			case ConnectionStack.propStoreMap:
				pdfCosObject = new PdfCosBoolean(true);
				break;
			case ConnectionStack.generatorAvailable:
				pdfCosObject = new PdfCosBoolean(false);
				break;
			case ConnectionStack.activeHandler:
				pdfCosObject = new PdfCosNull();
				break;
			default:
				return null;
			}
			return pdfCosObject;
		}

		/// <summary>
		/// Expects integer, integer, urlHandle, then the value, and returns null at the first token
		/// that does not fit. With expectedType "number", any value token other than rootSession or
		/// variableToken is rejected before parsing. A dictionary result is wrapped as a container,
		/// or as a stream when stream data follows, and stamped with the object and generation
		/// numbers.
		/// </summary>
		internal PdfCosObject ParseIndirectObject(byte[] buffer, bool loadStreamData = true, string expectedType = "")
		{
			PdfCosObject pdfCosObject = null;
			long objectNumber = 0L;
			int generation = 0;
			long streamOffset = 0L;
			PdfBlockStream pdfBlockStream = null;
			ConnectionStack tokenType;
			int tokenLength = lexer.ReadToken(buffer, out tokenType);
			if (tokenLength < 0)
			{
				return null;
			}
			if (tokenType != ConnectionStack.variableToken)
			{
				return null;
			}
			objectNumber = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
			tokenLength = lexer.ReadToken(buffer, out tokenType);
			if (tokenLength < 0)
			{
				return null;
			}
			if (tokenType != ConnectionStack.variableToken)
			{
				return null;
			}
			generation = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
			tokenLength = lexer.ReadToken(buffer, out tokenType);
			if (tokenLength < 0)
			{
				return null;
			}
			if (tokenType != ConnectionStack.urlHandle)
			{
				return null;
			}
			tokenLength = lexer.ReadToken(buffer, out tokenType);
			if (tokenLength < 0)
			{
				return null;
			}
			// Set when the value's own lookahead has already read the token that follows it, so
			// that token is not read twice.
			bool nextTokenRead = false;
			if (expectedType == "number" && tokenType != ConnectionStack.rootSession && tokenType != ConnectionStack.variableToken)
			{
				return null;
			}
			switch (tokenType)
			{
			case ConnectionStack.sessionCollection:
				pdfCosObject = ParseArray(buffer, objectNumber, generation);
				if (pdfCosObject == null)
				{
					return null;
				}
				break;
			case ConnectionStack.filterList:
				pdfCosObject = ParseNestedDictionary(buffer, objectNumber, generation);
				if (pdfCosObject == null)
				{
					return null;
				}
				break;
			case ConnectionStack.reasonHeader:
				pdfCosObject = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, tokenLength));
				break;
			case ConnectionStack.rootSession:
				pdfCosObject = new PdfCosNumber(PdfTokenConverter.ParseNumber(buffer, 0, tokenLength));
				break;
			case ConnectionStack.generator:
			{
				byte[] data = new byte[tokenLength];
				Array.Copy(buffer, data, tokenLength);
				// Unlike array and dictionary entries, a string that fails to decrypt becomes the
				// shared null object here.
				data = securityHandler.Decrypt(data, (int)objectNumber, generation);
				if (data != null)
				{
					pdfCosObject = new PdfCosString(PdfTokenConverter.DecodeTextString(data, 0, data.Length))
					{
						BinaryValue = data
					};
				}
				else
				{
					pdfCosObject = PdfCosNull.Instance;
				}
				break;
			}
			case ConnectionStack.propStoreMap:
				pdfCosObject = new PdfCosBoolean(true);
				break;
			case ConnectionStack.generatorAvailable:
				pdfCosObject = new PdfCosBoolean(false);
				break;
			case ConnectionStack.activeHandler:
				pdfCosObject = PdfCosNull.Instance;
				break;
			// A lone integer is accepted only when the next token is parentQuery or
			// propStoreInstance, and that token is kept for the check below. Two integers and
			// userDataLength give a reference instead.
			case ConnectionStack.variableToken:
			{
				int firstNumber = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
				tokenLength = lexer.ReadToken(buffer, out tokenType);
				if (tokenLength < 0)
				{
					return null;
				}
				if (tokenType == ConnectionStack.parentQuery || tokenType == ConnectionStack.propStoreInstance)
				{
					pdfCosObject = new PdfCosNumber((double)firstNumber);
					nextTokenRead = true;
					break;
				}
				if (tokenType == ConnectionStack.variableToken)
				{
					int secondNumber = (int)PdfTokenConverter.ParseNumber(buffer, 0, tokenLength);
					tokenLength = lexer.ReadToken(buffer, out tokenType);
					if (tokenLength < 0)
					{
						return null;
					}
					if (tokenType == ConnectionStack.userDataLength)
					{
						pdfCosObject = new PdfCosIndirectReference(firstNumber, secondNumber);
						break;
					}
				}
				return null;
			}
			// Gives the null object and keeps this token as the one after the value.
			case ConnectionStack.propStoreInstance:
				pdfCosObject = PdfCosNull.Instance;
				nextTokenRead = true;
				break;
			default:
				return null;
			}
			if (!nextTokenRead)
			{
				tokenLength = lexer.ReadToken(buffer, out tokenType);
				if (tokenLength < 0)
				{
					return null;
				}
			}
			// parentQuery after the value means stream data follows. Bytes equal to 32 are
			// skipped, and a 13 is consumed together with a following 10. If 13 is not followed by
			// 10, Peek leaves the next byte unread. The position reached is where the data starts.
			if (tokenType == ConnectionStack.parentQuery)
			{
				int nextByte;
				for (nextByte = stream.ReadByte(); nextByte == 32; nextByte = stream.ReadByte())
				{
				}
				if (nextByte == 13)
				{
					nextByte = stream.Peek();
					if (nextByte == 10)
					{
						nextByte = stream.ReadByte();
					}
				}
				streamOffset = stream.Position;
				// Without a /Length entry (default -1), or when loading is off, only the offset is
				// kept, and the data is left unread.
				int streamLength = ((PdfCosDictionary)pdfCosObject).GetKeyValueAsInt("/Length", -1);
				if (streamLength >= 0 && loadStreamData)
				{
					pdfBlockStream = ReadStreamData(streamLength, (int)objectNumber, generation, securityHandler, buffer);
				}
			}
			else
			{
				streamOffset = 0L;
			}
			if (pdfCosObject.Type == PdfCosObjectType.Dictionary)
			{
				PdfCosDictionaryContainer container = null;
				// A nonzero data offset is the only signal that turns the dictionary into a
				// stream; DataNotLoaded records whether the bytes still need reading from
				// DataOffset later.
				if (streamOffset > 0)
				{
					container = ((PdfCosDictionary)pdfCosObject).ToStream();
					((PdfCosStream)container).InternalStream = pdfBlockStream;
					((PdfCosStream)container).DataOffset = streamOffset;
					((PdfCosStream)container).DataNotLoaded = !loadStreamData;
				}
				else
				{
					container = ((PdfCosDictionary)pdfCosObject).ToContainer();
				}
				container.StubNumber = objectNumber;
				container.OriginalObjectNumber = objectNumber;
				container.SecondaryNumber = generation;
				pdfCosObject = container;
			}
			return pdfCosObject;
		}

		/// <summary>
		/// Reads length bytes from the shared stream in buffer-sized chunks, reusing the caller's
		/// token buffer. It stops early on a short read. For length 10000 and a 4096-byte buffer it
		/// reads 4096, 4096, then 1808. The collected bytes are rewound and decrypted; the `as`
		/// cast yields null if the handler returns anything other than a PdfBlockStream.
		/// </summary>
		internal PdfBlockStream ReadStreamData(int length, int objectNumber, int generation, PdfSecurityHandler handler, byte[] buffer)
		{
			int requested = 0;
			int read = 0;
			PdfBlockStream pdfBlockStream = new PdfBlockStream();
			do
			{
				requested = ((buffer.Length >= length) ? length : buffer.Length);
				read = stream.Read(buffer, 0, requested);
				pdfBlockStream.Write(buffer, 0, read);
				length -= read;
			}
			while (length > 0 && requested == read);
			// Rewound so the handler reads the data from its start.
			pdfBlockStream.Position = 0L;
			pdfBlockStream = handler.Decrypt(pdfBlockStream, objectNumber, generation) as PdfBlockStream;
			return pdfBlockStream;
		}
	}
}
