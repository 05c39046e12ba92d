/*
 * Wraps a screen annotation that plays an embedded movie through a chain of objects: rendition
 * action, media rendition, media clip, file specification and embedded file stream. The public
 * constructor builds the whole chain and stores the action as /A. The internal constructor
 * rebuilds the action from a parsed /A and reads a placeholder form from /MK /I. The movie
 * properties read and write along that chain, and return defaults or do nothing when no action
 * exists. Setting Placeholder updates /MK /I and redraws the normal appearance from that form.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents screen PDF annotation.
    /// </summary>
    public class PdfScreenAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Stays null for a parsed annotation without an /A dictionary, and each movie property
        /// checks for that.
        /// </summary>
        private RenditionAction renditionAction;
        /// <summary>
        /// Form shown while the movie is not playing, kept in step with /MK /I.
        /// </summary>
        private PdfFormXObject placeholder;

        /// <summary>
        /// Initialize a new instance of the PdfScreenAnnotation class.
        /// </summary>
        public PdfScreenAnnotation()
        {
            CosDictionary[PdfNames.Subtype] = PdfNames.Screen;
            annotationType = PdfAnnotationType.Screen;
            // Action.
            renditionAction = new RenditionAction();
            // Links the action back to this annotation.
            renditionAction.Annotation = this;
            renditionAction.Rendition = new MediaRendition();
            renditionAction.Rendition.MediaClip = new MediaClipData();
            renditionAction.Rendition.MediaClip.FileSpecification = new PdfFileSpecification();
            renditionAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
            renditionAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
            // Stores the action's dictionary as /A so that the chain built above is written with
            // the annotation.
            CosDictionary[PdfNames.A] = renditionAction.CosAction;
        }

        internal
        PdfScreenAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            PdfCosDictionary A = cosDictionary[PdfNames.A] as PdfCosDictionary;
            if (A != null)
            {
                renditionAction = new RenditionAction(A);
                renditionAction.Annotation = this;
            }
            PdfCosDictionary MK = cosDictionary[PdfNames.MK] as PdfCosDictionary;
            if (MK != null)
            {
                PdfCosStream iVal = MK[PdfNames.I] as PdfCosStream;
                if (iVal != null)
                {
                    placeholder = new PdfFormXObject(iVal);
                }
            }
            // A parsed annotation that already has an appearance keeps it, and RebuildAppearance
            // then only replaces its Matrix.
            if (appearance != null)
            {
                isStandardAppearance = false;
            }
        }

        /// <summary>
        /// Gets or sets text that shall be used as the title for the screen annotation.
        /// </summary>
        public string Title
        {
            get
            {
                // A missing /T reads as an empty string, and assigning null clears /T.
                return CosDictionary.GetKeyValueAsString("/T", "");
            }
            set
            {
                if (value != null)
                {
                    CosDictionary[PdfNames.T] = new PdfCosString(value);
                }
                else
                {
                    CosDictionary[PdfNames.T] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the payload of a movie file that shall be played.
        /// </summary>
        public byte[] MoviePayload
        {
            get
            {
                byte[] retVal = null;
                if (renditionAction != null)
                {
                    // Returns null when there is no action.
                    retVal = renditionAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Data;
                }
                return retVal;
            }
            set
            {
                // Null is rejected even when there is no action. Without an action, a non-null
                // payload is not stored anywhere.
                if (value == null)
                {
                    throw new ArgumentNullException("MoviePayload", "MoviePayload cannot be null.");
                }
                if (renditionAction != null)
                {
                    renditionAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Data = value;
                }
            }
        }


        /// <summary>
        /// Gets or sets the name of the movie file that shall be played.
        /// </summary>
        public string MovieFile
        {
            get
            {
                string retVal = "";
                if (renditionAction != null)
                {
                    retVal = renditionAction.Rendition.MediaClip.FileSpecification.FileName;
                }
                return retVal;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("MovieFile", "MovieFile cannot be null or empty.");
                }
                if (renditionAction != null)
                {
                    // Only the file name part is kept, so "clips/intro.mp4" becomes "intro.mp4".
                    // That name is used for the file specification, the rendition and the clip.
                    string tmp = System.IO.Path.GetFileName(value);
                    renditionAction.Rendition.MediaClip.FileSpecification.FileName = tmp;
                    renditionAction.Rendition.Name = tmp;
                    renditionAction.Rendition.MediaClip.Name = tmp;
                }
            }
        }

        /// <summary>
        /// Gets or sets the MIME type of the movie file identified by PdfScreenAnnotation.MovieFile.
        /// </summary>
        public string MimeType
        {
            get
            {
                string retVal = null;
                if (renditionAction != null)
                {
                    retVal = renditionAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Subtype;
                }
                return retVal;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
                }
                if (renditionAction != null)
                {
                    // The type goes both to the clip's content type and to the embedded stream's
                    // subtype, and the getter reads only the subtype.
                    renditionAction.Rendition.MediaClip.ContentType = value;
                    renditionAction.Rendition.MediaClip.FileSpecification.EmbeddedFiles.EmbeddedFile.Subtype = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets placeholder appearance that is displayed when the annotation is rendered but not playing.
        /// </summary>
        public PdfFormXObject Placeholder
        {
            get
            {
                return placeholder;
            }
            set
            {
                // Compares references, so assigning the same form object again neither writes nor
                // redraws.
                if ((object)placeholder != (object)value)
                {
                    placeholder = value;
                    if (placeholder != null)
                    {
                        PdfCosDictionary MK = CosDictionary[PdfNames.MK] as PdfCosDictionary;
                        if (MK == null)
                        {
                            MK = new PdfCosDictionary();
                            CosDictionary[PdfNames.MK] = MK;
                        }
                        // The form's content stream becomes /MK /I, and /MK is created first when
                        // it is absent.
                        MK[PdfNames.I] = placeholder.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary MK = CosDictionary[PdfNames.MK] as PdfCosDictionary;
                        if (MK != null)
                        {
                            MK[PdfNames.I] = null;
                            // An /MK left with no entries is removed from the annotation.
                            if (MK.Count == 0)
                            {
                                CosDictionary[PdfNames.MK] = null;
                            }
                        }
                    }
                    // Any placeholder change switches to a generated appearance, which replaces
                    // one read from the file.
                    isStandardAppearance = true;
                    RebuildAppearance();
                }
            }
        }


        /// <summary>
        /// Gets or sets whether the annotation shall display a controller bar while the movie is playing.
        /// </summary>
        public bool ShowMoviePlayerUserInterface
        {
            get
            {
                bool retVal = false;
                if (renditionAction != null)
                {
                    retVal = renditionAction.Rendition.ShowControls;
                }
                return retVal;
            }
            set
            {
                if (renditionAction != null)
                {
                    renditionAction.Rendition.ShowControls = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the duration of the movie to be played in seconds. A value of zero causes the timer to be overridden so that the movie plays the entire time. A value of -1 causes any explicit timing information encoded in the media formats or movie resource to be used.
        /// </summary>
        public double Duration
        {
            get
            {
                // Without an action, returns -1, which the summary defines as using the media's
                // own timing.
                double retVal = -1;
                if (renditionAction != null)
                {
                    retVal = renditionAction.Rendition.Duration;
                }
                return retVal;
            }
            set
            {
                if (renditionAction != null)
                {
                    renditionAction.Rendition.Duration = value;
                }
            }
        }

        internal override void RebuildAppearance()
        {
            // A generated appearance is redrawn from the placeholder, or the normal appearance is
            // cleared when there is no placeholder.
            if (isStandardAppearance)
            {
                if (placeholder != null)
                {
                    // Width and height stay 0 when there is no visual rectangle.
                    double width = 0;
                    double height = 0;

                    if (VisualRectangle != null)
                    {
                        width = VisualRectangle.Width;
                        height = VisualRectangle.Height;
                    }
                    else if (VisualRectangle != null)
                    {
                        width = VisualRectangle.Width;
                        height = VisualRectangle.Height;
                    }

                    // Create new appearance from placeholder appearance
                    PdfAnnotationAppearance newAppearance = new PdfAnnotationAppearance(width, height);
                    // Draws the placeholder at the origin at the appearance's size, so a 200 by
                    // 100 rectangle is filled by the form whatever the form's own size.
                    newAppearance.Graphics.DrawFormXObject(placeholder, 0, 0, newAppearance.Width, newAppearance.Height);
                    NormalAppearance = newAppearance;
                }
                else
                {
                    NormalAppearance = null;
                }
            }
            else
            {
                // An appearance read from the file is not redrawn, and only its /Matrix is
                // replaced with the one from CreateRotationMatrix.
                PdfCosArray matrixArr = CreateRotationMatrix();
                appearance.ContentStreamContainer[PdfNames.Matrix] = matrixArr;
            }
        }
    }
}
