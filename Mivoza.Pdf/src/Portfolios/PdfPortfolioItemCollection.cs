/*
 * Keeps a list of portfolio items in step with a flat array of alternating name keys and file
 * specification dictionaries. The constructor follows the catalog's Names and then EmbeddedFiles
 * entries, flattens that tree into the array, and creates one item per pair. The overridden
 * Collection hooks mirror every insert, replace, remove and clear onto the array. SortItems
 * rewrites the keys and then reorders items through the indexer, so the array follows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Portfolios
{
  public class PdfPortfolioItemCollection : Collection<PdfPortfolioItem>
  {
    /// <summary>
    /// The array length stays twice Count, with item i's key at 2i and its dictionary at 2i+1.
    /// </summary>
    private PdfCosArray namesArray;

    internal PdfPortfolioItemCollection(PdfCosDictionary catalog)
    {
      var namesDictionary = catalog[Mivoza.Pdf.Core.PdfNames.Names] as PdfCosDictionary;
      if (namesDictionary != null)
      {
        var embeddedFilesTree = namesDictionary[Mivoza.Pdf.Core.PdfNames.EmbeddedFiles] as PdfCosDictionary;
        if (embeddedFilesTree != null)
          this.namesArray = FlattenNameTree(embeddedFilesTree);
      }
      // A catalog without Names or EmbeddedFiles yields an empty array and an empty collection.
      if (this.namesArray == null)
        this.namesArray = new PdfCosArray();
      for (int index = 0; index < this.namesArray.Length; index += 2)
      {
        var portfolioItem = new PdfPortfolioItem(this.namesArray[index + 1] as PdfCosDictionary);
        // The item takes the array's own string object as its key, replacing the empty one its
        // constructor made.
        portfolioItem.NameKey = this.namesArray[index] as PdfCosString;
        // The base method is called directly because the pair is already in the array, and the
        // override would insert it a second time.
        base.InsertItem(index / 2, portfolioItem);
      }
    }

    internal PdfCosArray NamesArray
    {
      get
      {
        return namesArray;
      }
    }

    private PdfCosArray FlattenNameTree(PdfCosDictionary treeRoot)
    {
      var entries = new PdfCosArray();
      CollectNameTreeEntries(entries, treeRoot);
      return entries;
    }

    private void CollectNameTreeEntries(PdfCosArray entries, PdfCosDictionary node)
    {
      // Nodes are tracked by reference, so a Kids cycle or a node shared between parents is walked
      // only once.
      var visited = new List<PdfCosDictionary>();
      var pending = new Stack<PdfCosDictionary>();
      if (node != null)
        pending.Push(node);
      while (pending.Count > 0)
      {
        var current = pending.Pop();
        if (visited.Exists(v => ReferenceEquals(v, current)))
          continue;
        visited.Add(current);
        if (current[Mivoza.Pdf.Core.PdfNames.Names] is PdfCosArray names)
        {
          // A trailing unpaired element is ignored, and pairs whose value is not a dictionary are
          // dropped whole, which keeps the output paired.
          for (int index = 0; index + 1 < names.Length; index += 2)
          {
            var key = names[index] as PdfCosString;
            if (names[index + 1] is PdfCosDictionary cosDictionary)
            {
              entries.Add(key);
              entries.Add(cosDictionary);
            }
          }
        }
        if (!(current[Mivoza.Pdf.Core.PdfNames.Kids] is PdfCosArray kids))
          continue;
        // Kids are pushed in reverse so the first kid is popped first. For example, [A, B, C]
        // pushes C, B, A and visits A, B, C, keeping the tree's left-to-right order.
        for (int index = kids.Length - 1; index >= 0; --index)
        {
          if (kids[index] is PdfCosDictionary kid)
            pending.Push(kid);
        }
      }
    }

    protected override void InsertItem(int index, PdfPortfolioItem newItem)
    {
      // An item already in the collection is silently ignored rather than added twice.
      if (IndexOf(newItem) != -1)
        return;
      base.InsertItem(index, newItem);
      // A missing key is made from the current tick count followed by the new Count.
      if (string.IsNullOrEmpty(newItem.NameKey.Value))
        newItem.NameKey.Value = DateTime.Now.Ticks.ToString() + Count.ToString();
      // The key goes in before the dictionary, so the pair occupies 2i and 2i+1.
      namesArray.Insert(index * 2, newItem.NameKey);
      namesArray.Insert(index * 2 + 1, newItem.FileSpecification.Dictionary);
    }

    protected override void SetItem(int index, PdfPortfolioItem newItem)
    {
      base.SetItem(index, newItem);
      namesArray[index * 2] = newItem.NameKey;
      namesArray[index * 2 + 1] = newItem.FileSpecification.Dictionary;
    }

    protected override void RemoveItem(int index)
    {
      base.RemoveItem(index);
      // The dictionary at 2i+1 is removed first so the key's index 2i is still correct for the
      // second removal.
      namesArray.RemoveAt(index * 2 + 1);
      namesArray.RemoveAt(index * 2);
    }

    protected override void ClearItems()
    {
      namesArray.Clear();
      base.ClearItems();
    }

    internal void SortItems()
    {
      // Every key is rewritten through these two calls before comparing. Items are ordered by the
      // rewritten values, and the keys keep them afterwards.
      PdfWinAnsiEncoding symbolLoader = PdfWinAnsiEncoding.FreePlugin;
      for (int index = 0; index < Count; ++index)
        this[index].NameKey.Value = symbolLoader.HideOptions(symbolLoader.DetachDatabase(this[index].NameKey.Value));
      bool sorted = false;
      // Bubble sort that repeats passes until one pass makes no swap. With 0 or 1 items it stops
      // after an empty pass.
      while (!sorted)
      {
        sorted = true;
        for (int index = 0; index < Count - 1; ++index)
        {
          // The ordinal comparison goes by character code, so "B" (66) sorts before "a" (97).
          if (string.CompareOrdinal(this[index].NameKey.Value, this[index + 1].NameKey.Value) > 0)
          {
            PdfPortfolioItem portfolioItem = this[index];
            // Swaps go through the indexer and so through SetItem, which moves the matching key
            // and dictionary pairs in the array too.
            this[index] = this[index + 1];
            this[index + 1] = portfolioItem;
            sorted = false;
          }
        }
      }
    }

    /// <summary>
    /// Returns the first item whose key equals the name exactly, or null if none does.
    /// </summary>
    public PdfPortfolioItem this[string name]
    {
      get
      {
        PdfPortfolioItem portfolioItem = null;
        for (int index = 0; index < Count; ++index)
        {
          if (this[index].NameKey.Value == name)
          {
            portfolioItem = this[index];
            break;
          }
        }
        return portfolioItem;
      }
    }
  }
}
