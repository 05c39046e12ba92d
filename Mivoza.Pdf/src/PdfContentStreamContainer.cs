/*
 * Manages the resources of a COS dictionary that owns a content stream. The registration methods
 * file XObjects, color spaces, fonts, graphics states, patterns and shadings into the matching
 * sub-dictionary of the nearest Resources dictionary and return the name that content operators
 * use for them. The lookup methods do the reverse, resolving a category and name to the stored
 * object. Both sides find Resources by walking the Parent chain, so a container without its own
 * Resources reads from and adds to an ancestor's. Most registrations reuse the name of an object
 * already present, while graphics states always get a fresh name built from per-instance state.
 * The class also records marked-content-to-structure-element pairs, and offers virtual members
 * with empty or null defaults.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents content stream container.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class PdfContentStreamContainer
    {
        /// <summary>
        /// Five-character random token, chosen once per instance in the constructor and embedded in
        /// every graphics state name this instance makes.
        /// </summary>
        private string variableToken;
        /// <summary>
        /// Counter appended to graphics state names and advanced by each RegisterPane call. The
        /// local variables of the same name in the other registration methods shadow it and never
        /// change it.
        /// </summary>
        private int rootSession;
        /// <summary>
        /// The dictionary whose Resources, Parent and structure keys this class reads and writes;
        /// subclasses reach it directly.
        /// </summary>
        protected PdfCosDictionaryContainer contentStreamContainer;

        /// <summary>
        /// Initializes new instance of PdfContentStreamContainer.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfContentStreamContainer(PdfCosDictionaryContainer contentStreamContainer)
        {
            this.contentStreamContainer = contentStreamContainer;
            variableToken = Mivoza.Pdf.NetStandard.PdfSyntaxHelper.RandomName(5);
            rootSession = 0;
        }

        /// <summary>
        /// Gets or sets content stream container.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfCosDictionaryContainer ContentStreamContainer
        {
            get { return contentStreamContainer; }
            set { contentStreamContainer = value; }
        }

        internal PdfContentStreamContainer JoinPackage { get; set; }

        /// <summary>
        /// Reads StructParent first and falls back to StructParents, returning -1 when neither key
        /// exists. A StructParent stored as -1 also triggers the fallback.
        /// </summary>
        internal int SaveDialog
        {
            get
            {
                int retVal = -1;
                retVal = (int)contentStreamContainer.GetKeyValueAsInt(PdfNames.StructParent, -1);
                if (retVal == -1)
                {
                    retVal = (int)contentStreamContainer.GetKeyValueAsInt(PdfNames.StructParents, -1);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Empty here; a subclass may override it.
        /// </summary>
        internal virtual void DetachWindow()
        {
        }

        /// <summary>
        /// Empty here; a subclass may override it.
        /// </summary>
        internal virtual void SplitPage()
        {
        }

        /// <summary>
        /// Returns the XObject resource name for the given dictionary. If no Resources dictionary
        /// is found anywhere up the Parent chain, one is created on this container. An inherited
        /// Resources dictionary is modified in place, so the new entry lands in the ancestor.
        /// </summary>
        internal string SortFunction(PdfCosDictionary variableToken)
        {
            PdfCosDictionary resources = GetInheritedResources();
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }
            PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;
            if (xObject == null)
            {
                xObject = new PdfCosDictionary();
                resources[PdfNames.XObject] = xObject;
            }
            string retVal = "";
            // Reuses the existing key when an entry compares equal with == to the object, so
            // registering the same XObject twice gives the same name.
            foreach (var i in xObject.Items)
            {
                if (i.Value == variableToken)
                {
                    retVal = i.Key.Value;
                    break;
                }
            }
            if (retVal.Length == 0)
            {
                // Probes /XO0, /XO1, … and takes the first name that is unused. For example, with
                // /XO0 and /XO1 taken, the loop stops at /XO2.
                int rootSession = 0;
                retVal = string.Format("/XO{0}", rootSession);
                while (xObject[retVal] != null)
                {
                    rootSession++;
                    retVal = string.Format("/XO{0}", rootSession);
                }
                xObject[retVal] = variableToken;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the name for a color space used in content operators.
        /// </summary>
        internal string ProcessDrive(PdfColorSpace variableToken)
        {
            // Rgb, Cmyk and Gray are answered with FreePlugin directly and add no resource entry.
            // Every other type is filed under ColorSpace, keyed by its ViewAssistant object.
            if (variableToken.Type == PdfColorSpaceType.Rgb || variableToken.Type == PdfColorSpaceType.Cmyk || variableToken.Type == PdfColorSpaceType.Gray)
            {
                return variableToken.FreePlugin;
            }
            else
            {
                PdfCosDictionary resources = GetInheritedResources();
                if (resources == null)
                {
                    resources = new PdfCosDictionary();
                    contentStreamContainer[PdfNames.Resources] = resources;
                }
                PdfCosDictionary colorSpace = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                if (colorSpace == null)
                {
                    colorSpace = new PdfCosDictionary();
                    resources[PdfNames.ColorSpace] = colorSpace;
                }
                string retVal = "";
                foreach (var i in colorSpace.Items)
                {
                    if (i.Value == variableToken.ViewAssistant)
                    {
                        retVal = i.Key.Value;
                        break;
                    }
                }
                if (retVal.Length == 0)
                {
                    // Same first-free-name probe as for XObjects, using the /CS prefix.
                    int rootSession = 0;
                    retVal = string.Format("/CS{0}", rootSession);
                    while (colorSpace[retVal] != null)
                    {
                        rootSession++;
                        retVal = string.Format("/CS{0}", rootSession);
                    }
                    colorSpace[retVal] = variableToken.ViewAssistant;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Returns the Font resource name for the font's FontDictionary. It reuses a matching entry
        /// or takes the first free /F{n} name, so /F0 is chosen when the Font dictionary is empty.
        /// </summary>
        internal string CloneDrive(PdfFont variableToken)
        {
            PdfCosDictionary resources = GetInheritedResources();
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }
            PdfCosDictionary font = resources[PdfNames.Font] as PdfCosDictionary;
            if (font == null)
            {
                font = new PdfCosDictionary();
                resources[PdfNames.Font] = font;
            }
            string retVal = "";
            foreach (var i in font.Items)
            {
                if (i.Value == variableToken.FontDictionary)
                {
                    retVal = i.Key.Value;
                    break;
                }
            }
            if (retVal.Length == 0)
            {
                int rootSession = 0;
                retVal = string.Format("/F{0}", rootSession);
                while (font[retVal] != null)
                {
                    rootSession++;
                    retVal = string.Format("/F{0}", rootSession);
                }
                font[retVal] = variableToken.FontDictionary;
            }
            return retVal;
        }

        /// <summary>
        /// Registers a graphics state without searching for an existing entry, so each call adds a
        /// new ExtGState entry even for the same state.
        /// </summary>
        internal string RegisterPane(PdfExtendedGraphicState variableToken)
        {
            PdfCosDictionary resources = GetInheritedResources();
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }
            PdfCosDictionary extGState = resources[PdfNames.ExtGState] as PdfCosDictionary;
            if (extGState == null)
            {
                extGState = new PdfCosDictionary();
                resources[PdfNames.ExtGState] = extGState;
            }
            // The name is /GS, then the instance token, then the counter. With token T and counter
            // 3 the name is /GST3, and the next call yields /GST4. The token keeps these names
            // apart from existing names that lack it.
            string retVal = "/GS" + this.variableToken + rootSession.ToString();
            extGState[retVal] = variableToken.GraphicStateDictionary;
            rootSession++;
            return retVal;
        }

        /// <summary>
        /// Returns the Pattern resource name for the pattern's BatchBuildMenu object. It reuses a
        /// matching entry or takes the first free /PAT{n} name.
        /// </summary>
        internal string ToggleNode(PdfPattern variableToken)
        {
            PdfCosDictionary resources = GetInheritedResources();
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }
            PdfCosDictionary pattern = resources[PdfNames.Pattern] as PdfCosDictionary;
            if (pattern == null)
            {
                pattern = new PdfCosDictionary();
                resources[PdfNames.Pattern] = pattern;
            }
            string retVal = "";
            foreach (var i in pattern.Items)
            {
                if (i.Value == variableToken.BatchBuildMenu)
                {
                    retVal = i.Key.Value;
                    break;
                }
            }
            if (retVal.Length == 0)
            {
                int rootSession = 0;
                retVal = string.Format("/PAT{0}", rootSession);
                while (pattern[retVal] != null)
                {
                    rootSession++;
                    retVal = string.Format("/PAT{0}", rootSession);
                }
                pattern[retVal] = variableToken.BatchBuildMenu;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the Shading resource name for the shading's ShadingDictionary. It reuses a
        /// matching entry or takes the first free /SH{n} name.
        /// </summary>
        internal string ToggleDisk(PdfShading variableToken)
        {
            PdfCosDictionary resources = GetInheritedResources();
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }
            PdfCosDictionary shading = resources[PdfNames.Shading] as PdfCosDictionary;
            if (shading == null)
            {
                shading = new PdfCosDictionary();
                resources[PdfNames.Shading] = shading;
            }
            string retVal = "";
            foreach (var i in shading.Items)
            {
                if (i.Value == variableToken.ShadingDictionary)
                {
                    retVal = i.Key.Value;
                    break;
                }
            }
            if (retVal.Length == 0)
            {
                int rootSession = 0;
                retVal = string.Format("/SH{0}", rootSession);
                while (shading[retVal] != null)
                {
                    rootSession++;
                    retVal = string.Format("/SH{0}", rootSession);
                }
                shading[retVal] = variableToken.ShadingDictionary;
            }
            return retVal;
        }

        /// <summary>
        /// Returns null by default; a subclass may override it to resolve a group from the given
        /// string.
        /// </summary>
        internal virtual PdfOptionalContentGroup GetOptionalContentGroup(string variableToken)
        {
            return null;
        }

        /// <summary>
        /// Returns this container's Resources if present. Otherwise it follows Parent links upward
        /// and returns the first ancestor's Resources, or null once a dictionary has no Parent.
        /// </summary>
        internal PdfCosDictionary GetInheritedResources()
        {
            PdfCosDictionary retVal = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            PdfCosDictionary tmpContentStream = contentStreamContainer;
            while (retVal == null)
            {
                tmpContentStream = tmpContentStream[PdfNames.Parent] as PdfCosDictionary;
                if (tmpContentStream == null)
                {
                    break;
                }
                retVal = tmpContentStream[PdfNames.Resources] as PdfCosDictionary;
            }
            return retVal;
        }

        /// <summary>
        /// Returns null by default; a subclass may override it.
        /// </summary>
        internal virtual double[] FreeDevice(double variableToken, double rootSession, double userDataLength, double propStoreMap)
        {
            return null;
        }

        /// <summary>
        /// Resolves a resource by category key and name, starting at this container and moving up
        /// the Parent chain.
        /// </summary>
        PdfCosObject GetResource(PdfCosName variableToken, PdfCosName rootSession)
        {
            PdfCosObject retVal = null;
            PdfCosDictionary currentIDDictionary = null;
            PdfCosDictionary servicesModel = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            PdfCosDictionary currentCosDictionary = contentStreamContainer;
            while (retVal == null)
            {
                if (servicesModel != null)
                {
                    currentIDDictionary = servicesModel[variableToken] as PdfCosDictionary;
                    // The category dictionary found here is kept across iterations, and its
                    // presence decides below whether the search continues upward.
                    if (currentIDDictionary != null)
                    {
                        retVal = currentIDDictionary[rootSession];
                    }
                }
                if (retVal == null)
                {
                    // Once a level has the category dictionary, a missing name there ends the
                    // search with null and ancestors are not consulted. For example, if this
                    // container's Font dictionary lacks /F3 but its parent's has it, the result is
                    // null. A level with no Resources, or with Resources but no such category,
                    // passes the search upward.
                    if (currentIDDictionary != null)
                    {
                        break;
                    }
                    currentCosDictionary = currentCosDictionary[PdfNames.Parent] as PdfCosDictionary;
                    if (currentCosDictionary == null)
                    {
                        break;
                    }
                    servicesModel = currentCosDictionary[PdfNames.Resources] as PdfCosDictionary;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns graphics state resource dictionary from resource dictionary with specified ID.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfCosDictionary GetGraphicsStateResource(PdfCosName gsID)
        {
            // The cast with as yields null when the entry exists but is not a dictionary.
            return GetResource(PdfNames.ExtGState, gsID) as PdfCosDictionary;
        }
        /// <summary>
        /// Returns XObject resource from resource dictionary with specified ID.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfCosObject GetXObjectResource(PdfCosName xObjectID)
        {
            // Returns the raw object because PDF XObjects are streams rather than plain
            // dictionaries.
            return GetResource(PdfNames.XObject, xObjectID);
        }
        /// <summary>
        /// Returns font resource dictionary from resource dictionary with specified ID.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfCosDictionary GetFontResource(PdfCosName fontID)
        {
            return GetResource(PdfNames.Font, fontID) as PdfCosDictionary;
        }
        /// <summary>
        /// Returns color space resource from resource dictionary with specified ID.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfCosObject GetColorSpaceResource(PdfCosName colorSpaceID)
        {
            // Returns the raw object because a PDF color space entry can be a name or an array.
            return GetResource(PdfNames.ColorSpace, colorSpaceID);
        }
        /// <summary>
        /// Returns pattern resource dictionary from resource dictionary with specified ID.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfCosDictionary GetPatternResource(PdfCosName patternID)
        {
            return GetResource(PdfNames.Pattern, patternID) as PdfCosDictionary;
        }
        /// <summary>
        /// Returns shading resource dictionary from resource dictionary with specified ID.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfCosDictionary GetShadingResource(PdfCosName shadingID)
        {
            return GetResource(PdfNames.Shading, shadingID) as PdfCosDictionary;
        }

        /// <summary>
        /// Maps marked content identifier to logical structure element (used for tagging).
        /// </summary>
        public void MapMarkedContentIdentifierToStructureElement(int markedContentIdentifier, PdfStructureElement structureElement)
        {
            // Negative identifiers are rejected before anything is written, and a null element is
            // rejected next, so a failed call leaves the array unchanged.
            if (markedContentIdentifier < 0)
            {
                throw new ArgumentOutOfRangeException("markedContentIdentifier cannot be negative.");
            }
            if (structureElement == null)
            {
                throw new ArgumentNullException("structureElement");
            }
            // The array under this key holds flat pairs: identifier, then structure element
            // dictionary. It is created on first use on this container itself, not on an ancestor.
            PdfCosArray structParentsArray = contentStreamContainer[Mivoza.Pdf.NetStandard.PdfLibraryNames.StructureElements] as PdfCosArray;
            if (structParentsArray == null)
            {
                structParentsArray = new PdfCosArray();
                contentStreamContainer[Mivoza.Pdf.NetStandard.PdfLibraryNames.StructureElements] = structParentsArray;
            }
            // The number must be added before the dictionary to keep the pair order. Nothing
            // checks for duplicates, so mapping the same identifier twice appends a second pair.
            structParentsArray.Add(new PdfCosNumber(markedContentIdentifier));
            structParentsArray.Add(structureElement.CosDictionary);
        }

    }
}
