using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the the PDF JavaScript named action block.
	/// </summary>
	public class PdfJavaScriptBlock
	{
		PdfCosDictionary actionDictionary;
		PdfCosString blockName;
		/// <summary>
		/// Initializes a new instance of PdfJavaScriptBlock class.
		/// </summary>
		public PdfJavaScriptBlock()
		{
			PdfCosStream jsStream = new PdfCosStream();
			actionDictionary = new PdfCosDictionaryContainer();
			actionDictionary[PdfNames.S] = PdfNames.JavaScript;
			actionDictionary[PdfNames.JS] = jsStream;
			blockName = new PdfCosString();
		}

		/// <summary>
		/// Initializes a new instance of PdfJavaScriptBlock class.
		/// </summary>
		/// <param name="javaScript">A string representing JavaScript block content.</param>
		public PdfJavaScriptBlock(string javaScript)
			: this()
		{
			SourceCode = javaScript;
		}

		internal PdfJavaScriptBlock(PdfCosDictionary dictionary)
			: this()
		{
			PdfCosObject jsObject = dictionary[PdfNames.JS];
			PdfCosString jsString = jsObject as PdfCosString;
			// A missing JS entry gets an empty stream, so SourceCode can always read JS as a
			// stream.
			if (jsObject == null)
			{
				jsObject = new PdfCosStream();
				this.actionDictionary[PdfNames.JS] = jsObject;
			}
			else if (jsString != null)
			{
				jsObject = new PdfCosStream();
				this.actionDictionary[PdfNames.JS] = jsObject;
				SourceCode = jsString.Value;
			}
			else
			{
				this.actionDictionary[PdfNames.JS] = jsObject;
			}
		}

		internal PdfCosDictionary BatchBuildMenu
		{
			get
			{
				return actionDictionary;
			}
		}

		/// <summary>
		/// Gets or sets JavaScript block name.
		/// </summary>
		internal PdfCosString BlockName
		{
			get
			{
				return blockName;
			}
			set
			{
				blockName = value;
			}
		}

		/// <summary>
		/// Gets or sets JavaScript block name.
		/// </summary>
		public string Name
		{
			get
			{
				return blockName.Value;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Name");
				}

				blockName.Value = value;
			}
		}

		/// <summary>
		/// Gets or set JavaScript source code.
		/// </summary>
		public string SourceCode
		{
			get
			{
				// Assumes JS holds a stream; every constructor replaces a missing or string entry
				// with one.
				byte[] streamData = (((actionDictionary[PdfNames.JS] as PdfCosStream).DecodedStream) as PdfBlockStream).ToArray();
				return PdfTokenConverter.DecodeTextString(streamData, 0, streamData.Length);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Script", "script cannot be null.");
				}

				byte[] scriptData = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(value);
				PdfBlockStream decodedStream = new PdfBlockStream();
				decodedStream.Write(scriptData, 0, scriptData.Length);
				scriptData = null;

				PdfCosStream jsStream = this.actionDictionary[PdfNames.JS] as PdfCosStream;
				// Scripts of 32 bytes or less are stored uncompressed, since compression would not
				// pay off at that size, unless the stream already declares a filter.
				if (decodedStream.Length > 32 || jsStream[PdfNames.Filter] != null)
				{
					decodedStream = PdfStreamFilters.Compress(decodedStream);
					// Filter is set only when compressing; a stream that already has a filter is
					// always compressed, so the entry matches the data.
					jsStream[PdfNames.Filter] = PdfNames.FlateDecode;
				}
				jsStream.InternalStream = decodedStream;
			}
		}
	}

	/// <summary>
	/// Represents the collection of the PdfJavaScriptBlock objects.
	/// </summary>
	public class PdfJavaScriptBlockCollection : System.Collections.ObjectModel.Collection<PdfJavaScriptBlock>
	{
		PdfCosArray namesArray;

		internal PdfJavaScriptBlockCollection(PdfCosDictionary catalogDictionary)
		{
			PdfCosDictionary namesDictionary = catalogDictionary[PdfNames.Names] as PdfCosDictionary;
			PdfCosDictionary jsDictionary;
			if (namesDictionary != null)
			{
				jsDictionary = namesDictionary[PdfNames.JavaScript] as PdfCosDictionary;
				if (jsDictionary != null)
				{
					// The name tree is read once into a flat array of alternating name and action
					// entries; later edits write only to this array.
					this.namesArray = FlattenNameTree(jsDictionary);
				}
			}

			if (this.namesArray == null)
			{
				this.namesArray = new PdfCosArray();
			}

			// Entries come in pairs, so item i/2 takes its name from i and its action from i+1;
			// base.InsertItem avoids adding the pair to the array a second time.
			for (int i = 0; i < this.namesArray.Length; i += 2)
			{
				PdfJavaScriptBlock block = new PdfJavaScriptBlock(this.namesArray[i + 1] as PdfCosDictionary);

				block.BlockName = this.namesArray[i] as PdfCosString;
				base.InsertItem(i / 2, block);
			}
		}

		internal PdfCosArray DisconnectSelection
		{
			get
			{
				return namesArray;
			}
		}

		private PdfCosArray FlattenNameTree(PdfCosDictionary treeNode)
		{
			PdfCosArray result = new PdfCosArray();
			CollectNames(result, treeNode);
			return result;
		}

		private void CollectNames(PdfCosArray result, PdfCosDictionary treeNode)
		{
			// Nodes are tracked by reference so a tree whose Kids point back to an ancestor does
			// not loop forever.
			List<PdfCosDictionary> visited = new List<PdfCosDictionary>();
			Stack<PdfCosDictionary> pending = new Stack<PdfCosDictionary>();
			pending.Push(treeNode);

			while (pending.Count > 0)
			{
				PdfCosDictionary node = pending.Pop();
				if (node == null || IsVisited(visited, node))
				{
					continue;
				}
				visited.Add(node);

				PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
				if (names != null)
				{
					// An odd trailing element is ignored, and pairs whose name is not a string or
					// whose value is not a dictionary are skipped.
					int count = names.Length / 2;
					for (int i = 0; i < count; i++)
					{
						PdfCosString name = names[2 * i] as PdfCosString;
						PdfCosDictionary script = names[2 * i + 1] as PdfCosDictionary;
						if (name != null && script != null)
						{
							result.Add(name);
							result.Add(script);
						}
					}
				}

				PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
				if (kids != null)
				{
					// Kids are pushed in reverse so they are popped in array order, keeping names
					// in document order.
					for (int i = kids.Length - 1; i >= 0; i--)
					{
						PdfCosDictionary kidsNode = kids[i] as PdfCosDictionary;
						if (kidsNode != null)
						{
							pending.Push(kidsNode);
						}
					}
				}
			}
		}

		private static bool IsVisited(List<PdfCosDictionary> visited, PdfCosDictionary node)
		{
			for (int i = 0; i < visited.Count; i++)
			{
				if (object.ReferenceEquals(visited[i], node))
				{
					return true;
				}
			}
			return false;
		}

		protected override void InsertItem(int index, PdfJavaScriptBlock newItem)
		{
			// An item already in the collection is silently ignored, so the name array never holds
			// the same block twice.
			if (IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);
				if (string.IsNullOrEmpty(newItem.Name))
				{
					// An unnamed block gets a name built from the current ticks and count so names
					// do not clash, e.g. "638000000000000000" followed by "3".
					newItem.BlockName = new PdfCosString(DateTime.Now.Ticks.ToString() + Count.ToString());
					namesArray.Insert(index * 2, newItem.BlockName);
				}
				else
				{
					namesArray.Insert(index * 2, newItem.BlockName);
				}
				namesArray.Insert((index * 2) + 1, newItem.BatchBuildMenu);
			}
		}

		protected override void SetItem(int index, PdfJavaScriptBlock newItem)
		{
			base.SetItem(index, newItem);
			namesArray[index * 2] = newItem.BlockName;
			namesArray[(index * 2) + 1] = newItem.BatchBuildMenu;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			// The action is removed before the name, because removing the name first would shift
			// the action to index*2.
			namesArray.RemoveAt((index * 2) + 1);
			namesArray.RemoveAt(index * 2);
		}

		protected override void ClearItems()
		{
			// The array is cleared before the items so the two stay empty together.
			namesArray.Clear();
			base.ClearItems();
		}

		/// <summary>
		/// Sorts items of the collection in ascending order by block name.
		/// </summary>
		internal void UpdateActivator()
		{
			bool done = false;
			while (!done)
			{
				done = true;
				// A bubble sort through the indexer, so every swap also goes through SetItem and
				// keeps the name array in the same order.
				for (int i = 0; i < Count - 1; i++)
				{
					if (string.CompareOrdinal(this[i].Name, this[i + 1].Name) > 0)
					{
						PdfJavaScriptBlock tmp = this[i];
						this[i] = this[i + 1];
						this[i + 1] = tmp;
						done = false;
					}
				}
			}
		}

		/// <summary>
		/// Gets a block with specified name.
		/// </summary>
		/// <param name="name">A block name.</param>
		/// <returns>PdfJavaScriptBlock object or null if a block with specified name is absent in the collection.</returns>
		public PdfJavaScriptBlock this[string name]
		{
			get
			{
				PdfJavaScriptBlock result = null;
				for (int i = 0; i < Count; i++)
				{
					if (this[i].Name == name)
					{
						result = this[i];
						break;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Adds new JavaScript block to the document.
		/// </summary>
		/// <param name="javaScript">A string representing JavaScript block content.</param>
		public void Add(string javaScript)
		{
			PdfJavaScriptBlock jsBlock = new PdfJavaScriptBlock();
			jsBlock.SourceCode = javaScript;
			Add(jsBlock);
		}
	}
}
