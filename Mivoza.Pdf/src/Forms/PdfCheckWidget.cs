/*
 * Wraps a check box or radio button widget annotation and keeps its on-state name, its /AS and /V
 * entries, and its /AP appearance streams consistent with each other. The constructor takes the
 * export value from the first non-/Off key under /AP /N. If that key is a number that indexes an
 * /Opt array on the widget or its parent, the value is read from /Opt and the state names become
 * "/index". The Checked setter walks every widget of the owning field, turning on those whose
 * export value matches and turning off the others, and updates the field's /V. The appearance
 * properties cache appearance objects and mirror them into /AP subdictionaries keyed by ExportName
 * or "/Off". RebuildAppearance regenerates the two normal-state streams, drawing the mark chosen
 * by /MK /CA in TextColor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a widget for a PDF check box (check box) or radio button form field.
    /// </summary>
    public class PdfCheckWidget : PdfFieldWidget
    {
        /// <summary>
        /// -1 means the export value is used directly as the on-state name; any other value is the
        /// index into m_radioFieldOpt whose string is the export value, and the on-state name is
        /// then "/" followed by that index, e.g. "/2".
        /// </summary>
        private int m_radioFieldValue;

        /// <summary>
        /// The /Opt array found on the widget or its parent during construction; the ExportValue
        /// setter writes into it only when m_radioFieldValue is not -1.
        /// </summary>
        private PdfCosArray m_radioFieldOpt;

        /// <summary>
        /// Decoded export value without the leading slash; stays "Yes" when no non-/Off appearance
        /// key is found.
        /// </summary>
        protected String exportValue;

        /// <summary>
        /// Cached stream for the unchecked normal state (/N /Off); the checked normal stream lives
        /// in the inherited appearance field.
        /// </summary>
        private PdfAnnotationAppearance nAppearance;

        /// <summary>
        /// Cached stream for the checked rollover state, stored under /R with ExportName as key.
        /// </summary>
        private PdfAnnotationAppearance rAppearance;

        /// <summary>
        /// Cached stream for the unchecked rollover state, stored under /R /Off.
        /// </summary>
        private PdfAnnotationAppearance nrAppearance;

        /// <summary>
        /// Cached stream for the checked down state, stored under /D with ExportName as key.
        /// </summary>
        private PdfAnnotationAppearance dAppearance;

        /// <summary>
        /// Cached stream for the unchecked down state, stored under /D /Off.
        /// </summary>
        private PdfAnnotationAppearance ndAppearance;

        #region PdfCheckWidget()
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCheckWidget"/> class.
        /// </summary>
        public PdfCheckWidget()
        {
            // A new widget starts unmapped, with "Yes" as its on-state name.
            exportValue = "Yes";
            m_radioFieldValue = -1;
        } // PdfCheckWidget()
        #endregion

        #region PdfCheckWidget(PdfCosDictionary underlyingObject)
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCheckWidget"/> class.
        /// </summary>
		internal PdfCheckWidget(PdfCosDictionary underlyingObject) : base(underlyingObject)
        {
            exportValue = "Yes";
            m_radioFieldValue = -1;

            // The export value is derived from the normal appearance subdictionary, because its
            // keys are the widget's possible /AS states.
            PdfCosDictionary ap = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

            if (ap != null)
            {
                PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;

                if (n != null)
                {
                    // Only the first key other than /Off is examined; every path inside the if
                    // ends with break.
                    foreach (string name in n.Keys)
                    {
                        if (name != "/Off")
                        {
                            // Keys arrive as encoded names with a slash, so the slash is stripped
                            // and the remainder decoded before storing.
                            exportValue = PdfSyntaxHelper.UnescapeName(name.Substring(1));

                            // /Opt on the widget takes precedence; the parent field's /Opt is
                            // consulted only when the widget has none.
                            m_radioFieldOpt = this.AnnotationDictionary[PdfNames.Opt] as PdfCosArray;

                            if (m_radioFieldOpt == null)
                            {
                                PdfCosDictionary parentFieldDictionary = this.AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;

                                if (parentFieldDictionary != null)
                                {
                                    m_radioFieldOpt = parentFieldDictionary[PdfNames.Opt] as PdfCosArray;
                                }
                            }

                            // Without /Opt the decoded key itself stays the export value and
                            // m_radioFieldValue remains -1.
                            if(m_radioFieldOpt == null)
                            {
                                break;
                            }

                            int exportIndex = -1;

                            // A non-numeric key, such as "Yes", cannot index /Opt, so it is kept
                            // as the export value.
                            if (!Int32.TryParse(exportValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out exportIndex))
                            {
                                break;
                            }

                            // An index past the end of /Opt also leaves the key as the export
                            // value. Example: /Opt has 2 entries and the key is "/5", so
                            // exportValue stays "5".
                            if (exportIndex >= m_radioFieldOpt.Length)
                            {
                                break;
                            }

                            // Example: keys "/Off" and "/1" with /Opt ["Red", "Blue"] give
                            // exportValue "Blue" and m_radioFieldValue 1.
                            exportValue = m_radioFieldOpt.GetElementAsString(exportIndex);

                            m_radioFieldValue = exportIndex;

                            break;
                        }
                    }
                }
            }
        } // PdfCheckWidget(PdfCosDictionary underlyingObject)
		#endregion

        #region internal string ExportName {get;}
        /// <summary>
        /// Encoded on-state name used as the key for checked appearance streams and, after
        /// decoding, as the /AS value when checked.
        /// </summary>
        internal String ExportName
        {
            get
            {
                String exportName = "";

                // Unmapped widgets escape their export value into a name; mapped widgets use the
                // /Opt index instead, so "Blue" at index 1 yields "/1".
                if (m_radioFieldValue == -1)
                {
                    exportName = "/" + PdfSyntaxHelper.EscapeName(exportValue);
                }
                else
                {
                    exportName = "/" + m_radioFieldValue.ToString();
                }

                return exportName;
            }
        }
        #endregion

        #region internal string ApState {get; set;}
        /// <summary>
        /// Current appearance state name taken from /AS, including its leading slash.
        /// </summary>
        internal String ApState
        {
            get
            {
                // A widget without /AS reads as "/Off", i.e. unchecked.
                return AnnotationDictionary.GetKeyValueAsString("/AS", "/Off");
            }
            set
            {
                // Writes happen only on a real change, so assigning the current state leaves the
                // dictionary untouched.
                if (value != this.ApState)
                {
                    AnnotationDictionary[PdfNames.AS] = new PdfCosName(value);

                    // /V is mirrored only when the annotation dictionary already carries a
                    // non-empty /V; a widget without one never gains /V here.
                    if(AnnotationDictionary.GetKeyValueAsString("/V", "") != "")
                    {
                        AnnotationDictionary[PdfNames.V] = new PdfCosName(value);
                    }
                }
            }
        } // internal string ApState
        #endregion

        #region public PdfCheckStyle CheckStyle
        /// <summary>
        /// Gets a check style of PDF check widget.
        /// </summary>
        public PdfCheckStyle CheckStyle
        {
            get 
            {
                // Unknown is returned both when /MK or its /CA is missing and when /CA holds a
                // character not listed below.
                PdfCheckStyle checkStyle = PdfCheckStyle.Unknown;

                PdfCosDictionary mk = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                if (mk != null)
                {
                    String ca = mk.GetKeyValueAsString("/CA", "");

                    if (ca == "4")
                    {
                        checkStyle = PdfCheckStyle.Check;
                    }
                    else if (ca == "l")
                    {
                        checkStyle = PdfCheckStyle.Circle;
                    }
                    else if (ca == "8" || ca == "6" || ca == "7")
                    {
                        // Three different /CA characters all read as Cross, but the setter always
                        // writes "8", so a read-then-write round trip can change the stored
                        // character.
                        checkStyle = PdfCheckStyle.Cross;
                    }
                    else if (ca == "u")
                    {
                        checkStyle = PdfCheckStyle.Diamond;
                    }
                    else if (ca == "n")
                    {
                        checkStyle = PdfCheckStyle.Square;
                    }
                    else if (ca == "H")
                    {
                        checkStyle = PdfCheckStyle.Star;
                    }
                }

                return checkStyle;
            }
            set
            {
                // Any known style creates /MK on demand and writes its /CA character.
                if (value != PdfCheckStyle.Unknown)
                {
                     PdfCosDictionary mk = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (mk == null)
                    {
                        mk = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.MK] = mk;
                    }

                    // Defaults to the Check character, so a style value not matched below is
                    // stored as "4".
                    String css = "4";

                    if (value == PdfCheckStyle.Check)
                    {
                        css = "4";
                    }
                    else if (value == PdfCheckStyle.Circle)
                    {
                        css = "l";
                    }
                    else if (value == PdfCheckStyle.Cross)
                    {
                        css = "8";
                    }
                    else if (value == PdfCheckStyle.Diamond)
                    {
                        css = "u";
                    }
                    else if (value == PdfCheckStyle.Square)
                    {
                        css = "n";
                    }
                    else if (value == PdfCheckStyle.Star)
                    {
                        css = "H";
                    }

                    mk[PdfNames.CA] = new PdfCosString(css);
                }
                else
                {
                    // Clearing the style assigns null to /CA and, if that leaves /MK with no
                    // entries, assigns null to /MK on the annotation.
                    PdfCosDictionary mk = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (mk != null)
                    {
                        mk[PdfNames.CA] = null;

                        if (mk.Count == 0)
                        {
                            this.AnnotationDictionary[PdfNames.MK] = null;
                        }
                    }
                }

                // Runs for both branches, so every style assignment regenerates the normal checked
                // and unchecked streams.
                this.RebuildAppearance();
            }
        }
        #endregion

        #region public string ExportValue
        /// <summary>
        /// Gets or sets an export valuse of a PDF check widget, which tells whether a widget is checked.
        /// </summary>
        public String ExportValue
        {
            get
            {
                return exportValue;
            }
            set
            {
                if (exportValue == null || exportValue.Length == 0)
                {
                    throw new ArgumentException("ExportValue cannot be null or an empty string for a check widget.");
                }

                // When the value is not mapped into /Opt, the /N entry under the old name is moved
                // to the new name, so the checked appearance follows the renamed state. Keys are
                // unescaped names, as /AS holds them.
                if (m_radioFieldValue == -1)
                {                    
                    // Built from the old value before it is overwritten, so the lookup below finds
                    // the existing key.
                    String exportName = "/" + exportValue;

                    exportValue = value;

                    PdfCosDictionary ap = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

                    if (ap != null)
                    {
                        PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;

                        if (n != null)
                        {
                            // The stream is read before its key is removed and then stored under
                            // the new name. Only the /N subdictionary is rekeyed in this method.
                            PdfCosObject temp = n[exportName];

                            n.RemoveKey(exportName);

                            n["/" + exportValue] = temp;
                        }
                    }
                }
                else
                {
                    // For a mapped widget the state name is "/index", which does not change, so
                    // only the /Opt entry is replaced and /AS and /AP keep their keys.
                    exportValue = value;

                    m_radioFieldOpt[m_radioFieldValue] = new PdfCosString(value);
                }
            }
        } // public string ExportValue
        #endregion

        #region public bool Checked
        /// <summary>
        /// Gets or sets a value that indicates whether the widget is checked.
        /// Note: check state for a widget can also be changed by "Checked" and "Unchecked" PdfFormAction events.
        /// </summary>
        public new Boolean Checked
        {
            get
            {
                if (this.m_radioFieldValue == -1)
                {
                    // Compared against the raw export value, not ExportName, because /AS holds
                    // the unescaped name.
                    return (this.ApState == "/" + this.ExportValue);
                }
                else
                {
                    // Mapped widgets are checked when /AS equals the index name, e.g. "/1".
                    return (this.ApState == "/" + m_radioFieldValue.ToString());
                }
            }
            set
            {
                // The dictionary that owns /V is the one with a non-empty /T; a widget's own field
                // dictionary without /T defers to its /Parent.
                PdfCosDictionary fields = this.Field.FieldDictionary;

                if (fields.GetKeyValueAsString("/T", "") == "")
                {
                    fields = fields[PdfNames.Parent] as PdfCosDictionary;
                }

                if (value == true)
                {
                    // /V is reset to /Off first, so it stays /Off unless a matching widget in the
                    // loop writes its own state name.
                    fields[PdfNames.V] = PdfNames.Off;

                    // Every widget of the field is visited. Widgets sharing this export value are
                    // all turned on, and every other widget is turned off, which gives
                    // radio-button exclusivity.
                    for(int childIndex = 0; childIndex < Field.Widgets.Count; ++childIndex)
                    {
                        PdfCheckWidget childWidget = Field.Widgets[childIndex] as PdfCheckWidget;
                        
                        if (childWidget.ExportValue == ExportValue)
                        {
                            // /AS receives the decoded form of ExportName, the same form the
                            // getter compares against.
                            childWidget.ApState = PdfSyntaxHelper.UnescapeName(childWidget.ExportName);
                            // /V is read back from ApState so it matches /AS exactly. Example:
                            // checking "Blue" at index 1 sets /AS and /V to "/1".
                            fields[PdfNames.V] = new PdfCosName(childWidget.ApState);
                        }
                        else
                        {
                            childWidget.ApState = "/Off";
                        }
                    }
                }
                else 
                {
                    // Unchecking touches only widgets with the same export value; other widgets
                    // keep their state.
                    for (int childIndex = 0; childIndex < Field.Widgets.Count; ++childIndex)
                    {
                        PdfCheckWidget childWidget = Field.Widgets[childIndex] as PdfCheckWidget;
                        
                        if (childWidget.ExportValue == ExportValue)
                        {
                            // /V is compared before /AS is set to /Off below; after that the
                            // comparison would no longer match. /V is cleared only when it names
                            // this widget's current state.
                            if (fields.GetKeyValueAsString("/V", "") == childWidget.ApState)
                            {
                                fields[PdfNames.V] = PdfNames.Off;
                            }

                            childWidget.ApState = "/Off";
                        }
                    }
                }
            }
        } // Checked
        #endregion

        #region public PdfAnnotationAppearance CheckedStateNormalAppearance
        /// <summary>
        /// Gets or sets an appearance of a widget in its normal (non-rollover) state and checked.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateNormalAppearance
        {
            get
            {
                // Checked normal appearance shares the inherited appearance field, which
                // RebuildAppearance and LoadAppearance also fill.
                return appearance;
            }
            set
            {
                if (appearance != value)
                {
                    // The field is updated before the dictionary write, so the stream stored under
                    // /AP always matches what the getter returns.
                    appearance = value;

                    // Stored under /N with ExportName as the key; a null value removes that key
                    // instead.
                    RebuildAppearanceDictionaryView("/N", this.ExportName, appearance);
                }
            }
        } // CheckedStateNormalAppearance
        #endregion

        #region public PdfAnnotationAppearance UncheckedStateNormalAppearance
        /// <summary>
        /// Gets or sets an appearance of a widget in its normal (non-rollover) state and unchecked.
        /// </summary>
        public PdfAnnotationAppearance UncheckedStateNormalAppearance
        {
            get
            {
                return nAppearance;
            }
            set
            {
                if (nAppearance != value)
                {
                    nAppearance = value;

                    // The unchecked variants all use the fixed key "/Off", independent of the
                    // export value.
                    RebuildAppearanceDictionaryView("/N", "/Off", nAppearance);
                }
            }
        } // UncheckedStateNormalAppearance
        #endregion

        #region public PdfAnnotationAppearance CheckedStateRolloverAppearance
        /// <summary>
        /// Gets or sets an appearance of a widget in its rollover state and checked.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateRolloverAppearance
        {
            get
            {
                return rAppearance;
            }
            set
            {
                if (rAppearance != value)
                {
                    rAppearance = value;

                    // The rollover and down properties follow the same pattern with /R and /D in
                    // place of /N.
                    RebuildAppearanceDictionaryView("/R", this.ExportName, rAppearance);
                }
            }
        } // CheckedStateRolloverAppearance
        #endregion

        #region public PdfAnnotationAppearance UncheckedStateRolloverAppearance
        /// <summary>
        /// Gets or sets an appearance of a widget in its rollover state and unchecked.
        /// </summary>
        public PdfAnnotationAppearance UncheckedStateRolloverAppearance
        {
            get
            {
                return nrAppearance;
            }
            set
            {
                if (nrAppearance != value)
                {
                    nrAppearance = value;

                    RebuildAppearanceDictionaryView("/R", "/Off", nrAppearance);
                }
            }
        } // UncheckedStateRolloverAppearance
        #endregion

        #region public PdfAnnotationAppearance CheckedStateDownAppearance
        /// <summary>
        /// Gets or sets an appearance of a widget in its down state and checked.
        /// </summary>
        public PdfAnnotationAppearance CheckedStateDownAppearance
        {
            get
            {
                return dAppearance;
            }
            set
            {
                if (dAppearance != value)
                {
                    dAppearance = value;

                    RebuildAppearanceDictionaryView("/D", this.ExportName, dAppearance);
                }
            }
        } // CheckedStateDownAppearance
        #endregion

        #region public PdfAnnotationAppearance UncheckedStateDownAppearance
        /// <summary>
        /// Gets or sets an appearance of a widget in its down state and unchecked.
        /// </summary>
        public PdfAnnotationAppearance UncheckedStateDownAppearance
        {
            get
            {
                return ndAppearance;
            }
            set
            {
                if (ndAppearance != value)
                {
                    ndAppearance = value;

                    RebuildAppearanceDictionaryView("/D", "/Off", ndAppearance);
                }
            }
        } // UncheckedStateDownAppearance
        #endregion

        #region private void RebuildAppearance(string aPState, string exportState, PdfAnnotationAppearance ap)
        private void RebuildAppearanceDictionaryView(String aPState, String exportState, PdfAnnotationAppearance ap)
        {
            // Callers pass an encoded name such as ExportName or "/Off". It is decoded after
            // stripping the slash, as /AS holds it; the writer escapes the key when saving.
            exportState = PdfSyntaxHelper.UnescapeName(exportState.Substring(1)); // remove / and decode
            exportState = "/" + exportState;
            
            // A non-null appearance creates /AP and the named state subdictionary on demand and
            // stores its stream object.
            if (ap != null)
            {
                PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;
                
                if (apDictionary == null)
                {
                    apDictionary = new PdfCosDictionary();
                    this.AnnotationDictionary[PdfNames.AP] = apDictionary;
                }
                
                // aPState selects the subdictionary (/N, /R or /D), and exportState is the on or
                // off key inside it.
                PdfCosDictionary state = apDictionary[aPState] as PdfCosDictionary;
                
                if (state == null)
                {
                    state = new PdfCosDictionary();
                    apDictionary[aPState] = state;
                }

                state[exportState] = ap.UnderlyingObject;
            }
            else
            {
                // A null appearance removes the key; when the subdictionary becomes empty it is
                // dropped from /AP, and /AP itself is kept.
                PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

                if (apDictionary != null)
                {
                    PdfCosDictionary state = apDictionary[aPState] as PdfCosDictionary;

                    if (state != null)
                    {
                        state.RemoveKey(exportState);

                        if (state.Count == 0)
                        {
                            apDictionary.RemoveKey(aPState);
                        }
                    }
                }
            }
        } // RebuildAppearance()
        #endregion
		
		#region internal void ReduceConfig()
		/// <summary>
		/// Fills the cached appearance fields from existing /AP streams. It assigns the fields
		/// directly rather than through the properties, so nothing is written back to the
		/// dictionary.
		/// </summary>
		internal override void LoadAppearance()
		{
			PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

			if (apDictionary != null)
			{
				PdfCosDictionary n = apDictionary[PdfNames.N] as PdfCosDictionary;

				if (n != null)
				{
					// Every key is visited: "/Off" fills the unchecked slot and any other key
					// fills the checked slot, so with several on-state keys the last one
					// enumerated wins.
					foreach (string name in n.Keys)
					{
						if (name == "/Off")
						{
							// Entries that are not streams are skipped and leave the slot as it
							// was.
							PdfCosStream contentStream = n[name] as PdfCosStream;

							if(contentStream != null)
							{
                                nAppearance = new PdfAnnotationAppearance(contentStream);
							}
						}
						else
						{
							PdfCosStream contentStream = n[name] as PdfCosStream;
							
							if(contentStream != null)
							{
								appearance = new PdfAnnotationAppearance(contentStream);
							}
						}
					}
				}

				// The rollover subdictionary is split into checked and unchecked streams by the
				// same /Off rule.
				PdfCosDictionary r = apDictionary[PdfNames.R] as PdfCosDictionary;

				if (r != null)
				{
					foreach (string name in r.Keys)
					{
						if (name == "/Off")
						{
							PdfCosStream contentStream = r[name] as PdfCosStream;

							if(contentStream != null)
							{
                                nrAppearance = new PdfAnnotationAppearance(contentStream);
							}
						}
						else
						{
							PdfCosStream contentStream = r[name] as PdfCosStream;
							
							if(contentStream != null)
							{
                                rAppearance = new PdfAnnotationAppearance(contentStream);
							}
						}
					}
				}	

				// The down subdictionary is handled the same way for the down-state fields.
				PdfCosDictionary d = apDictionary[PdfNames.D] as PdfCosDictionary;

				if (d != null)
				{
					foreach (string name in d.Keys)
					{
						if (name == "/Off")
						{
							PdfCosStream contentStream = d[name] as PdfCosStream;

							if(contentStream != null)
							{
                                ndAppearance = new PdfAnnotationAppearance(contentStream);
							}
						}
						else
						{
							PdfCosStream contentStream = d[name] as PdfCosStream;
							
							if(contentStream != null)
							{
                                dAppearance = new PdfAnnotationAppearance(contentStream);
							}
						}
					}
				}					
			}
		}
		#endregion

		#region internal void DeleteLine()
		/// <summary>
		/// Regenerates only the normal-state streams; existing /R and /D appearances are left in
		/// place.
		/// </summary>
		internal override void RebuildAppearance()
		{
			// A zero-area rectangle produces no new streams and leaves the existing ones
			// unchanged.
			if (this.Rectangle.IsZeroArea == true)
			{
				return;
			}

			PdfStandardRectangle rect = this.Rectangle;

			int rotate = this.Rotation;

			double height = rect.Height;

			double width = rect.Width;

			// For quarter-turn rotations the box is drawn in the rotated frame, so width and
			// height swap. Example: a 20×10 rectangle at 90 degrees gets 10×20 streams.
			switch (rotate)
			{
				case 90:
				case 270:
				case -90:
				case -270:
				{
					double temp = width;

					width = height;

					height = temp;

					break;
				}
				default:
				{
					break;
				}
			}

			// Assigning through the property stores the new stream under /N with ExportName as key
			// and sets the appearance field used on the next lines.
			this.CheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
            this.CheckedStateNormalAppearance.Graphics.CompressAndClose();
			// A single matrix array is attached to both the checked and unchecked streams.
			PdfCosArray m = CreateRotationMatrix();
			appearance.UnderlyingObject[PdfNames.Matrix] = m;
			// The checked stream gets background, border and mark.
			GenerateAppearance(appearance, "/N", true);

			// Assigning through the property stores this stream under /N /Off and sets
			// nAppearance.
			this.UncheckedStateNormalAppearance = new PdfAnnotationAppearance(width, height);
            this.UncheckedStateNormalAppearance.Graphics.CompressAndClose();
			nAppearance.UnderlyingObject[PdfNames.Matrix] = m;
			// The unchecked stream gets only background and border, since draw is false.
			GenerateAppearance(nAppearance, "/N", false);
		}
		#endregion

		#region private void GenerateAppearance(PdfAnnotationAppearance ap, string apstate, bool draw)
		/// <summary>
		/// Draws in painting order: background first, then border, then the optional mark on top,
		/// then closes the graphics.
		/// </summary>
		private void GenerateAppearance(PdfAnnotationAppearance ap, string apstate, bool draw)
		{
			DrawBackground(ap);

			// The down flag is true only for "/D"; RebuildAppearance passes "/N", so it is always
			// false from there.
			double[] adjust = DrawBorder(ap, (apstate == "/D"));
			
			if (draw)
			{
                DrawMark(ap, adjust);
			}

			// The graphics are closed after drawing, so nothing further is added to the stream
			// here.
			ap.Graphics.CompressAndClose();
		}
		#endregion

		#region private void DrawMark(PdfAnnotationAppearance ap, double[] adjust)
		private void DrawMark(PdfAnnotationAppearance ap, double[] adjust)
		{
            // The border insets from DrawBorder are padded by 2 on each side. Example: insets all
            // 1 on a 20×20 stream give constructor arguments 3, 3, 17 and 17.
            PdfStandardRectangle rect = new PdfStandardRectangle(adjust[0] + 2, adjust[1] + 2, ap.Width - (adjust[2] + 2), ap.Height - (adjust[3] + 2));

            PdfColor textColor = this.TextColor;

            // Without a TextColor no colour is set and no mark is drawn, so a checked stream then
            // looks like the unchecked one.
            if (textColor != null)
            {
                // The colour components are copied into doubleBuffer, and the returned count
                // limits how many of them the fill and stroke calls use.
                Int32 textColorComponentCount = textColor.GetComponents(doubleBuffer, 0);

                ContentStreamWriter.SetFillColorSpace(ap.Graphics.ContentStream.InternalStream, textColor.ColorSpace.FreePlugin);
                ContentStreamWriter.SetFillColor(ap.Graphics.ContentStream.InternalStream, textColor.ColorSpace, doubleBuffer, 0, textColorComponentCount);
                ContentStreamWriter.SetStrokeColorSpace(ap.Graphics.ContentStream.InternalStream, textColor.ColorSpace.FreePlugin);
                ContentStreamWriter.SetStrokeColor(ap.Graphics.ContentStream.InternalStream, textColor.ColorSpace, doubleBuffer, 0, textColorComponentCount);

                PdfCheckStyle checkStyle = this.CheckStyle;

                switch (checkStyle)
                {
                    case PdfCheckStyle.Check:
                        {
                            // The four concatenated matrices move the origin to the top-left
                            // corner of the mark area, scale by the area size divided by fixed
                            // constants, apply a fixed offset, and flip the y axis, so the fixed
                            // path coordinates below scale with the box.
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, rect.LLX, rect.URY);
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, rect.Width / 11.83, 0.0, 0.0, rect.Height / 11.426, 0.0, 0.0);
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, -1.3007813, 1.4000387);
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, 1.0, 0.0, 0.0, -1.0, 0.0, 0.0);

                            // A fixed path, filled with the fill colour set above, that is written
                            // verbatim into the content stream.
                            String path = "12.867188 1.4000387 m 13.130859 1.85707 l 11.414063 3.0699606 9.8232422 4.6051168 8.3583984 6.4625387 c 6.8935547 8.3199606 5.8359375 10.139297 5.1855469 11.920547 c 4.7988281 12.175429 l 4.4648438 12.392226 4.1777344 12.609023 3.9375 12.82582 c 3.8964844 12.614882 3.7822266 12.275039 3.5947266 11.806289 c 3.3925781 11.305312 l 2.953125 10.221328 2.5825195 9.4640036 2.2807617 9.0333395 c 1.9790039 8.6026754 1.6523438 8.3697653 1.3007813 8.334609 c 1.7753906 7.9010153 2.1884766 7.6842184 2.5400391 7.6842184 c 3.0263672 7.6842184 3.5595703 8.3375387 4.1396484 9.6441793 c 4.4560547 10.347304 l 5.4931641 8.4898825 6.7456055 6.778945 8.2133789 5.2144918 c 9.6811523 3.6500387 11.232422 2.3785543 12.867188 1.4000387 c f ";

                            PdfTokenWriter.WriteContent(ap.Graphics.ContentStream.InternalStream, path);

                            break;
                        }
                    case PdfCheckStyle.Circle:
                        {
                            // The ellipse is inscribed in the mark area and filled.
                            ContentStreamWriter.DrawEllipse(ap.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY, rect.Width, rect.Height, 0);
                            ContentStreamWriter.Fill(ap.Graphics.ContentStream.InternalStream);
                            break;
                        }
                    case PdfCheckStyle.Cross:
                        {
                            // A line width of 1 is used for the two diagonals across the mark
                            // area.
                            ContentStreamWriter.SetLineWidth(ap.Graphics.ContentStream.InternalStream, 1.0);

                            ContentStreamWriter.DrawLine(ap.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY, rect.URX, rect.URY);
                            ContentStreamWriter.DrawLine(ap.Graphics.ContentStream.InternalStream, rect.LLX, rect.URY, rect.URX, rect.LLY);

                            // Whether the path is stroked depends on how ContentStreamWriter.Stroke
                            // is defined. The stroke colour is set above for this case.
                            ContentStreamWriter.Stroke(ap.Graphics.ContentStream.InternalStream);
                            break;
                        }
                    case PdfCheckStyle.Diamond:
                        {
                            // The diamond's corners are the midpoints of the left, top, right and
                            // bottom edges of the mark area; fill closes the open subpath.
                            ContentStreamWriter.MoveTo(ap.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY + rect.Height / 2.0);
                            ContentStreamWriter.LineTo(ap.Graphics.ContentStream.InternalStream, rect.LLX + rect.Width / 2.0, rect.URY);
                            ContentStreamWriter.LineTo(ap.Graphics.ContentStream.InternalStream, rect.URX, rect.LLY + rect.Height / 2.0);
                            ContentStreamWriter.LineTo(ap.Graphics.ContentStream.InternalStream, rect.LLX + rect.Width / 2.0, rect.LLY);
                            ContentStreamWriter.Fill(ap.Graphics.ContentStream.InternalStream);
                            break;
                        }
                    case PdfCheckStyle.Square:
                        {
                            // The square fills the whole mark area.
                            ContentStreamWriter.DrawRectangle(ap.Graphics.ContentStream.InternalStream, rect.LLX, rect.LLY, rect.Width, rect.Height, 0);
                            ContentStreamWriter.Fill(ap.Graphics.ContentStream.InternalStream);
                            break;
                        }
                    case PdfCheckStyle.Star:
                        {
                            // Same transform sequence as the Check case, with its own scale
                            // constants and offset for the star outline below.
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, rect.LLX, rect.URY);
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, rect.Width / 11.9, 0.0, 0.0, rect.Height / 11.324, 0.0, 0.0);
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, -1.7688802, 3.052578);
                            ContentStreamWriter.ConcatenateMatrix(ap.Graphics.ContentStream.InternalStream, 1.0, 0.0, 0.0, -1.0, 0.0, 0.0);
                            String star = "7.71875 3.052578 m 9.1236982 7.3774481 l 13.66862 7.3774481 l 9.9954424 10.051928 l 11.400391 14.376797 l 7.71875 11.702318 l 4.0371094 14.376797 l 5.4420571 10.051928 l 1.7688802 7.3774481 l 6.3138022 7.3774481 l f";

                            PdfTokenWriter.WriteContent(ap.Graphics.ContentStream.InternalStream, star);
                            break;
                        }
                    // Unknown leaves the colour operators in the stream but adds no shape.
                    default:
                        break;
                }
            }
		}
        #endregion

        #region internal override String CopyBitmap(PdfFont font, PdfColor defaultColor)
        /// <summary>
        /// Builds the default appearance string from the base result.
        /// </summary>
        internal override String GetDefaultAppearance(PdfFont font, PdfColor defaultColor)
        {
            String result = base.GetDefaultAppearance(font, defaultColor);

            // With no font given, "/ZapfDingbats 0 Tf " is put in front of the base result; a size
            // of 0 in a PDF default appearance means auto-sized.
            if (font == null)
            {
                result = "/ZapfDingbats 0 Tf " + result;
            }

            return result;
        }
        #endregion
    } // class PdfCheckWidget
} // Mivoza.Pdf.Forms
