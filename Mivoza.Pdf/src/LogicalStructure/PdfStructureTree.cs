/*
 * Holds the root of a document's logical structure tree, wrapping its StructTreeRoot dictionary
 * and writing changes to StructureElements, IdentifierMap, RoleMap and AttributeClassMap into the
 * matching entries. Images, form XObjects and annotations registered through MapObjectReference
 * wait in a map until HideOptions runs. HideOptions numbers them, walks every page and its nested
 * form XObjects to fill the parent number tree, and stores the next free key in ParentTreeNextKey.
 * HideOptions reads document.Pages, so InsertGroup must be given the document first, because
 * neither constructor assigns that field.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfStructureTree
	{
		/// <summary>
		/// Mapped objects are keyed by their dictionary, so mapping the same dictionary twice keeps
		/// only the last element.
		/// </summary>
		private Dictionary<PdfCosDictionary, PdfStructureElement> objectReferences;
		private PdfCosDictionary cosDictionary;
		private PdfFixedDocument document;
		private IPdfStructureElement structureElements;
		private PdfIdMap identifierMap;
		private PdfNumberTree parentTree;
		private PdfRoleMap roleMap;
		private PdfAttributeClassMap attributeClassMap;

		public PdfStructureTree()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames.StructTreeRoot;
			cosDictionary[PdfNames.ParentTreeNextKey] = new PdfCosNumber(0);
			parentTree = new PdfNumberTree();
			cosDictionary[PdfNames.ParentTree] = parentTree.Dictionary;
			objectReferences = new Dictionary<PdfCosDictionary, PdfStructureElement>();
		}

		internal PdfStructureTree(PdfCosDictionary dictionary, PdfFixedDocument document)
		{
			this.cosDictionary = dictionary;
			this.objectReferences = new Dictionary<PdfCosDictionary, PdfStructureElement>();

			// K may be a single element dictionary or an array of them; any other value leaves
			// StructureElements null.
			var k = dictionary[PdfNames.K];
			if (k != null)
			{
				var kDictionary = k as PdfCosDictionary;
				if (kDictionary != null)
				{
					structureElements = new PdfStructureElement(kDictionary, document);
				}
				else
				{
					var array = k as PdfCosArray;
					if (array != null)
					{
						structureElements = new PdfStructureElementCollection(array, document);
					}
				}
			}

			// "ParentTree" is not mandatory if there are no entries in MCR tables anywhere in document.
			var parentTreeDictionary = dictionary[PdfNames.ParentTree] as PdfCosDictionary;
			if (parentTreeDictionary != null)
			{
				parentTree = new PdfNumberTree(parentTreeDictionary);
			}

			// Optional
			var idTree = dictionary[PdfNames.IDTree] as PdfCosDictionary;
			if (idTree != null)
			{
				identifierMap = new PdfIdMap(idTree);
			}

			// Optional
			var roleMapDictionary = dictionary[PdfNames.RoleMap] as PdfCosDictionary;
			if (roleMapDictionary != null)
			{
				roleMap = new PdfRoleMap(roleMapDictionary);
			}

			// Optional
			var classMap = dictionary[PdfNames.ClassMap] as PdfCosDictionary;
			if (classMap != null)
			{
				attributeClassMap = new PdfAttributeClassMap(classMap);
			}
		}

		internal PdfCosDictionary NavigateMemory
		{
			get
			{
				return cosDictionary;
			}
		}

		internal PdfFixedDocument InsertGroup
		{
			get
			{
				return document;
			}
			set
			{
				document = value;
			}
		}

		public IPdfStructureElement StructureElements
		{
			get
			{
				return structureElements;
			}
			// Besides storing the value, the setter points K at the element's dictionary or the
			// collection's array and gives each of them the root dictionary as SortTextFile. Any
			// other IPdfStructureElement implementation is stored without touching K, and null
			// writes null to K.
			set
			{
				structureElements = value;

				if (structureElements != null)
				{
					var element = value as PdfStructureElement;
					if (element != null)
					{
						cosDictionary[PdfNames.K] = element.CosDictionary;
						element.SortTextFile = cosDictionary;
					}
					else
					{
						var collection = value as PdfStructureElementCollection;
						if (collection != null)
						{
							cosDictionary[PdfNames.K] = collection.Uncheck;
							collection.SortTextFile = cosDictionary;
							// Items already in the collection are linked here, because the
							// collection passes SortTextFile on only to items added after it is
							// set.
							for (int i = 0; i < collection.Count; i++)
							{
								collection[i].SortTextFile = cosDictionary;
							}
						}
					}
				}
				else
				{
					cosDictionary[PdfNames.K] = null;
				}
			}
		}

		public PdfIdMap IdentifierMap
		{
			get
			{
				return identifierMap;
			}
			set
			{
				identifierMap = value;
				cosDictionary[PdfNames.IDTree] = identifierMap != null ? identifierMap.CosObject : null;
			}
		}

		internal PdfNumberTree AllocateCommand
		{
			get
			{
				return parentTree;
			}
		}

		internal int DetachDatabase
		{
			get
			{
				return cosDictionary.GetKeyValueAsInt(PdfNames.ParentTreeNextKey, 0);
			}
			set
			{
				cosDictionary[PdfNames.ParentTreeNextKey] = new PdfCosNumber(value);
			}
		}

		public PdfRoleMap RoleMap
		{
			get
			{
				return roleMap;
			}
			set
			{
				roleMap = value;
				cosDictionary[PdfNames.RoleMap] = roleMap?.CosObject;
			}
		}

		public PdfAttributeClassMap AttributeClassMap
		{
			get
			{
				return attributeClassMap;
			}
			set
			{
				attributeClassMap = value;
				cosDictionary[PdfNames.ClassMap] = attributeClassMap?.CosDictionary;
			}
		}

		/// <summary>
		/// Maps <see cref="PdfImage"/> content to logical structure element.
		/// </summary>
		public void MapObjectReference(PdfImage image, PdfStructureElement structureElement)
		{
			objectReferences[image.CosDictionary] = structureElement;
		}

		/// <summary>
		/// Maps <see cref="PdfFormXObject"/> content to logical structure element.
		/// </summary>
		public void MapObjectReference(PdfFormXObject formXObject, PdfStructureElement structureElement)
		{
			objectReferences[formXObject.CosDictionary] = structureElement;
		}

		/// <summary>
		/// Maps <see cref="PdfAnnotation"/> content to logical structure element.
		/// </summary>
		public void MapObjectReference(PdfAnnotation annotation, PdfStructureElement structureElement)
		{
			objectReferences[annotation.CosDictionary] = structureElement;
		}

		/// <summary>
		/// Keys are handed out in one run starting from the stored next key. With ParentTreeNextKey
		/// 3 and two mapped objects, those objects get StructParent 3 and 4, pages and their forms
		/// continue from 5, and the final counter is written back.
		/// </summary>
		internal void HideOptions()
		{
			var nextKey = DetachDatabase;

			// Handle PdfStructTreeRoot > K and PdfStructElem > K with object reference type.
			foreach (var keyValuePair in objectReferences)
			{
				// Set StructParent key.
				keyValuePair.Key[PdfNames.StructParent] = new PdfCosNumber(nextKey);

				// Add content stream to page resource ParentTree no matter where is the element placed in structure tree.
				EnsureParentTree().Add(nextKey, keyValuePair.Value.CosDictionary);
				nextKey++;
			}

			// Handle PdfPage structure elements.
			var pages = document.Pages;
			for (int i = 0; i < pages.Count; i++)
			{
				UpdateParentTree(pages[i].CosDictionary, ref nextKey);
			}

			// Update next key.
			DetachDatabase = nextKey;
		}

		/// <summary>
		/// Creates the parent tree on demand for roots that were loaded without one, and links it
		/// into the root dictionary.
		/// </summary>
		private PdfNumberTree EnsureParentTree()
		{
			if (parentTree == null)
			{
				parentTree = new PdfNumberTree();
				cosDictionary[PdfNames.ParentTree] = parentTree.Dictionary;
			}
			return parentTree;
		}

		/// <summary>
		/// The library entry read here holds flat pairs of position and value. They are moved into
		/// the parent tree array stored under this dictionary's StructParents key, and the entry is
		/// then removed from the dictionary.
		/// </summary>
		private void UpdateParentTree(PdfCosDictionary dictionary, ref int nextKey)
		{
			// Process StructParents.
			var structParents = dictionary[PdfLibraryNames.StructureElements] as PdfCosArray;
			if (structParents != null)
			{
				dictionary[PdfLibraryNames.StructureElements] = null;

				var parentTreeKey = -1;
				// A dictionary without StructParents takes the next key: for example key 5, which
				// leaves nextKey at 6. An existing key is reused, and its array in the parent tree
				// is extended.
				if (dictionary[PdfNames.StructParents] == null)
				{
					parentTreeKey = nextKey++;
					dictionary[PdfNames.StructParents] = new PdfCosNumber(parentTreeKey);
				}
				else
				{
					// Get parent tree key if already defined.
					parentTreeKey = dictionary.GetKeyValueAsInt(PdfNames.StructParents, 0);
				}

				var parentTreeArray = EnsureParentTree().Get(parentTreeKey) as PdfCosArray;
				if (parentTreeArray == null)
					parentTreeArray = new PdfCosArray();

				// Pairs [0, a, 2, b] place a at position 0 and b at position 2 of the array.
				for (var i = 0; i < structParents.Length; i += 2)
				{
					var index = structParents[i] as PdfCosNumber;
					parentTreeArray.SetElement((int)index.Value, structParents[i + 1], true);
				}

				// EnsureParentTree has just made sure the field is set, and adding the array
				// stores it under the key even when it was newly created.
				parentTree.Add(parentTreeKey, parentTreeArray);
			}

			// Form XObjects among the resources are walked recursively with the same counter, so
			// form dictionaries that carry the library entry get keys that continue the sequence.
			var resources = dictionary[PdfNames.Resources] as PdfCosDictionary;
			if (resources != null)
			{
				var xobjects = resources[PdfNames.XObject] as PdfCosDictionary;
				if (xobjects != null)
				{
					foreach (string key in xobjects.Keys)
					{
						var xobject = xobjects[key] as PdfCosDictionary;
						if (xobject != null)
						{
							var subtype = xobject.GetKeyValueAsString(PdfNames.Subtype, "");
							if (subtype == PdfNames.Form.Value)
							{
								UpdateParentTree(xobject, ref nextKey);
							}
						}
					}
				}
			}
		}
	}
}
