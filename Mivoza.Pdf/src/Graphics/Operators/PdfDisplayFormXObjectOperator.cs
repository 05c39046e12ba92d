/*
 * Represents a Do operator that paints a form XObject named by a resource key. FormXObject
 * resolves the key lazily: it searches the Resources of the operator's container, then those of
 * each ancestor reached through Parent, and caches the first stream found. Assigning FormXObject
 * directly skips the search. Write emits only the name and the token.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfDisplayFormXObjectOperator : PdfContentStreamOperator
    {
        #region Private fields

        private PdfCosName _xObjectID;
        /// <summary>
        /// Cache filled by the first successful lookup or by the setter; null means not found yet.
        /// </summary>
        private PdfFormXObject _formXObject;

        #endregion

        public PdfDisplayFormXObjectOperator()
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }

        public PdfDisplayFormXObjectOperator(PdfCosName formXObjectID)
            :
            base(PdfContentStreamOperatorType.DisplayXObject)
        {
            _xObjectID = formXObjectID;
        }

        #region Properties

        public PdfCosName FormXObjectID
        {
            get { return _xObjectID; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FormXObjectID");

                _xObjectID = value;
            }
        }

        public PdfFormXObject FormXObject
        {
            get
            {
                // The search runs only while the cache is empty, so a failed search repeats on
                // each get. Context must be set, or reading ContentStreamContainer throws
                // NullReferenceException.
                if (_formXObject == null)
                {
                    bool doloop = true;

                    PdfCosDictionary resources = Context.ContentStreamContainer;

                    while (doloop)
                    {
                        PdfCosDictionary resourcesDictionary = resources[PdfNames.Resources] as PdfCosDictionary;

                        // Climbs Parent links until it reaches a dictionary that has a Resources
                        // dictionary, or runs out of parents. A page without Resources therefore
                        // uses its parent's.
                        while (doloop && resourcesDictionary == null)
                        {
                            resources = resources[PdfNames.Parent] as PdfCosDictionary;

                            if (resources == null)
                                doloop = false;
                            else
                                resourcesDictionary = resources[PdfNames.Resources] as PdfCosDictionary;
                        }

                        if (resourcesDictionary != null)
                        {
                            PdfCosDictionary xObjectDictionary = resourcesDictionary[PdfNames.XObject] as PdfCosDictionary;

                            if (xObjectDictionary != null)
                            {
                                // An entry that is missing or is not a stream gives null, and the
                                // search continues upward.
                                PdfCosStream formXObjectStream = xObjectDictionary[_xObjectID] as PdfCosStream;

                                if (formXObjectStream != null)
                                {
                                    _formXObject = new PdfFormXObject(formXObjectStream);
                                    doloop = false;
                                }
                            }
                        }

                        // If this level did not hold the form, the search moves to the parent and
                        // repeats, so a nearer definition wins over an ancestor's.
                        if (_formXObject == null && resources != null)
                        {
                            resources = resources[PdfNames.Parent] as PdfCosDictionary;
                            doloop = resources != null;
                        }
                    }
                }

                return _formXObject;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("FormXObject");

                _formXObject = value;
            }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            if (_xObjectID != null)
            {
                // Written raw, unlike BMC's escaped tag. A null ID writes nothing, not even the
                // token.
                PdfTokenWriter.Write(stream, _xObjectID.Value);
                stream.WriteByte(32);

                base.Write(stream);
            }
        }        
    }
}
