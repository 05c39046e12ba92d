/*
 * Models a signature form field whose dictionary also serves as its widget annotation. The public
 * constructor creates a new, unsigned field with default widget entries. The internal constructor
 * wraps a parsed field dictionary and restores the lock action from /Lock and the signature from
 * /V. Setting Signature writes /V and then redraws the first widget through CreateAppearance,
 * while setting LockFieldAction writes /Lock. Both constructors call LoadWidgets only after the
 * dictionaries are set up.
 */
using System;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents digital signature form field.
    /// </summary>
    public class PdfSignatureField : PdfField
    {

        /// <summary>
        /// Stays null until a signature is assigned, or until a /V dictionary with a recognised
        /// SubFilter is read.
        /// </summary>
        private PdfBaseDigitalSignature signature;

        /// <summary>
        /// Stays null when the field has no /Lock dictionary.
        /// </summary>
        private PdfSignatureLockFieldAction lockFieldAction;

        /// <summary>
        /// Initializes a new instance of the PdfSignatureField class.
        /// </summary>
        /// <param name="name">The field's name.</param>
        public PdfSignatureField(string name)
            : base(name)
        {
            HideServer(name);

            Type = PdfFieldType.Signature;

            // Initialize Constants.
            FieldDictionary[PdfNames.FT] = PdfNames.Sig;

            // /T carries the field name. The remaining entries make the field dictionary a
            // printable (F 4) widget with a placeholder 1×1 rectangle.
            FieldDictionary[PdfNames.T] = new PdfCosString(name);

            FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            FieldDictionary[PdfNames.F] = new PdfCosNumber((double)4);

            // The border style is solid (/S) with width 1.
            PdfCosDictionary Border = new PdfCosDictionary();
            Border[PdfNames.S] = PdfNames.S;
            Border[PdfNames.W] = new PdfCosNumber((double)1);
            FieldDictionary[PdfNames.BS] = Border;

            RootDictionary = PdfFormFieldHelper.ExpandDottedName(FieldDictionary);

            LoadWidgets();
        }

        internal PdfSignatureField(string name, PdfCosDictionary fieldModel, bool createWidget)
            : base(name)
        {
            Type = PdfFieldType.Signature;

            FieldDictionary = fieldModel;

            // A /Lock entry that is missing, or is not a dictionary, leaves lockFieldAction null.
            PdfCosDictionary lockDictionary = FieldDictionary[PdfNames.Lock] as PdfCosDictionary;

            if (lockDictionary != null)
            {
                lockFieldAction = new PdfSignatureLockFieldAction(lockDictionary);
            }

            // RootDictionary is derived only when createWidget is true; otherwise this constructor
            // does not assign it.
            if (createWidget)
            {
                RootDictionary = PdfFormFieldHelper.ExpandDottedName(FieldDictionary);
            }

            PdfCosDictionary signatureDictionary = FieldDictionary[PdfNames.V] as PdfCosDictionary;

            if (signatureDictionary != null)
            {
                // A missing SubFilter reads as an empty string, which matches none of the names
                // below.
                string subFilter = signatureDictionary.GetKeyValueAsString(PdfNames.SubFilter, "");

                // Only these three SubFilter names produce a PdfComputedDigitalSignature. A /V
                // dictionary with any other SubFilter leaves Signature null, even though /V stays
                // in the field dictionary.
                if (subFilter == "/adbe.pkcs7.detached" ||
                    subFilter == "/adbe.pkcs7.sha1"  ||
                    subFilter == "/ETSI.CAdES.detached")
                {
                    signature = new PdfComputedDigitalSignature(signatureDictionary);
                }
            }

            LoadWidgets();
        }

        /// <summary>
        /// Gets or sets digital signature.
        /// </summary>
        public PdfBaseDigitalSignature Signature
        {
            get
            {
                return signature;
            }
            set
            {
                signature = value;

                // Clearing the signature sets /V to null. In both cases the appearance is rebuilt
                // right after.
                if (signature == null)
                {
                    FieldDictionary[PdfNames.V] = null;
                }
                else
                {
                    FieldDictionary[PdfNames.V] = signature.Signature;
                }

                CreateAppearance();
            }
        }

        /// <summary>
        /// Gets or sets lock signature field action.
        /// </summary>
        public PdfSignatureLockFieldAction LockFieldAction
        {
            get
            {
                return lockFieldAction;
            }
            set
            {
                lockFieldAction = value;

                // When an action is assigned, the dictionary from its DisconnectSelection is
                // written as /Lock; assigning null sets /Lock to null.
                if (lockFieldAction == null)
                {
                    FieldDictionary[PdfNames.Lock] = null;
                }
                else
                {
                    FieldDictionary[PdfNames.Lock] = lockFieldAction.DisconnectSelection;
                }
            }
        }

        protected internal override void CreateAppearance()
        {
            // Only the first widget is updated. Without a signature its normal appearance is
            // removed; otherwise RebuildAppearance redraws it from the signature.
            PdfSignatureWidget signatureWidget = Widgets[0] as PdfSignatureWidget;

            if (signature == null)
            {
                signatureWidget.NormalAppearance = null;
            }
            else
            {
                signatureWidget.RebuildAppearance();
            }
        }
    }
}
