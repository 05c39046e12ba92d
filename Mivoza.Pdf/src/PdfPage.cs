/*
 * Wraps one PDF page dictionary and keeps its boxes, rotation, annotations, form fields, optional
 * content groups and drawing surfaces in step with the dictionary entries. A page is built either
 * new, with US Letter media and its own content streams, or from a parsed dictionary, which
 * ResolveAnnotationStructure, LoadFields and LoadOptionalContentGroups then fill in. Drawing goes
 * to one of two PdfPageGraphics surfaces whose streams sit before or after the existing content,
 * and AddGraphics wraps that content in a q/Q pair. Changing the crop box or rotation, or the
 * media box while no crop box is set, restarts the surfaces against the effective box. Save,
 * SaveImages and SaveGraphics number and write objects through the document's SaveSerializer, and
 * Save then strips the page down to Parent, Resources and Type.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf
{
	public class PdfPage : PdfContentStreamContainer
	{
		bool m_needsXfaCollation = false;
		internal bool NeedsXfaCollation { get { return m_needsXfaCollation; } set { m_needsXfaCollation = value; } }

		private PdfFixedDocument m_document;
		private PdfAnnotationCollection m_annotations;
		private PdfFieldCollection m_fields;
		/// <summary>
		/// The surface returned by Graphics. It points at m_defaultGraphics or m_overlayGraphics,
		/// and Save sets it to null.
		/// </summary>
		private PdfPageGraphics m_graphics;
		/// <summary>
		/// Surface whose header, content and data streams are appended after the existing content,
		/// so its drawing lands on top of that content.
		/// </summary>
		private PdfPageGraphics m_defaultGraphics;
		/// <summary>
		/// Surface whose three streams are inserted at the front of /Contents, ahead of the q that
		/// opens the existing content, so its drawing lands beneath that content. Only AddGraphics
		/// with bit 2 of the position creates it.
		/// </summary>
		private PdfPageGraphics m_overlayGraphics;
		/// <summary>
		/// InitializeBoxes clamps a loaded crop box edge by edge into this box.
		/// </summary>
		private PdfStandardRectangle m_mediaBox;
		private PdfStandardRectangle m_cropBox;
		private PdfStandardRectangle m_artBox;
		private PdfStandardRectangle m_trimBox;
		private PdfStandardRectangle m_bleedBox;
		private PdfViewportCollection m_viewports;
		private PdfOptionalContentGroupCollection m_ocgs;

		/// <summary>
		/// Builds a page over a dictionary read from a file. A graphicsPosition above zero makes
		/// AddGraphics add drawing surfaces now. hasAnnotations and hasFields only create empty
		/// collections, which ResolveAnnotationStructure fills later, so with either flag false
		/// that collection stays null.
		/// </summary>
		internal PdfPage(PdfCosDictionaryContainer cosDictionaryContainer, int graphicsPosition, bool hasAnnotations, bool hasFields)
			: base(cosDictionaryContainer)
		{
			// Boxes are read first because AddGraphics starts its surfaces against the crop box or
			// the media box.
			InitializeBoxes(this.ContentStreamContainer);

			if (graphicsPosition > 0)
			{
				// this will initialize m_defaultGraphics and m_overlayGraphics and add content to contents 
				// stream so that graphics state will not affect existing content when default graphics is selected.
				this.AddGraphics(graphicsPosition);
			}


			if (hasAnnotations)
			{
				m_annotations = new PdfAnnotationCollection(this); // use empty collection
																   // annotations will be loaded in ResolveAnnotationStructure and added to collection.
			}

			if (hasFields)
			{
				m_fields = new PdfFieldCollection(null);
				m_fields.UpdateActivator = this;
				// fields will be loaded in ResolveAnnotationStructure and added to collection.
			}

			// A /VP array, when present, is wrapped as the Viewports collection; otherwise the
			// getter returns null.
			PdfCosArray viewports = this.CosDictionary[PdfNames.VP] as PdfCosArray;
			if (viewports != null)
			{
				m_viewports = new PdfViewportCollection(viewports);
			}

			m_ocgs = new PdfOptionalContentGroupCollection();
		}

		/// <summary>
		/// Creates a blank page: a /Type /Page dictionary with empty /Resources and a /Contents
		/// array holding only the default surface's header, content and data streams, in that
		/// order. There is no overlay surface, so SetGraphicsPosition leaves drawing on the default
		/// one.
		/// </summary>
		public PdfPage()
			: base(new PdfCosDictionaryContainer())
		{
			m_defaultGraphics = new PdfPageGraphics(this);

			this.ContentStreamContainer[PdfNames.Type] = PdfNames.Page;
			this.ContentStreamContainer[PdfNames.Resources] = new PdfCosDictionary();

			PdfCosArray contents = new PdfCosArray();
			this.ContentStreamContainer[PdfNames.Contents] = contents;

			contents.Add(m_defaultGraphics.HeaderStream);
			contents.Add(m_defaultGraphics.ContentStream);
			contents.Add(m_defaultGraphics.DataStream);


			// 612 by 792 points is 8.5 by 11 inches at 72 points per inch. InitializeBoxes uses
			// the same default when a loaded page has no media box.
			this.MediaBox = new PdfStandardRectangle(0, 0, 612, 792);

			m_defaultGraphics.StartContent(m_cropBox != null ? m_cropBox : m_mediaBox);

			m_graphics = m_defaultGraphics;

			// Unlike the loading constructor, a new page always gets empty annotation and field
			// collections.
			m_annotations = new PdfAnnotationCollection(this);
			m_fields = new PdfFieldCollection(null);
			m_fields.UpdateActivator = this;

			m_ocgs = new PdfOptionalContentGroupCollection();
		}

		/// <summary>
		/// Reads the page boxes and rotation. Each one is looked up through
		/// PdfPageHelper.GetInheritedAttribute, so values set on an ancestor apply. A media box or
		/// crop box that is not a four-number array throws PdfInvalidDataException, while a
		/// malformed art, trim or bleed box is skipped and stays null.
		/// </summary>
		private void InitializeBoxes(PdfCosDictionaryContainer pageContainer)
		{
			PdfCosDictionary resources = pageContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resources != null)
			{
				resources[PdfNames.Type] = null; // will be set on save only if actually needed.
			}

			PdfCosArray mediaBoxPdfArray = PdfPageHelper.GetInheritedAttribute(pageContainer, PdfNames.MediaBox) as PdfCosArray;
			if (mediaBoxPdfArray != null)
			{
				if (mediaBoxPdfArray.Length == 4)
				{
					m_mediaBox = new PdfStandardRectangle(mediaBoxPdfArray);
				}
				else
				{
					throw new PdfInvalidDataException("Invalid page definition. MediaBox array has not 4 elements.");
				}
			}
			else
			{
				// Default for US Letter
				this.MediaBox = new PdfStandardRectangle(0, 0, 612, 792);
			}

			PdfCosArray cropBoxPdfArray = PdfPageHelper.GetInheritedAttribute(pageContainer, PdfNames.CropBox) as PdfCosArray;
			if (cropBoxPdfArray != null)
			{
				if (cropBoxPdfArray.Length == 4)
				{
					// The crop box is clamped edge by edge into the media box. For example, crop
					// [-10 0 700 800] against media [0 0 612 792] becomes [0 0 612 792].
					m_cropBox = new PdfStandardRectangle(cropBoxPdfArray);
					if (m_cropBox.LLX < m_mediaBox.LLX) m_cropBox.LLX = m_mediaBox.LLX;
					if (m_cropBox.LLY < m_mediaBox.LLY) m_cropBox.LLY = m_mediaBox.LLY;
					if (m_cropBox.URX > m_mediaBox.URX) m_cropBox.URX = m_mediaBox.URX;
					if (m_cropBox.URY > m_mediaBox.URY) m_cropBox.URY = m_mediaBox.URY;
				}
				else
				{
					throw new PdfInvalidDataException("Invalid page definition. CropBox array has not 4 elements.");
				}
			}

			PdfCosArray artBoxPdfArray = PdfPageHelper.GetInheritedAttribute(pageContainer, PdfNames.ArtBox) as PdfCosArray;
			if (artBoxPdfArray != null)
			{
				if (artBoxPdfArray.Length == 4)
				{
					m_artBox = new PdfStandardRectangle(artBoxPdfArray);
				}
			}

			PdfCosArray trimBoxPdfArray = PdfPageHelper.GetInheritedAttribute(pageContainer, PdfNames.TrimBox) as PdfCosArray;
			if (trimBoxPdfArray != null)
			{
				if (trimBoxPdfArray.Length == 4)
				{
					m_trimBox = new PdfStandardRectangle(trimBoxPdfArray);
				}
			}

			PdfCosArray bleedBoxPdfArray = PdfPageHelper.GetInheritedAttribute(pageContainer, PdfNames.BleedBox) as PdfCosArray;
			if (bleedBoxPdfArray != null)
			{
				if (bleedBoxPdfArray.Length == 4)
				{
					m_bleedBox = new PdfStandardRectangle(bleedBoxPdfArray);
				}
			}

			// Read page rotation.
			PdfCosNumber rotationPdfNumber = PdfPageHelper.GetInheritedAttribute(pageContainer, PdfNames.Rotate) as PdfCosNumber;
			if (rotationPdfNumber != null)
			{
				// /Rotate is normalised into 0..359 the same way as in the Rotation getter, so -90
				// becomes 270 and 450 becomes 90.
				int rotation = (int)rotationPdfNumber.Value;
				rotation = rotation % 360;
				if (rotation < 0) rotation = rotation + 360;
				switch (rotation)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						break;
					// Any other angle, such as 45, is replaced by writing /Rotate 0 on this page's
					// own dictionary through the Rotation setter.
					default:
						this.Rotation = 0;
						break;
				}
			}
		}

		/// <summary>
		/// Builds OptionalContentGroups from the /Properties entries in this page's own /Resources
		/// whose /Type is /OCG. Default states come from the /D configuration of the given
		/// /OCProperties dictionary, which may be null. Groups are matched to the /ON, /OFF and
		/// /Locked arrays by comparing each indirect reference's object number with the
		/// dictionary's original object number. Direct entries in those arrays are ignored.
		/// </summary>
		internal void LoadOptionalContentGroups(PdfCosDictionary dOfOCProperties)
		{
			PdfCosArray onOCGs = null;
			PdfCosArray offOCGs = null;
			PdfCosArray lockedOCGs = null;
			PdfCosDictionary defaultConfig;

			if (dOfOCProperties != null)
			{
				defaultConfig = dOfOCProperties[PdfNames.D] as PdfCosDictionary;
				if (defaultConfig != null)
				{
					onOCGs = defaultConfig[PdfNames.ON] as PdfCosArray;
					offOCGs = defaultConfig[PdfNames.OFF] as PdfCosArray;
					lockedOCGs = defaultConfig[PdfNames.Locked] as PdfCosArray;
				}
			}

			PdfCosDictionary resources = this.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resources != null)
			{
				PdfCosDictionary properties = resources[PdfNames.Properties] as PdfCosDictionary;
				if (properties != null)
				{
					// BatchBuildMenu stays true for the whole loop and is reset after it, so the
					// collection receives the groups as one batch.
					m_ocgs.BatchBuildMenu = true;
					foreach (string propName in properties.Keys)
					{
						PdfCosDictionaryContainer prop = properties[propName] as PdfCosDictionaryContainer;
						if (prop != null)
						{
							if (prop.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
							{
								PdfOptionalContentGroup ocGroup = new PdfOptionalContentGroup((PdfCosDictionary)prop);
								m_ocgs.UpdateActivator(propName, ocGroup);

								// Without an /ON array every group starts On; with one, only the
								// listed groups are set On here.
								if (onOCGs != null)
								{
									for (int i = 0; i < onOCGs.Length; i++)
									{
										PdfCosIndirectReference ref_on = onOCGs[i] as PdfCosIndirectReference;
										if (ref_on != null)
										{
											if (ref_on.ObjectNumber == prop.OriginalObjectNumber)
											{
												ocGroup.DefaultState = PdfOptionalContentGroupDefaultState.On;
											}
										}
									}
								}
								else
								{
									ocGroup.DefaultState = PdfOptionalContentGroupDefaultState.On;
								}

								// /OFF is applied after /ON, so a group listed in both ends up
								// Off.
								if (offOCGs != null)
								{
									for (int i = 0; i < offOCGs.Length; i++)
									{
										PdfCosIndirectReference ref_off = offOCGs[i] as PdfCosIndirectReference;
										if (ref_off != null)
										{
											if (ref_off.ObjectNumber == prop.OriginalObjectNumber)
											{
												ocGroup.DefaultState = PdfOptionalContentGroupDefaultState.Off;
											}
										}
									}
								}

								if (lockedOCGs != null)
								{
									for (int i = 0; i < lockedOCGs.Length; i++)
									{
										PdfCosIndirectReference locked = lockedOCGs[i] as PdfCosIndirectReference;
										if (locked != null)
										{
											if (locked.ObjectNumber == prop.OriginalObjectNumber)
											{
												ocGroup.Locked = true;
											}
										}
									}
								}
							}
						}
					}
					m_ocgs.BatchBuildMenu = false;
				}
			}
		}

		/// <summary>
		/// Makes /Contents an array and adds drawing surfaces chosen by bit flags. Value 1 appends
		/// the default surface after the existing content, value 2 puts the overlay surface in
		/// front of it, and 0 adds neither but still wraps the content. For example, 3 gives
		/// [overlay header, content, data, q, existing streams..., Q, default header, content,
		/// data]. Graphics is left on the default surface because bit 1 is handled after bit 2.
		/// </summary>
		internal void AddGraphics(int graphicsPosition)
		{
			PdfCosArray contents = null;
			// A missing /Contents becomes an empty array, so the page ends up with only the q and
			// Q streams.
			if (this.ContentStreamContainer[PdfNames.Contents] == null)
			{
				contents = new PdfCosArray();
				this.ContentStreamContainer[PdfNames.Contents] = contents;
			}
			else
			{
				contents = this.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			}

			// The cast above yields null for both a single stream and an indirect reference, and
			// this branch handles both. Any other value is replaced by an empty array.
			if (contents == null)
			{
				// Contents is a single stream or a reference to a stream, wrap it in an array.
				contents = new PdfCosArray();
				PdfCosStream contentStream = this.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
				if (contentStream != null)
				{
					contents.Add(contentStream);
				}
				else
				{
					PdfCosIndirectReference contentReference = this.ContentStreamContainer[PdfNames.Contents] as PdfCosIndirectReference;
					if (contentReference != null)
					{
						contents.Add(contentReference);
					}
				}
				this.ContentStreamContainer[PdfNames.Contents] = contents;
			}

			if ((graphicsPosition & 2) == 2)
			{
				m_overlayGraphics = new PdfPageGraphics(this);
				m_overlayGraphics.CurrentGraphicsState.StrokeColorSpace = null;
				m_overlayGraphics.CurrentGraphicsState.FillColorSpace = null;
				m_graphics = m_overlayGraphics;
			}

			if ((graphicsPosition & 1) == 1)
			{
				m_defaultGraphics = new PdfPageGraphics(this);
				m_defaultGraphics.CurrentGraphicsState.StrokeColorSpace = null;
				m_defaultGraphics.CurrentGraphicsState.FillColorSpace = null;
				m_graphics = m_defaultGraphics;
			}

			// Enclose existing content in a save/restore graphics state pair.
			PdfCosStream envelopeStart = new PdfCosStream();
			// The library-specific /MIVOZA.Pdf:Type key marks this opening q stream as the page
			// envelope.
			envelopeStart["/MIVOZA.Pdf:Type"] = new PdfCosName("/PageEnvelope");
			envelopeStart.InternalStream = new PdfBlockStream();
			PdfTokenWriter.Write(envelopeStart.InternalStream, " q\n");
			// The q goes in at index 0 before the overlay streams are inserted, so the overlay
			// ends up ahead of it and outside the saved state.
			contents.Insert(0, envelopeStart);

			PdfCosStream envelopeEnd = new PdfCosStream();
			envelopeEnd.InternalStream = new PdfBlockStream();
			PdfTokenWriter.Write(envelopeEnd.InternalStream, " Q\n");
			// Q is appended before the default streams are added, so state changes made by the
			// existing content are undone before the default surface draws.
			contents.Add(envelopeEnd);

			if ((graphicsPosition & 2) == 2)
			{
				contents.Insert(0, m_overlayGraphics.HeaderStream);
				contents.Insert(1, m_overlayGraphics.ContentStream);
				contents.Insert(2, m_overlayGraphics.DataStream);
				// StartContent runs only after the streams are placed. It uses the crop box when
				// present and the media box otherwise.
				m_overlayGraphics.StartContent(m_cropBox != null ? m_cropBox : m_mediaBox);
			}

			if ((graphicsPosition & 1) == 1)
			{
				contents.Add(m_defaultGraphics.HeaderStream);
				contents.Add(m_defaultGraphics.ContentStream);
				contents.Add(m_defaultGraphics.DataStream);
				m_defaultGraphics.StartContent(m_cropBox != null ? m_cropBox : m_mediaBox);
			}
		}

		/// <summary>
		/// Fills Annotations from /Annots, which may be a direct array or an indirect reference.
		/// Indirect references are resolved through the document's parser, so Document must already
		/// be set when any are present. Each resolved dictionary gets /P pointing at this page.
		/// Widgets go through the field collection when one exists, and everything else is built by
		/// PdfAnnotation.AllocatePackage. A final pass links popups to their parents.
		/// </summary>
		internal void ResolveAnnotationStructure()
		{
			PdfCosArray annots = this.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			if (annots == null)
			{
				PdfCosIndirectReference annotsReference = this.ContentStreamContainer[PdfNames.Annots] as PdfCosIndirectReference;
				if (annotsReference != null)
				{
					annots = m_document.PdfFile.FileParser.AllocateControl(annotsReference, m_document.PdfFile.SecurityHandler, true, "") as PdfCosArray;
				}
			}

			if (annots == null)
			{
				return;
			}

			for (int i = 0; i < annots.Length; i++)
			{
				PdfAnnotation annotation = null;
				PdfCosDictionary annotDictionary = annots[i] as PdfCosDictionary;
				if (annotDictionary == null)
				{
					PdfCosIndirectReference annotReference = annots[i] as PdfCosIndirectReference;
					if (annotReference != null)
					{
						annotDictionary = m_document.PdfFile.FileParser.AllocateControl(annotReference, m_document.PdfFile.SecurityHandler, true, "") as PdfCosDictionary;
					}
				}

				if (annotDictionary != null)
				{
					// The /P write, like the rest of loading, does not count as an edit:
					// IsModified is cleared after the annotation is added.
					annotDictionary[PdfNames.P] = this.ContentStreamContainer;
					string subtype = annotDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
					if (subtype == "")
					{
						// An entry with no /Subtype and no /Type /Annot is treated as a container
						// and replaced in the array by its kid dictionaries.
						if (annotDictionary.GetKeyValueAsString(PdfNames.Type, "") != "/Annot")
						{
							// Not an annotation: replace the entry with its kids.
							PdfCosArray kids = annotDictionary[PdfNames.Kids] as PdfCosArray;
							if (kids != null)
							{
								int insertedCount = 0;
								for (int j = 0; j < kids.Length; j++)
								{
									PdfCosDictionary kid = kids[j] as PdfCosDictionary;
									if (kid != null)
									{
										// Kids are inserted right after the container. The
										// container is then removed and i is stepped back, so the
										// first kid is processed next. For [A, F(K1, K2), B] at i
										// = 1 the array becomes [A, F, K1, K2, B], then [A, K1,
										// K2, B], and the loop resumes at K1. Kids held as
										// indirect references are not dictionaries here, so they
										// are not inserted.
										annots.Insert(i + insertedCount + 1, kid);
										insertedCount++;
									}
								}
							}
							annots.RemoveAt(i);
							i--;
							continue;
						}
					}

					if (subtype == "/Widget" && m_fields != null)
					{
						// InsertGroup is tried first. When it returns null, a standalone field is
						// created from the dictionary, and its first widget, if any, becomes the
						// annotation.
						annotation = m_fields.InsertGroup(annotDictionary);
						if (annotation == null)
						{
							PdfField field = PdfFormFieldHelper.CreateField(annotDictionary, false);
							if (field.Widgets.Count > 0)
							{
								annotation = field.Widgets[0];
							}
						}
					}

					if (annotation == null)
					{
						// This branch is also reached when a widget produced no annotation or when
						// the page has no field collection.
						annotation = PdfAnnotation.AllocatePackage(annotDictionary);
					}

					m_annotations.Add(annotation);
					annotDictionary.IsModified = false;
				}
			}

			// Link popups to their parent annotations.
			for (int i = 0; i < m_annotations.Count; i++)
			{
				if (m_annotations[i].Type == PdfAnnotationType.Popup)
				{
					PdfPopupAnnotation popup = m_annotations[i] as PdfPopupAnnotation;
					// Parents are matched by reference to the same dictionary object, so Parent
					// stays unset when the parent is not one of this page's loaded annotations.
					if (popup.AnnotationDictionary[PdfNames.Parent] != null)
					{
						for (int j = 0; j < m_annotations.Count; j++)
						{
							if (popup.AnnotationDictionary[PdfNames.Parent] == m_annotations[j].AnnotationDictionary)
							{
								popup.Parent = m_annotations[j];
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces each widget annotation with the first widget of a field built from a qualified
		/// copy of its dictionary, with /AcroForm set to the given form, and adds that field to
		/// Fields. It relies on ResolveAnnotationStructure having run and on both collections
		/// existing. ConnectRegistry is on only while this method runs.
		/// </summary>
		internal void LoadFields(PdfCosDictionary acroForm)
		{
			m_fields.ConnectRegistry = true;
			for (int i = 0; i < m_annotations.Count; i++)
			{
				if (m_annotations[i].AnnotationDictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
				{
					PdfCosDictionary fieldDictionary = PdfFormFieldHelper.GetQualifiedCopy(m_annotations[i].AnnotationDictionary);
					if (fieldDictionary != null)
					{
						fieldDictionary[PdfNames.AcroForm] = acroForm;
						PdfField field = PdfFormFieldHelper.CreateField(fieldDictionary, true);
						// Replacing by index keeps the widget at the same position in Annotations.
						m_annotations[i] = field.Widgets[0];
						m_fields.Add(field);
					}
				}
			}
			m_fields.ConnectRegistry = false;
		}

		/// <summary>
		/// Draws visible widget appearances into page content and removes all widgets and fields.
		/// Drawing goes to a /Contents stream tagged with the library's FormFieldsLayer type. An
		/// existing tagged stream is reused, so repeated flattening adds to the same stream.
		/// Otherwise a new stream is created and appended only if something was drawn.
		/// </summary>
		internal void FlattenFields(bool renderDefaultAppearance)
		{
			PdfCosStream flattenedStream = null;
			bool isNewStream = true;
			if (this.ContentStreamContainer != null)
			{
				// A page loaded without its graphics may still hold a single stream or none; it is
				// wrapped into an array by AddGraphics, as the constructors and a graphics load leave it.
				if (!(this.ContentStreamContainer[PdfNames.Contents] is PdfCosArray))
				{
					AddGraphics(0);
				}
				PdfCosArray contents = this.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream contentStream = contents[i] as PdfCosStream;
					if (contentStream != null)
					{
						// If several streams carry the tag, the last one found is used.
						if (contentStream.GetKeyValueAsString(PdfLibraryNames.Type, "") == PdfLibraryNames.FormFieldsLayer.Value)
						{
							flattenedStream = contentStream;
							isNewStream = false;
						}
					}
				}

				if (flattenedStream == null)
				{
					flattenedStream = new PdfCosStream();
					flattenedStream[PdfLibraryNames.Type] = PdfLibraryNames.FormFieldsLayer;
					flattenedStream.InternalStream = new PdfBlockStream();
				}

				bool hasFlattenedContent = false;
				int annotationIndex = 0;
				// The index advances only when an entry is kept, because removing a widget shifts
				// the next entry into the same index.
				while (annotationIndex < m_annotations.Count)
				{
					PdfFieldWidget widget = m_annotations[annotationIndex] as PdfFieldWidget;
					if (widget != null)
					{
						// Hidden widgets are removed without being drawn. VisibleNonPrintable
						// widgets are drawn into page content just like Visible ones.
						if (widget.Visibility == PdfFieldWidgetVisibility.Visible || widget.Visibility == PdfFieldWidgetVisibility.VisibleNonPrintable)
						{
							widget.OrderSolution(flattenedStream.InternalStream, renderDefaultAppearance);
							hasFlattenedContent = true;
						}
						m_annotations.Remove(widget);
					}
					else
					{
						annotationIndex++;
					}
				}

				m_fields.Clear();
				// A reused layer is already in /Contents, so only a new stream needs adding.
				if (hasFlattenedContent && isNewStream)
				{
					contents.Add(flattenedStream);
				}
			}
		}

		/// <summary>
		/// Passes the inherited resources to WriteEmbeddedFonts together with a new visited map,
		/// then calls DetachPath on each annotation.
		/// </summary>
		internal void DetachFromDocument()
		{
			PdfCosDictionary resources = GetInheritedResources();
			if (resources != null)
			{
				Dictionary<PdfCosDictionary, PdfCosDictionary> visited = new Dictionary<PdfCosDictionary, PdfCosDictionary>();
				PdfPageHelper.WriteEmbeddedFonts(resources, visited);
			}

			if (m_annotations != null)
			{
				for (int i = 0; i < m_annotations.Count; i++)
				{
					m_annotations[i].DetachPath();
				}
			}
		}

		/// <summary>
		/// Writes a graphics state restore into the current surface's content stream.
		/// </summary>
		internal override void DetachWindow()
		{
			ContentStreamWriter.RestoreGraphicsState(m_graphics.ContentStream.InternalStream);
		}

		/// <summary>
		/// Empties the current surface's content stream and writes the page transform for the crop
		/// box, or the media box when none is set, together with the rotation.
		/// </summary>
		internal override void SplitPage()
		{
			m_graphics.ContentStream.InternalStream.SetLength(0);
			PdfStandardRectangle graphicsBox = m_cropBox != null ? m_cropBox : m_mediaBox;
			ContentStreamWriter.WritePageTransform(m_graphics.ContentStream.InternalStream, graphicsBox.LLX, graphicsBox.LLY, graphicsBox.URX, graphicsBox.URY, this.Rotation);
		}

		/// <summary>
		/// Looks up a group by name in OptionalContentGroups.
		/// </summary>
		internal override PdfOptionalContentGroup GetOptionalContentGroup(string name)
		{
			return OptionalContentGroups[name];
		}

		public PdfCosDictionary CosDictionary => base.contentStreamContainer;

		public PdfFixedDocument Document { get { return m_document; } internal set { m_document = value; } }

		public PdfAnnotationCollection Annotations => m_annotations;

		public PdfFieldCollection Fields => this.m_fields;

		/// <summary>
		/// The setter has no effect unless the current surface is the overlay and the value is
		/// null. In that case drawing falls back to the default surface and the overlay is dropped.
		/// </summary>
		public PdfPageGraphics Graphics { get { return m_graphics; } internal set { if (m_graphics == m_overlayGraphics) if (value == null) { m_graphics = m_defaultGraphics; m_overlayGraphics = null; } } }

		/// <summary>
		/// A null value throws. Assigning a different rectangle writes /MediaBox onto this page's
		/// own dictionary, even when the old value was inherited.
		/// </summary>
		public PdfStandardRectangle MediaBox
		{
			get { return m_mediaBox; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("MediaBox", "MediaBox cannot be null.");
				}

				if (m_mediaBox != value)
				{
					m_mediaBox = value;
					this.ContentStreamContainer[PdfNames.MediaBox] = m_mediaBox.MediaBoxArray;
				}

				if (m_cropBox == null)
				{
					// m_cropBox is null, meaning page content is limited by media box and 
					// graphics state has to be updated with new media box dimensions.

					if (m_overlayGraphics != null)
					{
						m_overlayGraphics.StartContent(m_mediaBox);
					}
					if (m_defaultGraphics != null)
					{
						m_defaultGraphics.StartContent(m_mediaBox);
					}
				}
			}
		}
		/// <summary>
		/// A null value removes /CropBox, so content falls back to the media box. In every case
		/// both surfaces restart against the resulting box. Width and Height rely on this, since
		/// they apply new sizes through this setter.
		/// </summary>
		public PdfStandardRectangle CropBox
		{
			get { return m_cropBox; }
			set
			{
				if (value == null)
				{
					this.ContentStreamContainer.RemoveKey("/CropBox");
					m_cropBox = value;
				}
				else
				{
					if (m_cropBox != value)
					{
						m_cropBox = value;
						this.ContentStreamContainer[PdfNames.CropBox] = m_cropBox.MediaBoxArray;
					}
				}

				if (m_overlayGraphics != null)
				{
					m_overlayGraphics.StartContent(m_cropBox != null ? m_cropBox : m_mediaBox);
				}
				if (m_defaultGraphics != null)
				{
					m_defaultGraphics.StartContent(m_cropBox != null ? m_cropBox : m_mediaBox);
				}
			}
		}

		public PdfStandardRectangle ArtBox
		{
			get { return m_artBox; }
			set
			{
				if (value == null)
				{
					this.ContentStreamContainer.RemoveKey("/ArtBox");
					m_artBox = value;
				}
				else
				{
					if (m_artBox != value)
					{
						m_artBox = value;
						this.ContentStreamContainer[PdfNames.ArtBox] = m_artBox.MediaBoxArray;
					}
				}
			}
		}

		public PdfStandardRectangle TrimBox
		{
			get { return m_trimBox; }
			set
			{
				if (value == null)
				{
					this.ContentStreamContainer.RemoveKey("/TrimBox");
					m_trimBox = value;
				}
				else
				{
					if (m_trimBox != value)
					{
						m_trimBox = value;
						this.ContentStreamContainer[PdfNames.TrimBox] = m_trimBox.MediaBoxArray;
					}
				}
			}
		}

		public PdfStandardRectangle BleedBox
		{
			get { return m_bleedBox; }
			set
			{
				if (value == null)
				{
					this.ContentStreamContainer.RemoveKey("/BleedBox");
					m_bleedBox = value;
				}
				else
				{
					if (m_bleedBox != value)
					{
						m_bleedBox = value;
						this.ContentStreamContainer[PdfNames.BleedBox] = m_bleedBox.MediaBoxArray;
					}
				}
			}
		}

		/// <summary>
		/// Reports the width as viewed: the crop box, or the media box, with width and height
		/// swapped at 90 and 270 degrees. A 612 by 792 media box rotated 90 gives Width 792 and
		/// Height 612.
		/// </summary>
		public double Width
		{
			get
			{
				int rotation = Math.Abs(this.Rotation);

				PdfStandardRectangle boundingBox = this.CropBox;
				if (boundingBox == null)
				{
					boundingBox = this.MediaBox;
				}

				if ((rotation == 0) || (rotation == 180))
				{
					return boundingBox.Width;
				}
				else
				{
					return boundingBox.Height;
				}
			}
			// A non-positive value throws. On a 90 or 270 degree page the viewed width is the box
			// height, so the value goes to the height instead. It is set on both the media box and
			// the crop box, which is a copy of the media box when none exists. That box is then
			// assigned through CropBox, so the page gets an explicit /CropBox and restarted
			// surfaces.
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Width");
				}

				int rotation = Math.Abs(this.Rotation);
				bool changeMedia = ((rotation == 90) || (rotation == 270));

				PdfStandardRectangle boundingBox = this.CropBox;
				if (boundingBox == null)
				{
					boundingBox = new PdfStandardRectangle(
						m_mediaBox.LLX,
						m_mediaBox.LLY,
						m_mediaBox.URX,
						m_mediaBox.URY);
				}

				if (changeMedia)
				{
					boundingBox.Height = value;
					m_mediaBox.Height = value;
				}
				else
				{
					boundingBox.Width = value;
					m_mediaBox.Width = value;
				}

				this.CropBox = boundingBox;
			}
		}

		/// <summary>
		/// Works like Width, but on 90 or 270 degree pages the viewed height is the box width.
		/// </summary>
		public double Height
		{
			get
			{
				int rotation = Math.Abs(this.Rotation);

				PdfStandardRectangle boundingBox = this.CropBox;
				if (boundingBox == null)
				{
					boundingBox = this.MediaBox;
				}

				if ((rotation == 0) || (rotation == 180))
				{
					return boundingBox.Height;
				}
				else
				{
					return boundingBox.Width;
				}
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Height");
				}

				int rotation = Math.Abs(this.Rotation);
				bool changeMedia = ((rotation == 90) || (rotation == 270));

				PdfStandardRectangle boundingBox = this.CropBox;
				if (boundingBox == null)
				{
					boundingBox = new PdfStandardRectangle(
						m_mediaBox.LLX,
						m_mediaBox.LLY,
						m_mediaBox.URX,
						m_mediaBox.URY);
				}

				if (changeMedia)
				{
					boundingBox.Width = value;
					m_mediaBox.Width = value;
				}
				else
				{
					boundingBox.Height = value;
					m_mediaBox.Height = value;
				}

				this.CropBox = boundingBox;
			}
		}

		/// <summary>
		/// The getter reads the inherited /Rotate, treats a missing value as 0 and normalises it
		/// into 0..359, so -90 reads as 270. The setter accepts only 0, 90, 180 or 270 and throws
		/// otherwise. On a change it writes /Rotate on this page's own dictionary and restarts both
		/// surfaces against the current box.
		/// </summary>
		public int Rotation
		{
			get
			{
				PdfCosNumber rotationPdfNumber = PdfPageHelper.GetInheritedAttribute(CosDictionary, PdfNames.Rotate) as PdfCosNumber;
				int rotation = rotationPdfNumber != null ? (int)rotationPdfNumber.Value : 0;
				rotation = rotation % 360;
				if (rotation < 0) rotation = rotation + 360;
				return rotation;
			}
			set
			{
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						// ok
						if (this.Rotation != value)
						{
							this.ContentStreamContainer[PdfNames.Rotate] = new PdfCosNumber(value);

							if (m_overlayGraphics != null)
							{
								m_overlayGraphics.StartContent(m_cropBox != null ? m_cropBox : m_mediaBox);

							}
							if (m_defaultGraphics != null)
							{
								m_defaultGraphics.StartContent(m_cropBox != null ? m_cropBox : m_mediaBox);
							}
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("Rotation");
				}
			}
		}

		/// <summary>
		/// Setting stores the collection's DisconnectSelection as /VP, or sets /VP to null when the
		/// value is null.
		/// </summary>
		public PdfViewportCollection Viewports
		{
			get
			{
				return m_viewports;
			}
			set
			{
				m_viewports = value;
				if (m_viewports != null)
				{
					this.CosDictionary[PdfNames.VP] = m_viewports.DisconnectSelection;
				}
				else
				{
					this.CosDictionary[PdfNames.VP] = null;
				}
			}
		}

		public PdfOptionalContentGroupCollection OptionalContentGroups { get { return m_ocgs; } internal set { m_ocgs = value; } }

		/// <summary>
		/// /Tabs values /R, /C, /S, /A and /W map to the five orders. A missing or unrecognised
		/// value reads as Row.
		/// </summary>
		public PdfPageTabOrder TabOrder
		{
			get
			{
				PdfPageTabOrder result = PdfPageTabOrder.Row;

				string tabsValue = this.CosDictionary.GetKeyValueAsString(PdfNames.Tabs, "");
				switch (tabsValue)
				{
					case "/R": result = PdfPageTabOrder.Row; break;
					case "/C": result = PdfPageTabOrder.Column; break;
					case "/S": result = PdfPageTabOrder.Structure; break;
					case "/A": result = PdfPageTabOrder.Annotations; break;
					case "/W": result = PdfPageTabOrder.Widgets; break;
				}
				return result;
			}
			set
			{
				string s = null;
				switch (value)
				{
					// The name is a slash plus the first letter of the enum name, so Annotations
					// gives /A and Widgets gives /W. A value outside the five leaves s null, and
					// /Tabs is set to null.
					case PdfPageTabOrder.Row: s = "/" + value.ToString().Substring(0, 1); break;
					case PdfPageTabOrder.Column: s = "/" + value.ToString().Substring(0, 1); break;
					case PdfPageTabOrder.Structure: s = "/" + value.ToString().Substring(0, 1); break;
					case PdfPageTabOrder.Annotations: s = "/" + value.ToString().Substring(0, 1); break;
					case PdfPageTabOrder.Widgets: s = "/" + value.ToString().Substring(0, 1); break;
				}

				this.CosDictionary[PdfNames.Tabs] = s != null ? new PdfCosName(s) : null;
			}
		}

		/// <summary>
		/// Joins all /Contents streams, in array order, into one Flate-compressed stream. A space
		/// is written after each stream's decoded bytes so tokens at a boundary stay apart. Every
		/// array entry must be a direct PdfCosStream for the cast to succeed. A page whose
		/// /Contents is not an array is left unchanged.
		/// </summary>
		internal void MergeContentStreams()
		{
			PdfCosArray contents = CosDictionary[PdfNames.Contents] as PdfCosArray;
			if (contents != null)
			{
				PdfBlockStream blockStream = new PdfBlockStream();
				PdfCosStream contentStream;

				for (int i = 0; i < contents.Length; i++)
				{
					contentStream = (PdfCosStream)contents[i];
					contentStream.DecodedStream.WriteTo(blockStream);
					blockStream.WriteByte((byte)' ');
				}

				contentStream = new PdfCosStream();
				contentStream.InternalStream = PdfStreamFilters.Compress(blockStream);
				contentStream[PdfNames.Filter] = PdfNames.FlateDecode;

				CosDictionary[PdfNames.Contents] = contentStream;
			}
		}

		/// <summary>
		/// Has an effect only when an overlay surface exists. OverExistingPageContent selects the
		/// default surface, whose streams follow the existing content. Any other value selects the
		/// overlay, whose streams come before it.
		/// </summary>
		public void SetGraphicsPosition(PdfPageGraphicsPosition graphicsPosition)
		{
			if (m_overlayGraphics != null)
			{
				m_graphics = graphicsPosition == PdfPageGraphicsPosition.OverExistingPageContent ? m_defaultGraphics : m_overlayGraphics;
			}
		}

		/// <summary>
		/// Writes the page's referenced objects through the document's SaveSerializer, which
		/// requires Document to be set and BeginSave to have been called. All numbers are assigned
		/// first, counting up from NextObjectNumber, and then the objects are written. Afterwards
		/// the graphics, annotation and field references are dropped, so Graphics returns null. The
		/// dictionary keeps only Parent, Resources and Type, and image XObjects are removed from
		/// the resources.
		/// </summary>
		public void Save()
		{
			if (m_document == null)
			{
				throw new InvalidOperationException("The page must be included in a document before it can be saved.");
			}

			if (m_document.SaveSerializer == null)
			{
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the page.");
			}

			// Write the resource strams and register the stream offsets in crossReferenceTable.

			Dictionary<AddinEditor, bool> dynamicObjects = PdfCatalog.GenerateBitmap(this.contentStreamContainer);
			// Each AssignObjectNumber call returns the next free number. Starting at 10 with three
			// objects taking one number each, saveOffset ends at 13 and the offset table is sized
			// to 12, the last number assigned.
			long saveOffset = m_document.SaveSerializer.NextObjectNumber;

			foreach (KeyValuePair<AddinEditor, bool> dynamicObject in dynamicObjects)
			{
				saveOffset = dynamicObject.Key.AssignObjectNumber(m_document.SaveSerializer, saveOffset);
			}

			// Generate empty data for cross reference table.
			m_document.SaveSerializer.ResizeOffsets(saveOffset - 1);

			PdfCosDictionaryContainer dynamicCosObject = null;

			foreach (KeyValuePair<AddinEditor, bool> dynamicObject in dynamicObjects)
			{
				dynamicCosObject = dynamicObject.Key as PdfCosDictionaryContainer;
				// Containers with a nonzero StubNumber receive numbers above but are not written
				// here.
				if ((dynamicCosObject == null) || (dynamicCosObject.StubNumber == 0))
				{
					// Write only dynamic objects that do not represent existing document objects.
					dynamicObject.Key.Write(m_document.SaveSerializer, dynamicObject.Key.Number);
				}
			}

			m_document.SaveSerializer.NextObjectNumber = saveOffset;

			m_annotations = null;
			m_fields = null;
			m_overlayGraphics = null;
			m_defaultGraphics = null;
			m_graphics = null;

			PdfCosDictionary memResources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			PdfCosObject memParent = contentStreamContainer[PdfNames.Parent];
			// Parent and Resources are saved before ReleaseChildren and put back afterwards, and
			// /Type is written again.
			this.contentStreamContainer.ReleaseChildren();
			this.contentStreamContainer[PdfNames.Parent] = memParent;
			this.contentStreamContainer[PdfNames.Resources] = memResources;
			this.contentStreamContainer[PdfNames.Type] = PdfNames.Page;

			if (memResources != null)
			{
				Dictionary<PdfCosStream, bool> visitedXObjects = new Dictionary<PdfCosStream, bool>();
				FreeWrappedXObjects(memResources, visitedXObjects);
				visitedXObjects.Clear();
			}
		}

		/// <summary>
		/// Walks /XObject entries recursively through nested /Resources, setting image entries to
		/// null in each XObject dictionary that holds them. The visited map ensures a stream shared
		/// by several forms, or reached through a cycle, is processed once.
		/// </summary>
		private void FreeWrappedXObjects(PdfCosDictionary resources, Dictionary<PdfCosStream, bool> visitedXObjects)
		{
			PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
			if (xObjects != null)
			{
				foreach (string key in xObjects.Keys)
				{
					PdfCosStream form = xObjects[key] as PdfCosStream;
					if (form != null && !visitedXObjects.ContainsKey(form))
					{
						visitedXObjects[form] = true;
						if (form.GetKeyValueAsString(PdfNames.Subtype, "") == "/Image")
						{
							xObjects[key] = null;
						}

						PdfCosDictionary wrappedResources = form[PdfNames.Resources] as PdfCosDictionary;
						if (wrappedResources != null)
						{
							FreeWrappedXObjects(wrappedResources, visitedXObjects);
						}
					}
				}
			}
		}

		/// <summary>
		/// Saves images in page but leaves page resource structure unset.
		/// </summary>
		/// <remarks>Saving images separately from the page is required if a single image is repeated in multiple pages.</remarks>
		public void SaveImages()
		{
			if (m_document == null)
			{
				throw new InvalidOperationException("The page must be included in a document before images can be saved.");
			}

			if (m_document.SaveSerializer == null)
			{
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");
			}

			List<AddinEditor> dynamicObjects = new List<AddinEditor>();

			// Get XObjects resource dictionary.
			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resources != null)
			{
				PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
				if (xObjects != null)
				{
					// Loop all XObjcets => they are mostly forms but can also be images
					foreach (string key in xObjects.Keys)
					{
						PdfCosStream xObject = xObjects[key] as PdfCosStream;
						if (xObject != null)
						{
							// Get all dynamic objects referenced form xobject.
							// For  gray image this will only return image stream, but different image typles can aslo reference 
							// dynamic color space and dynamic matte.
							Dictionary<AddinEditor, bool> xObjectDynamicObjects = PdfCatalog.GenerateBitmap(xObject);

							foreach (KeyValuePair<AddinEditor, bool> dynamicObject in xObjectDynamicObjects)
							{
								dynamicObjects.Add(dynamicObject.Key);
							}
						}
					}
				}
			}

			// Registers resource offset in cross reference table. (no actual writing happens here);
			long saveOffset = m_document.SaveSerializer.NextObjectNumber;

			// As in Save, numbers are assigned before anything is written and the offset table is
			// sized to the last number. Unlike Save, every collected object is written.
			foreach (AddinEditor dynamicObject in dynamicObjects)
			{
				saveOffset = dynamicObject.AssignObjectNumber(m_document.SaveSerializer, saveOffset);
			}

			// Generate empty data for cross reference table.
			m_document.SaveSerializer.ResizeOffsets(saveOffset - 1);

			// Write resources
			foreach (AddinEditor dynamicObject in dynamicObjects)
			{
				dynamicObject.Write(m_document.SaveSerializer, dynamicObject.Number);
			}

			m_document.SaveSerializer.NextObjectNumber = saveOffset;

			// cleanup memory
			foreach (AddinEditor dynamicObject in dynamicObjects)
			{
				// After writing, each stream's data is released by setting InternalStream to null.
				PdfCosStream stream = dynamicObject as PdfCosStream;
				if (stream != null)
				{
					stream.InternalStream = null;
				}
			}
		}

		/// <summary>
		/// Saves content streams in dictionary, but leaves parent reference untracked.
		/// </summary>
		/// <remarks>Saving page content streams graphics separately from the page is required if a single page is repeated in multiple document files.</remarks>
		public void SaveGraphics()
		{
			if (m_document == null)
			{
				throw new InvalidOperationException("The page must be included in a document before images can be saved.");
			}

			if (m_document.SaveSerializer == null)
			{
				throw new InvalidOperationException("Save procedure must be initiated using PdfDocument.BeginSave before saving the images.");
			}

			long saveOffset = m_document.SaveSerializer.NextObjectNumber;

			// A single content stream is read as an array of one, and a missing one as an empty array.
			PdfCosObject pageContents = contentStreamContainer[PdfNames.Contents];
			PdfCosArray contents = pageContents as PdfCosArray ?? new PdfCosArray();
			if (pageContents is PdfCosStream)
			{
				contents.Add(pageContents);
			}
			for (int i = 0; i < contents.Length; i++)
			{
				PdfCosStream stream = contents[i] as PdfCosStream;
				if (stream != null)
				{
					// Only streams with a /Filter entry are numbered and written; others are
					// skipped in both passes.
					if (stream[PdfNames.Filter] != null)
					{
						saveOffset = stream.ProcessDrive(m_document.SaveSerializer, saveOffset);
					}
				}
			}

			// Generate empty data for cross reference table.
			m_document.SaveSerializer.ResizeOffsets(saveOffset - 1);

			for (int i = 0; i < contents.Length; i++)
			{
				PdfCosStream stream = contents[i] as PdfCosStream;
				if (stream != null)
				{
					if (stream[PdfNames.Filter] != null)
					{
						// Writing uses the number assigned in the first pass, and then the stream
						// data is released.
						stream.Save(m_document.SaveSerializer, stream.ObjectNumber);
						stream.InternalStream = null;
					}
				}
			}

			m_document.SaveSerializer.NextObjectNumber = saveOffset;
		}

		public PdfPoint ConvertVisualPointToStandardPoint(PdfPoint point)
		{
			return PdfPageHelper.VisualToPage(point, this);
		}

		public PdfPoint ConvertStandardPointToVisualPoint(PdfPoint point)
		{
			return PdfPageHelper.PageToVisual(point, this);
		}

		/// <summary>
		/// Converts two opposite corners of the visual rectangle to page coordinates. The rectangle
		/// is rebuilt with Math.Min and Math.Max, so it stays well formed whichever way the
		/// conversion orders the corners.
		/// </summary>
		public PdfStandardRectangle ConvertVisualRectangleToStandardRectangle(PdfVisualRectangle visualRectangle)
		{
			PdfPoint ll = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left, visualRectangle.Top));
			PdfPoint ur = ConvertVisualPointToStandardPoint(new PdfPoint(visualRectangle.Left + visualRectangle.Width, visualRectangle.Top + visualRectangle.Height));

			return new PdfStandardRectangle(Math.Min(ll.X, ur.X), Math.Min(ll.Y, ur.Y), Math.Max(ll.X, ur.X), Math.Max(ll.Y, ur.Y));
		}

		/// <summary>
		/// Converts the lower-left and upper-right corners to visual coordinates. The smaller
		/// coordinates become Left and Top, and the absolute differences become Width and Height.
		/// </summary>
		public PdfVisualRectangle ConvertStandardRectangleToVisualRectangle(PdfStandardRectangle standardRectangle)
		{
			PdfPoint ll = ConvertStandardPointToVisualPoint(standardRectangle.LL);
			PdfPoint ur = ConvertStandardPointToVisualPoint(standardRectangle.UR);

			return new PdfVisualRectangle(Math.Min(ll.X, ur.X), Math.Min(ll.Y, ur.Y), Math.Abs(ur.X - ll.X), Math.Abs(ur.Y - ll.Y));
		}
	}
}
