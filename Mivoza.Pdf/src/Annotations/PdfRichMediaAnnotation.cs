/*
 * Wraps a rich media annotation whose content and settings are helper objects tied to the
 * /RichMediaContent and /RichMediaSettings entries of the annotation dictionary. The Flash
 * properties read and write the first asset of the content. The activation properties go through
 * the settings, creating them when absent. An optional placeholder form, stored under /MK /I, is
 * what RebuildAppearance draws in standard mode; a loaded custom appearance is kept, and only its
 * matrix is refreshed.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaAnnotation : PdfAnnotation
    {
        #region ctor

        /// <summary>
        /// A new annotation always gets both content and settings, and each is placed in the
        /// annotation dictionary at construction.
        /// </summary>
        public PdfRichMediaAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.RichMedia;
            this.annotationType = PdfAnnotationType.RichMedia;
            this.content = new PdfRichMediaContent();
            AnnotationDictionary[PdfNames.RichMediaContent] = this.content.ContentDictionary;

            this.settings = new PdfRichMediaSettings();
            AnnotationDictionary[PdfNames.RichMediaSettings] = this.settings.SettingsDictionary;
        }

        internal PdfRichMediaAnnotation(PdfCosDictionary dict)
            : base(dict)
        {
            this.annotationType = PdfAnnotationType.RichMedia;

            // Loading guarantees settings, adding an empty settings dictionary if
            // /RichMediaSettings is missing. Content, however, stays null when /RichMediaContent
            // is absent.
            PdfCosDictionary cosDict = AnnotationDictionary[PdfNames.RichMediaSettings] as PdfCosDictionary;
            if (cosDict != null)
            {
                this.settings = new PdfRichMediaSettings(cosDict);
            }
            else
            {
                this.settings = new PdfRichMediaSettings();
                AnnotationDictionary[PdfNames.RichMediaSettings] = this.settings.SettingsDictionary;
            }

            cosDict = AnnotationDictionary[PdfNames.RichMediaContent] as PdfCosDictionary;
            if (cosDict != null)
            {
                this.content = new PdfRichMediaContent(cosDict);
            }

            // The placeholder is recovered only when /MK /I is a stream.
            cosDict = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
            if (cosDict != null)
            {
                PdfCosStream cosStream = cosDict[PdfNames.I] as PdfCosStream;
                if (cosStream != null)
                {
                    this.placeholder = new PdfFormXObject(cosStream);
                }
            }

            // A loaded appearance is kept as it is, so RebuildAppearance only updates its matrix and does
            // not redraw the placeholder.
            if (this.appearance != null)
            {
                this.isStandardAppearance = false;
            }
        }

        #endregion

        #region private variables
        /// <summary>
        /// Settings and content mirror their dictionary entries; placeholder mirrors /MK /I.
        /// </summary>
        private PdfRichMediaSettings settings;
        private PdfRichMediaContent content;
        private PdfFormXObject placeholder;
        #endregion

        #region public properties
        public PdfRichMediaSettings Settings
        {
            get { return this.settings; }
            internal set
            {
                this.settings = value;
                // Keeps the dictionary entry in step with the field, and null removes it.
                AnnotationDictionary[PdfNames.RichMediaSettings] = this.settings != null ? this.settings.SettingsDictionary : null;
            }
        }

        public PdfRichMediaContent RichMediaContent
        {
            get { return this.content; }
            // Unlike Settings, this setter changes only the field and leaves /RichMediaContent as
            // it was.
            internal set { this.content = value; }
        }

        public byte[] FlashPayload
        {
            // Follows the first asset down to its embedded file and returns the file data. Returns
            // null if there are no assets or any link on the way is missing.
            get
            {
                byte[] payload = null;
                if (this.content != null)
                {
                    if (this.content.Assets != null)
                    {
                        if (this.content.Assets.Count > 0)
                        {
                            if (this.content.Assets[0].FileSpecification != null)
                            {
                                if (this.content.Assets[0].FileSpecification.EmbeddedFiles != null)
                                {
                                    payload = this.content.Assets[0].FileSpecification.EmbeddedFiles.EmbeddedFile.Data;
                                }
                            }
                        }
                    }
                }

                return payload;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FlashPayload", "FlashPayload data cannot be null.");

                // Content is created and linked into the dictionary when absent, so the payload
                // always has somewhere to go.
                if (this.content == null)
                {
                    this.content = new PdfRichMediaContent();
                    AnnotationDictionary[PdfNames.RichMediaContent] = this.content.ContentDictionary;
                }

                PdfRichMediaAsset asset = new PdfRichMediaAsset("FlashData", value);
                // The payload becomes asset 0 under the name FlashData. It either starts a fresh
                // collection or replaces the current first asset, and later assets are left as
                // they are.
                if (this.content.Assets == null || this.content.Assets.Count == 0)
                {
                    this.content.Assets = new PdfRichMediaAssetCollection();
                    this.content.Assets.Add(asset);
                }
                else
                {
                    this.content.Assets[0] = new PdfRichMediaAsset("FlashData", value);
                }

                // Each call appends a new configuration and adds a new instance to configuration
                // 0. It then points the first instance of configuration 0 at asset 0, so repeated
                // calls grow both lists.
                this.content.Configurations.Add(new PdfRichMediaConfiguration());
                this.content.Configurations[0].Instances.Add(new PdfRichMediaInstance());
                this.content.Configurations[0].Instances[0].Asset = this.content.Assets[0];
            }
        }

        public string FlashFile
        {
            get
            {
                // Returns an empty string, not null, when there is no first asset with embedded
                // files. The name is read only when the file specification has embedded files.
                string file = "";
                if (this.content != null)
                {
                    if (this.content.Assets != null)
                    {
                        if (this.content.Assets.Count > 0)
                        {
                            if (this.content.Assets[0].FileSpecification != null)
                            {
                                if (this.content.Assets[0].FileSpecification.EmbeddedFiles != null)
                                {
                                    file = this.content.Assets[0].FileSpecification.FileName;
                                }
                            }
                        }
                    }
                }

                return file;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("FlashFile", "FlashFile cannot be null or empty.");

                // Only the last path segment is kept, so "/media/clip.swf" becomes "clip.swf". It
                // is written as both the file name and the asset name.
                this.content.Assets[0].FileSpecification.FileName = System.IO.Path.GetFileName(value);
                this.content.Assets[0].AssetName = System.IO.Path.GetFileName(value);
            }
        }

        public PdfRichMediaActivationCondition ActivationCondition
        {
            get
            {
                // Explicit activation is reported when there are no settings or no activation
                // entry.
                PdfRichMediaActivationCondition condition = PdfRichMediaActivationCondition.ExplicitActivation;
                if (this.settings != null)
                {
                    if (this.settings.MediaActivation != null)
                    {
                        condition = this.settings.MediaActivation.ActivationCondition;
                    }
                }

                return condition;
            }
            set
            {
                if (this.settings == null)
                {
                    this.settings = new PdfRichMediaSettings();
                    AnnotationDictionary[PdfNames.RichMediaSettings] = this.settings.SettingsDictionary;
                }
                // Settings are created on demand before the activation condition is written.
                this.settings.MediaActivation.ActivationCondition = value;
            }
        }

        public PdfRichMediaDeactivationCondition DeactivationCondition
        {
            get
            {
                // Explicit deactivation is reported only when settings are null.
                PdfRichMediaDeactivationCondition condition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
                if (this.settings != null)
                {
                    condition = this.settings.MediaDeactivation.DeactivationCondition;
                }

                return condition;
            }
            set
            {
                if (this.settings == null)
                {
                    this.settings = new PdfRichMediaSettings();
                    AnnotationDictionary[PdfNames.RichMediaSettings] = this.settings.SettingsDictionary;
                }
                this.settings.MediaDeactivation.DeactivationCondition = value;
            }
        }

        public PdfFormXObject Placeholder
        {
            get
            {
                return this.placeholder;
            }
            set
            {
                // Work happens only when the reference changes. A new form is written to /MK /I,
                // creating /MK if needed. Clearing removes /I and drops /MK once it is empty.
                // Either way the annotation switches to standard mode and redraws, so any loaded
                // custom appearance is replaced.
                if (this.placeholder != value)
                {
                    this.placeholder = value;
                    if (this.placeholder != null)
                    {
                        PdfCosDictionary MK = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                        if (MK == null)
                        {
                            MK = new PdfCosDictionary();
                            AnnotationDictionary[PdfNames.MK] = MK;
                        }

                        MK[PdfNames.I] = this.placeholder.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary MK = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                        if (MK != null)
                        {
                            MK[PdfNames.I] = null;
                            if (MK.Count == 0)
                            {
                                AnnotationDictionary[PdfNames.MK] = null;
                            }
                        }
                    }

                    this.isStandardAppearance = true;
                    this.RebuildAppearance();
                }
            }
        }
        #endregion

        #region internal methods

        /// <summary>
        /// In standard mode the normal appearance is a new form sized to VisualRectangle, or 0 x 0
        /// if that is null, with the placeholder stretched over it. With no placeholder the normal
        /// appearance is cleared. Otherwise the existing appearance keeps its content, and only its
        /// /Matrix is replaced from CreateRotationMatrix.
        /// </summary>
        internal override void RebuildAppearance()
        {
            if (this.isStandardAppearance)
            {
                if (this.placeholder != null)
                {
                    double width = 0;
                    double height = 0;

                    if (this.VisualRectangle != null)
                    {
                        width = this.VisualRectangle.Width;
                        height = this.VisualRectangle.Height;
                    }
                    else if (this.VisualRectangle != null)
                    {
                        width = this.VisualRectangle.Width;
                        height = this.VisualRectangle.Height;
                    }

                    PdfAnnotationAppearance normalAppearance = new PdfAnnotationAppearance(width, height);
                    normalAppearance.Graphics.DrawFormXObject(this.placeholder, 0, 0, normalAppearance.Width, normalAppearance.Height);
                    this.NormalAppearance = normalAppearance;
                }
                else
                {
                    this.NormalAppearance = null;
                }
            }
            else
            {
                PdfCosArray matrix = this.CreateRotationMatrix();
                appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            }
        }

        #endregion
    }

}
