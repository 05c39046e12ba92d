/*
 * Wraps the catalog's AcroForm dictionary and keeps the field collection, the COS field tree and
 * the page widget links in step with each other. The constructor makes sure an AcroForm dictionary
 * with a Fields array exists. HideOptions then rebuilds the field list from that array and binds
 * each widget to the page whose Annots holds it. AllocateCommand merges a field's dictionary chain
 * into the tree, and DetachDatabase prunes a field and any ancestors it leaves empty. Import and
 * export of FDF, XFDF and plain XML walk the tree recursively and match fields by dotted name.
 * Flattening hands the work to pages or widgets; flattening every field then replaces the AcroForm
 * with an empty one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Forms
{
	public class PdfForm
	{
		private bool processFlag;

		private Dictionary<string, object> stateValues;

		/// <summary>
		/// Never null: the constructor stores a default instance and the setter rejects null.
		/// </summary>
		private PdfFormFillOptions formFillOptions;

		/// <summary>
		/// The AcroForm dictionary. RemoveConfig swaps it for a new object, so any reference to the
		/// old one taken elsewhere no longer reaches the catalog.
		/// </summary>
		private PdfCosDictionary formDictionary;

		private PdfFixedDocument document;

		private PdfFieldCollection fields;

		/// <summary>
		/// HideOptions replaces this with a new, empty collection each time it rebuilds the field
		/// list.
		/// </summary>
		private PdfCalculatedFieldCollection calculatedfields;

		internal bool JoinProcess
		{
			get
			{
				return processFlag;
			}
			set
			{
				processFlag = value;
			}
		}

		internal Dictionary<string, object> NavigateMemory
		{
			get
			{
				return stateValues;
			}
			set
			{
				stateValues = value;
			}
		}

		public PdfFormFillOptions FormFillOptions
		{
			get
			{
				return formFillOptions;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("FormFillOptions");
				}
				formFillOptions = value;
			}
		}

		public PdfCosDictionary CosDictionary
		{
			get
			{
				return formDictionary;
			}
			internal set
			{
				formDictionary = value;
			}
		}

		internal PdfFixedDocument Document => document;

		public PdfFieldCollection Fields => fields;

		public PdfCalculatedFieldCollection CalculatedFields => calculatedfields;

		public bool NeedAppearances
		{
			get
			{
				// When the key is missing this reads false. The setter always writes an explicit
				// boolean, so assigning false still adds the key rather than removing it.
				return formDictionary.GetKeyValueAsBool(PdfNames.NeedAppearances, false);
			}
			set
			{
				formDictionary[PdfNames.NeedAppearances] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// The fields collection starts empty here and is filled by HideOptions.
		/// </summary>
		internal PdfForm(PdfFixedDocument ownerDocument, PdfCosDictionary catalog)
		{
			document = ownerDocument;
			formDictionary = (catalog[PdfNames.AcroForm] as PdfCosDictionary);
			// A missing AcroForm entry, or one that is not a dictionary, gets a new container with
			// an empty Fields array, and that container is stored in the catalog. Afterwards
			// formDictionary is never null.
			if (formDictionary == null)
			{
				formDictionary = new PdfCosDictionaryContainer();
				formDictionary[PdfNames.Fields] = new PdfCosArray();
				catalog[PdfNames.AcroForm] = formDictionary;
			}
			fields = new PdfFieldCollection(this);
			calculatedfields = new PdfCalculatedFieldCollection(this);
			stateValues = new Dictionary<string, object>();
			formFillOptions = new PdfFormFillOptions();
		}

		/// <summary>
		/// Adds a field's dictionaries to the form tree. If a field with the same full name already
		/// exists, the new field's widgets are moved onto it. Otherwise the chain from
		/// field.PublishDevice is matched against existing /T names one level at a time.
		/// </summary>
		internal void AllocateCommand(PdfField field, string fieldName)
		{
			PdfField pdfField;
			// Same-name path. Both fields go through AttachStub, and each widget's Field is
			// cleared before it is added to the existing field.
			if (fields[fieldName] != null)
			{
				pdfField = fields[fieldName];
				pdfField.AttachStub();
				field.AttachStub();
				int num = 0;
				while (num < field.Widgets.Count)
				{
					field.Widgets[num].Field = null;
					pdfField.Widgets.Add(field.Widgets[num]);
					num++;
				}
				return;
			}
			PdfCosDictionary pdfCosDictionary = null;
			PdfCosArray pdfCosArray = formDictionary[PdfNames.Fields] as PdfCosArray;
			List<PdfCosDictionary> fieldHierarchy = field.PublishDevice;
			// Nothing is done when the first dictionary of the chain is already a top-level entry
			// in Fields.
			if (pdfCosArray.IndexOf(fieldHierarchy[0]) == -1)
			{
				// Example: the tree holds a.b and the chain is [a, c]. At i=0 "a" matches and the
				// search moves into a's Kids. At i=1 "c" is not found, so c gets Parent a and is
				// appended to a's Kids.
				for (int i = 0; i < fieldHierarchy.Count; i++)
				{
					bool flag = false;
					string text = fieldHierarchy[i].GetKeyValueAsString("/T", "");
					for (int j = 0; j < pdfCosArray.Length; j++)
					{
						PdfCosDictionary pdfCosDictionary2 = pdfCosArray[j] as PdfCosDictionary;
						if (pdfCosDictionary2.GetKeyValueAsString("/T", "") == text)
						{
							flag = true;
							pdfCosDictionary = pdfCosDictionary2;
							pdfCosArray = (pdfCosDictionary[PdfNames.Kids] as PdfCosArray);
							break;
						}
					}
					if (flag)
					{
						// The whole chain matched an existing node. SplitWidget runs on both nodes
						// before their Kids are read, then the new node's kids move under the
						// existing node with Parent re-pointed to it.
						if (i + 1 == fieldHierarchy.Count)
						{
							PdfFormFieldHelper.SplitWidget(pdfCosDictionary);
							PdfCosDictionary pdfCosDictionary3 = PdfFormFieldHelper.SplitWidget(fieldHierarchy[i]);
							PdfCosArray pdfCosArray2 = pdfCosDictionary[PdfNames.Kids] as PdfCosArray;
							PdfCosArray pdfCosArray3 = fieldHierarchy[i][PdfNames.Kids] as PdfCosArray;
							for (int k = 0; k < pdfCosArray3.Length; k++)
							{
								PdfCosDictionary pdfCosDictionary4 = pdfCosArray3[k] as PdfCosDictionary;
								pdfCosArray2.Add(pdfCosDictionary4);
								pdfCosDictionary4[PdfNames.Parent] = pdfCosDictionary;
							}
						}
						else
						{
							// If a matched intermediate node has no Kids array, the loop stops
							// without attaching anything.
							if (pdfCosArray == null)
							{
								break;
							}
							continue;
						}
					}
					else
					{
						// This is the first unmatched level. It hangs under the deepest match, or
						// becomes top-level with no Parent, and its own descendants come with it.
						if (pdfCosDictionary != null)
						{
							fieldHierarchy[i][PdfNames.Parent] = pdfCosDictionary;
						}
						else
						{
							fieldHierarchy[i][PdfNames.Parent] = null;
						}
						pdfCosArray.Add(fieldHierarchy[i]);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Removes the field's dictionary from its parent's Kids, then climbs the tree while each
		/// parent is left with empty Kids. Example: a has only kid b. Removing b empties a's Kids,
		/// so a is removed from the form's Fields array.
		/// </summary>
		internal void DetachDatabase(PdfField field)
		{
			PdfCosDictionary pdfCosDictionary = field.FieldDictionary;
			for (PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.Parent] as PdfCosDictionary; pdfCosDictionary2 != null; pdfCosDictionary2 = (pdfCosDictionary[PdfNames.Parent] as PdfCosDictionary))
			{
				PdfCosArray pdfCosArray = pdfCosDictionary2[PdfNames.Kids] as PdfCosArray;
				// Top-level nodes get Parent set to the form dictionary in HideOptions, and that
				// dictionary has no Kids. The walk stops here and the node is removed from Fields
				// below.
				if (pdfCosArray == null)
				{
					break;
				}
				pdfCosDictionary[PdfNames.Parent] = null;
				pdfCosArray.Remove(pdfCosDictionary);
				// The parent still has other kids, so it stays. Clearing the current node skips
				// the removal from the top-level array.
				if (pdfCosArray.Length > 0)
				{
					pdfCosDictionary = null;
					break;
				}
				pdfCosDictionary = pdfCosDictionary2;
			}
			if (pdfCosDictionary != null)
			{
				(CosDictionary[PdfNames.Fields] as PdfCosArray).Remove(pdfCosDictionary);
			}
		}

		/// <summary>
		/// Rebuilds the field list from the COS tree, binds each widget to a page, and clears the
		/// modified flags.
		/// </summary>
		internal void HideOptions()
		{
			if (formDictionary != null)
			{
				fields.Clear();
				PdfCosArray pdfCosArray = formDictionary[PdfNames.Fields] as PdfCosArray;
				for (int i = 0; pdfCosArray != null && i < pdfCosArray.Length; i++)
				{
					PdfCosDictionary pdfCosDictionary = pdfCosArray[i] as PdfCosDictionary;
					// Top-level entries get the form dictionary as Parent, so DetachDatabase can
					// stop there. IsModified is reset so this link alone does not mark them as
					// changed.
					if (pdfCosDictionary != null && pdfCosDictionary[PdfNames.Parent] == null)
					{
						pdfCosDictionary[PdfNames.Parent] = formDictionary;
						pdfCosDictionary.IsModified = false;
					}
				}
				if (pdfCosArray != null)
				{
					PdfFormFieldHelper.CollectFields(pdfCosArray, fields);
				}
				calculatedfields = new PdfCalculatedFieldCollection(this);
				int j = 0;
				while (j < fields.Count)
				{
					PdfField pdfField = fields[j];
					pdfField.Form = this;
					int k = 0;
					while (k < pdfField.Widgets.Count)
					{
						// Stays -1 if no page references the widget. Such a widget keeps no Page
						// and its field is not joined to any page's field list.
						int num = -1;
						for (int l = 0; l < document.Pages.Count; l++)
						{
							PdfCosDictionary contentStreamContainer = document.Pages[l].ContentStreamContainer;
							PdfCosArray pdfCosArray2 = contentStreamContainer[PdfNames.Annots] as PdfCosArray;
							if (pdfCosArray2 == null)
							{
								// Annots may be stored as an indirect reference, which is resolved
								// through the file parser before searching.
								PdfCosIndirectReference pdfCosIndirectReference = contentStreamContainer[PdfNames.Annots] as PdfCosIndirectReference;
								if (pdfCosIndirectReference != null)
								{
									pdfCosArray2 = (document.PdfFile.FileParser.AllocateControl(pdfCosIndirectReference, document.PdfFile.FileParser.SecurityHandler, true, "") as PdfCosArray);
								}
							}
							if (pdfCosArray2 != null)
							{
								if (pdfCosArray2.IndexOf(pdfField.Widgets[k].AnnotationDictionary) != -1)
								{
									num = l;
									break;
								}
								// If the annotation object itself is not in the array, a widget
								// container is also matched by comparing its StubNumber with the
								// object numbers of the indirect references in Annots.
								if (pdfField.Widgets[k].AnnotationDictionary is PdfCosDictionaryContainer pdfCosDictionaryContainer)
								{
									PdfCosIndirectReference pdfCosIndirectReference2 = null;
									for (int m = 0; m < pdfCosArray2.Length; m++)
									{
										pdfCosIndirectReference2 = (pdfCosArray2[m] as PdfCosIndirectReference);
										if (pdfCosIndirectReference2 != null && pdfCosIndirectReference2.ObjectNumber == pdfCosDictionaryContainer.StubNumber)
										{
											num = l;
										}
									}
								}
								if (num != -1)
								{
									break;
								}
							}
						}
						if (num >= 0)
						{
							document.Pages[num].Fields.JoinProcess(pdfField);
							pdfField.Widgets[k].Page = document.Pages[num];
						}
						k++;
					}
					j++;
				}
				// One seed is drawn per rebuild and shared by the whole traversal. Passing false
				// clears the modified state set while loading and linking.
				pdfCosArray = (formDictionary[PdfNames.Fields] as PdfCosArray);
				Dictionary<PdfCosDictionary, bool> processed = new Dictionary<PdfCosDictionary, bool>();
				Random random = new Random();
				if (pdfCosArray != null)
				{
					ResolveMemory(pdfCosArray, false, processed, random.Next());
				}
			}
		}

		/// <summary>
		/// Clears the field list and stores a new AcroForm holding an empty Fields array in the
		/// catalog. The old field dictionaries are no longer reachable from the form, and
		/// calculated fields are left untouched.
		/// </summary>
		internal void RemoveConfig()
		{
			fields.Clear();
			formDictionary = new PdfCosDictionaryContainer();
			formDictionary[PdfNames.Fields] = new PdfCosArray();
			document.PdfFile.Catalog[PdfNames.AcroForm] = formDictionary;
		}

		/// <summary>
		/// Sets or clears the modified state on every field node, and on each node's AP dictionary
		/// and its N entry, by recursing through Kids.
		/// </summary>
		internal void ResolveMemory(PdfCosArray acroFormFields, bool flag, Dictionary<PdfCosDictionary, bool> processed, int seed)
		{
			for (int i = 0; i < acroFormFields.Length; i++)
			{
				// The processed map ensures each dictionary is handled once, even if it is shared
				// or its Kids lead back to an ancestor. A node is recorded before its kids are
				// visited.
				if (acroFormFields[i] is PdfCosDictionary pdfCosDictionary && !processed.ContainsKey(pdfCosDictionary))
				{
					pdfCosDictionary.IsModified = flag;
					processed[pdfCosDictionary] = true;
					PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.Kids] as PdfCosArray;
					if (pdfCosArray != null)
					{
						ResolveMemory(pdfCosArray, flag, processed, seed);
					}
					PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.AP] as PdfCosDictionary;
					if (pdfCosDictionary2 != null)
					{
						pdfCosDictionary2.SetModified(flag, seed);
						if (pdfCosDictionary2[PdfNames.N] is PdfCosDictionary pdfCosDictionary3)
						{
							pdfCosDictionary3.IsModified = flag;
							pdfCosDictionary3.SetModified(flag, seed);
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens the file read-only with shared read access. The finally block closes it whether or
		/// not the import throws, and the catch rethrows the original exception.
		/// </summary>
		public void ImportData(string fileName, PdfFormDataFormat dataFormat)
		{
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				ImportData(fileStream, dataFormat);
			}
			catch
			{
				throw;
			}
			finally
			{
				fileStream?.Close();
			}
		}

		/// <summary>
		/// The formats are tested one after another, so a value that matches none of them imports
		/// nothing.
		/// </summary>
		public void ImportData(Stream stream, PdfFormDataFormat dataFormat)
		{
			if (dataFormat == PdfFormDataFormat.FDF)
			{
				FdfDocument fdfData = FdfDocument.Load(stream);
				SortTextFile(fdfData);
			}
			if (dataFormat == PdfFormDataFormat.XFDF)
			{
				XfdfDocument xfdfData = XfdfDocument.Load(stream);
				SortTextFile(xfdfData);
			}
			if (dataFormat == PdfFormDataFormat.XML)
			{
				FreePlugin(stream);
			}
		}

		internal void SortTextFile(FdfDocument formData)
		{
			// Entries are matched by full field name. Unknown names are skipped, and an exception
			// from one field is swallowed so the remaining entries are still imported.
			for (int i = 0; i < formData.Fields.Count; i++)
			{
				FdfFieldState item = formData.Fields[i];
				PdfField pdfField = fields[item.Name];
				if (pdfField == null)
				{
					continue;
				}
				try
				{
					pdfField.ImportFdfState(item);
				}
				catch
				{
				}
			}
		}

		internal void SortTextFile(XfdfDocument formData)
		{
			XfdfFieldCollection fieldList = formData.Fields;
			// A document without a field collection imports nothing.
			if (fieldList == null)
			{
				return;
			}
			for (int i = 0; i < fieldList.Count; i++)
			{
				PdfField pdfField = fields[fieldList[i].Name];
				if (pdfField == null)
				{
					continue;
				}
				try
				{
					pdfField.RemoveConfig(fieldList[i]);
				}
				catch
				{
				}
			}
		}

		private void FreePlugin(Stream stream)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(stream);
			// The root element must be named exactly "fields"; any other root raises
			// ArgumentException before any field changes.
			if (!(xmlDocument.Root.Name.Value == "fields"))
			{
				throw new ArgumentException("The XML form data stream is not valid");
			}
			PublishDevice(xmlDocument.Root.ChildNodes);
		}

		/// <summary>
		/// Recursively maps XML elements to field values. An element with "value" children supplies
		/// those children's texts as a multi-value array. Otherwise the element's own content is
		/// the single value.
		/// </summary>
		private void PublishDevice(List<XmlNode> childNodes)
		{
			XmlName xmlName = new XmlName("xfdf:original");
			int num = 0;
			while (num < childNodes.Count)
			{
				bool flag = false;
				string content = childNodes[num].Content;
				string[] array = new string[1]
				{
					content
				};
				if (childNodes[num].ChildNodes.Count > 0)
				{
					List<string> list = new List<string>();
					for (int i = 0; i < childNodes[num].ChildNodes.Count; i++)
					{
						if (childNodes[num].ChildNodes[i].Name.LocalName == "value")
						{
							list.Add(childNodes[num].ChildNodes[i].Content);
						}
					}
					if (list.Count > 0)
					{
						array = list.ToArray();
						flag = true;
					}
				}
				XmlNode parentNode = childNodes[num].ParentNode;
				// The lookup name joins ancestor names with dots up to the fields root, using an
				// ancestor's xfdf:original attribute when it has one. The element's own local name
				// is appended only when it supplied value children.
				string text = flag ? childNodes[num].Name.LocalName : "";
				while (!(parentNode.Name.Value == "fields"))
				{
					if (text.Length > 0)
					{
						text = "." + text;
					}
					if (parentNode.Attributes.ContainsKey(xmlName))
					{
						text = parentNode.Attributes[xmlName] + text;
					}
					else
					{
						text = parentNode.Name.Value + text;
					}
					parentNode = parentNode.ParentNode;
				}
				PdfField pdfField = fields[text];
				if (pdfField != null)
				{
					try
					{
						pdfField.ResolveMemory(array);
					}
					catch
					{
					}
				}
				// Elements that supplied value children are not searched further, so their value
				// elements are never treated as fields.
				if (childNodes[num].ChildNodes != null && !flag)
				{
					PublishDevice(childNodes[num].ChildNodes);
				}
				num++;
			}
		}

		public void ExportData(string fileName, PdfFormDataFormat format, string pdfFileName)
		{
			FileStream fileStream = null;
			try
			{
				// FileMode.Create truncates an existing file. The finally block closes the stream
				// even when the export fails.
				fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
				ExportData(fileStream, format, pdfFileName);
			}
			catch
			{
				throw;
			}
			finally
			{
				fileStream?.Close();
			}
		}

		public void ExportData(Stream stream, PdfFormDataFormat format, string pdfFileName)
		{
			// As with import, a format value that matches none of these branches writes nothing to
			// the stream.
			if (format == PdfFormDataFormat.FDF)
			{
				Uncheck(stream, pdfFileName);
			}
			if (format == PdfFormDataFormat.XFDF)
			{
				AttachStub(stream, pdfFileName);
			}
			if (format == PdfFormDataFormat.XML)
			{
				ViewAssistant(stream);
			}
		}

		/// <summary>
		/// Writes an FDF file whose single object 1 holds an /FDF dictionary. That dictionary
		/// carries /F (the given PDF file name), /ID (the document ID twice) and a Fields tree. The
		/// trailer names object 1 as Root.
		/// </summary>
		private void Uncheck(Stream stream, string pdfFileName)
		{
			PdfSaveContext pdfWriter = new PdfSaveContext(1, stream, new PdfNullSecurityHandler(), false);
			pdfWriter.Offsets = new long[2];
			PdfTokenWriter.Write(stream, "%FDF-1.2\n");
			PdfCosDictionaryContainer pdfCosDictionaryContainer = new PdfCosDictionaryContainer();
			long num = pdfCosDictionaryContainer.ProcessDrive(pdfWriter, 1L);
			PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
			pdfCosDictionary[PdfNames.F] = new PdfCosString(pdfFileName);
			PdfCosArray pdfCosArray = new PdfCosArray();
			PdfCosRawString pdfCosRawString = new PdfCosRawString(PdfTokenConverter.FormatHexString(document.ID));
			pdfCosArray.Add(pdfCosRawString);
			pdfCosArray.Add(pdfCosRawString);
			pdfCosDictionary[PdfNames.ID] = pdfCosArray;
			PdfCosArray pdfCosArray2 = new PdfCosArray();
			pdfCosDictionary[PdfNames.Fields] = pdfCosArray2;
			PdfCosArray pdfCosArray3 = formDictionary[PdfNames.Fields] as PdfCosArray;
			if (pdfCosArray3 != null)
			{
				for (int i = 0; i < pdfCosArray3.Length; i++)
				{
					PdfCosDictionary fdfDictionary = pdfCosArray3[i] as PdfCosDictionary;
					ListDevice(pdfCosArray2, fdfDictionary);
				}
			}
			pdfCosDictionaryContainer[PdfNames.FDF] = pdfCosDictionary;
			pdfCosDictionaryContainer.Save(pdfWriter, 1L);
			PdfTokenWriter.Write(stream, "trailer\n<</Root 1 0 R>>\n");
			stream.Flush();
		}

		/// <summary>
		/// Copies only /T, /V and Kids into a new FDF field dictionary. A node without /T is
		/// dropped together with its whole subtree, which leaves nameless widget kids out of the
		/// export.
		/// </summary>
		private void ListDevice(PdfCosArray parentFieldsElement, PdfCosDictionary fdfDictionary)
		{
			PdfCosObject pdfCosObject = fdfDictionary[PdfNames.T];
			if (pdfCosObject != null)
			{
				PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
				pdfCosDictionary[PdfNames.T] = pdfCosObject;
				if (fdfDictionary[PdfNames.Kids] is PdfCosArray pdfCosArray)
				{
					PdfCosArray pdfCosArray2 = new PdfCosArray();
					pdfCosDictionary[PdfNames.Kids] = pdfCosArray2;
					for (int i = 0; i < pdfCosArray.Length; i++)
					{
						PdfCosDictionary fdfDictionary2 = pdfCosArray[i] as PdfCosDictionary;
						ListDevice(pdfCosArray2, fdfDictionary2);
					}
				}
				if (fdfDictionary[PdfNames.V] != null)
				{
					pdfCosDictionary[PdfNames.V] = fdfDictionary[PdfNames.V];
				}
				parentFieldsElement.Add(pdfCosDictionary);
			}
		}

		/// <summary>
		/// Writes XFDF with the f/href file name, the document ID in ids, and the field tree. The
		/// writer is flushed but never disposed, so the caller's stream stays open.
		/// </summary>
		private void AttachStub(Stream stream, string pdfFileName)
		{
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(stream, settings);
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("", "xfdf", "http://ns.adobe.com/xfdf/");
			xmlWriter.WriteAttributeString("xmlns", "http://ns.adobe.com/xfdf/");
			xmlWriter.WriteStartElement("f");
			xmlWriter.WriteAttributeString("href", pdfFileName);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("ids");
			string value = PdfTokenConverter.FormatHexString(document.ID);
			// Drops the first and last characters of the formatted hex string, keeping only the
			// hex digits between them. The same value is written as both original and modified.
			value = value.Substring(1, value.Length - 2);
			xmlWriter.WriteAttributeString("original", value);
			xmlWriter.WriteAttributeString("modified", value);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("fields");
			PdfCosArray pdfCosArray = CosDictionary[PdfNames.Fields] as PdfCosArray;
			if (pdfCosArray != null)
			{
				for (int i = 0; i < pdfCosArray.Length; i++)
				{
					PdfCosDictionary fdfDictionary = pdfCosArray[i] as PdfCosDictionary;
					HideServer(xmlWriter, fdfDictionary);
				}
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.Flush();
		}

		private void HideServer(System.Xml.XmlWriter xmlWriter, PdfCosDictionary fdfDictionary)
		{
			string text = fdfDictionary.GetKeyValueAsString("/T", "");
			string text2 = fdfDictionary.GetKeyValueAsString("/V", "");
			PdfCosArray pdfCosArray = fdfDictionary[PdfNames.V] as PdfCosArray;
			PdfCosArray pdfCosArray2 = fdfDictionary[PdfNames.Kids] as PdfCosArray;
			// Skips nodes that have neither a name nor kids, such as widget annotations. A
			// nameless node with kids still produces an element with an empty name attribute.
			if (text == "" && pdfCosArray2 == null)
			{
				return;
			}
			xmlWriter.WriteStartElement("field");
			xmlWriter.WriteAttributeString("name", text);
			if (pdfCosArray2 != null)
			{
				for (int i = 0; i < pdfCosArray2.Length; i++)
				{
					PdfCosDictionary fdfDictionary2 = pdfCosArray2[i] as PdfCosDictionary;
					HideServer(xmlWriter, fdfDictionary2);
				}
			}
			// An array value produces one value element per item, using each item's ToString. A
			// scalar name value loses its leading slash and is unescaped, so "/Yes" is written as
			// Yes.
			if (pdfCosArray != null)
			{
				for (int j = 0; j < pdfCosArray.Length; j++)
				{
					xmlWriter.WriteStartElement("value");
					xmlWriter.WriteString(pdfCosArray[j].ToString());
					xmlWriter.WriteEndElement();
				}
			}
			else if (text2 != "")
			{
				xmlWriter.WriteStartElement("value");
				if (text2.StartsWith("/"))
				{
					text2 = text2.Substring(1);
					text2 = PdfSyntaxHelper.UnescapeName(text2);
				}
				xmlWriter.WriteString(text2);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes the field tree as nested elements named after each field's /T, under a fields
		/// root. FreePlugin expects that root when reading the data back.
		/// </summary>
		private void ViewAssistant(Stream stream)
		{
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(stream, settings);
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("fields");
			PdfCosArray pdfCosArray = CosDictionary[PdfNames.Fields] as PdfCosArray;
			if (pdfCosArray != null)
			{
				for (int i = 0; i < pdfCosArray.Length; i++)
				{
					PdfCosDictionary fdfDictionary = pdfCosArray[i] as PdfCosDictionary;
					BuildControl(xmlWriter, fdfDictionary);
				}
			}
			xmlWriter.WriteEndElement();
			xmlWriter.Flush();
		}

		private void BuildControl(System.Xml.XmlWriter xmlWriter, PdfCosDictionary xfdfDictionary)
		{
			string text = xfdfDictionary.GetKeyValueAsString("/T", "");
			string text2 = xfdfDictionary.GetKeyValueAsString("/V", "");
			PdfCosArray pdfCosArray = xfdfDictionary[PdfNames.V] as PdfCosArray;
			PdfCosArray pdfCosArray2 = xfdfDictionary[PdfNames.Kids] as PdfCosArray;
			// Nameless nodes are skipped together with all of their kids.
			if (!(text != ""))
			{
				return;
			}
			// XML element names cannot start with a digit, so such a field becomes a "field"
			// element carrying the name in xfdf:original. PublishDevice reads that attribute back
			// when it rebuilds names.
			if (char.IsDigit(text[0]))
			{
				xmlWriter.WriteStartElement("field");
				xmlWriter.WriteAttributeString("xfdf", "original", "http://ns.adobe.com/xfdf/", text);
			}
			else
			{
				xmlWriter.WriteStartElement(text);
			}
			if (pdfCosArray2 != null)
			{
				for (int i = 0; i < pdfCosArray2.Length; i++)
				{
					PdfCosDictionary xfdfDictionary2 = pdfCosArray2[i] as PdfCosDictionary;
					BuildControl(xmlWriter, xfdfDictionary2);
				}
			}
			if (pdfCosArray != null)
			{
				for (int j = 0; j < pdfCosArray.Length; j++)
				{
					xmlWriter.WriteStartElement("value");
					xmlWriter.WriteString(pdfCosArray[j].ToString());
					xmlWriter.WriteEndElement();
				}
			}
			else if (text2 != "")
			{
				if (text2.StartsWith("/"))
				{
					text2 = text2.Substring(1);
					text2 = PdfSyntaxHelper.UnescapeName(text2);
				}
				// A scalar value is written as the element's text, with no value wrapper. Array
				// values use value children, which is how PublishDevice tells multi-value leaves
				// apart.
				xmlWriter.WriteString(text2);
			}
			xmlWriter.WriteEndElement();
		}

		public void FlattenFields()
		{
			// Every page is flattened with cleanup set to false. RemoveConfig then replaces the
			// AcroForm, leaving the document with no form fields.
			bool cleanup = false;
			for (int i = 0; i < document.Pages.Count; i++)
			{
				document.Pages[i].FlattenFields(cleanup);
			}
			RemoveConfig();
		}

		public void FlattenField(PdfField field)
		{
			FlattenField(field, null);
		}

		public void FlattenField(PdfField field, PdfStructureElement structureElement)
		{
			// Walks from the last widget downwards, so the indices still to be visited do not
			// shift if Flatten removes an entry from field.Widgets. The field itself stays in the
			// form's collection.
			for (int num = field.Widgets.Count - 1; num >= 0; num--)
			{
				field.Widgets[num].Flatten(structureElement);
			}
		}
	}
}
