/*
 * Models a sticky-note text annotation by reading and writing its properties directly in the
 * annotation dictionary, and keeps a generated 20 by 20 appearance stream in step with them. The
 * icon name, the interior color (C), an outline color kept under a custom key, and the opacity all
 * feed RebuildAppearance. That method writes color operators and then one fixed icon fragment,
 * compresses the stream and stores it as the /AP normal appearance. The InteriorColor and
 * OutlineColor setters, and the IconName setter for known names, call RebuildAppearance and
 * replace whatever /AP held. NormalAppearance lets a caller install a custom appearance instead,
 * and the annotation is moved only through Location, because the VisualRectangle setter throws.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a text annotation. Text annotations represent a “sticky note” attached to a point in the PDF document.
    /// </summary>
    public class PdfTextAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Each icon is a content-stream fragment drawn in a 20 by 20 unit space, matching the BBox
        /// built in RebuildAppearance and the fixed 20 by 20 Rect. Changing the size of one of these means
        /// changing all three together.
        /// </summary>
        private static string commentIconContent = " 0 i 0.60 w 4 M 1 j 0 J []0 d 19.62 7.52 m 19.62 5.72 18.12 4.26 16.28 4.26 c 9.07 4.25 l 4.93 0.32 l 6.03 4.26 l 3.70 4.26 l 1.86 4.26 0.36 5.72 0.36 7.52 c 0.36 14.37 l 0.36 16.17 1.86 17.63 3.70 17.63 c 16.28 17.63 l 18.12 17.63 19.62 16.17 19.62 14.37 c 19.62 7.52 l h B 0 g 3.87 14.41 m 3.70 14.41 3.57 14.28 3.57 14.11 c 3.57 13.95 3.70 13.81 3.87 13.81 c 16.10 13.81 l 16.27 13.81 16.41 13.95 16.41 14.11 c 16.41 14.28 16.27 14.41 16.10 14.41 c 3.87 14.41 l h f 3.87 11.23 m 3.70 11.23 3.57 11.10 3.57 10.93 c 3.57 10.76 3.70 10.63 3.87 10.63 c 16.10 10.63 l 16.27 10.63 16.41 10.76 16.41 10.93 c 16.41 11.10 16.27 11.23 16.10 11.23 c 3.87 11.23 l h f 3.87 8.05 m 3.70 8.05 3.57 7.91 3.57 7.75 c 3.57 7.58 3.70 7.45 3.87 7.45 c 12.84 7.45 l 13.01 7.45 13.15 7.58 13.15 7.75 c 13.15 7.91 13.01 8.05 12.84 8.05 c 3.87 8.05 l h f ";
        /// <summary>
        /// Like commentIconContent, each fragment is picked by icon name in RebuildAppearance and
        /// written after the outline and interior color operators. It draws with those colors
        /// unless the fragment sets colors of its own.
        /// </summary>
        private static string checkIconContent = " 0 i  15.30 16.62 m 9.51 12.17 6.22 5.87 5.96 5.56 c 5.77 6.06 4.79 8.89 4.73 9.92 c 2.99 9.02 0.31 8.84 y 3.28 5.03 5.87 0.30 v 6.02 0.32 7.64 7.10 18.65 13.45 c 16.32 15.02 15.26 16.59 15.30 16.62 c h f 0 G 0.61 w 4 M 1 j 0 J []0 d  15.30 16.62 m 9.51 12.17 6.22 5.87 5.96 5.56 c 5.77 6.06 4.79 8.89 4.73 9.92 c 2.99 9.02 0.31 8.84 y 3.28 5.03 5.87 0.30 v 6.02 0.32 7.64 7.10 18.65 13.45 c 16.32 15.02 15.26 16.59 15.30 16.62 c h S";
        private static string circleIconContent = " 0 i  9.97 19.59 m 4.68 19.59 0.40 15.28 0.40 9.97 c 0.40 4.66 4.68 0.36 9.97 0.36 c 15.26 0.36 19.55 4.66 19.55 9.97 c 19.55 15.28 15.26 19.59 9.97 19.59 c 9.97 3.40 m 6.36 3.40 3.42 6.34 3.42 9.97 c 3.42 13.60 6.36 16.55 9.97 16.55 c 13.59 16.55 16.52 13.60 16.52 9.97 c 16.52 6.34 13.59 3.40 9.97 3.40 c h f 0 G 0.60 w 4 M 1 j 0 J []0 d  9.97 19.59 m 4.68 19.59 0.40 15.28 0.40 9.97 c 0.40 4.66 4.68 0.36 9.97 0.36 c 15.26 0.36 19.55 4.66 19.55 9.97 c 19.55 15.28 15.26 19.59 9.97 19.59 c 9.97 3.40 m 6.36 3.40 3.42 6.34 3.42 9.97 c 3.42 13.60 6.36 16.55 9.97 16.55 c 13.59 16.55 16.52 13.60 16.52 9.97 c 16.52 6.34 13.59 3.40 9.97 3.40 c h S ";
        private static string crossIconContent = " 0 i  19.49 17.40 m 17.46 19.43 l 9.98 11.96 l 2.57 19.38 l 0.54 17.35 l 7.95 9.93 l 0.53 2.51 l 2.56 0.48 l 9.98 7.90 l 17.45 0.43 l 19.48 2.46 l 12.01 9.93 l 19.49 17.40 l h f 0 G 0.59 w 4 M 0 j 0 J []0 d  19.49 17.40 m 17.46 19.43 l 9.98 11.96 l 2.57 19.38 l 0.54 17.35 l 7.95 9.93 l 0.53 2.51 l 2.56 0.48 l 9.98 7.90 l 17.45 0.43 l 19.48 2.46 l 12.01 9.93 l 19.49 17.40 l h S ";
        private static string helpIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  19.62 9.96 m 19.62 4.64 15.31 0.33 9.99 0.33 c 4.67 0.33 0.36 4.64 0.36 9.96 c 0.36 15.28 4.67 19.59 9.99 19.59 c 15.31 19.59 19.62 15.28 19.62 9.96 c h B 1 1 1 rg 5.58 12.79 m 5.58 13.36 5.76 13.93 6.12 14.51 c 6.48 15.09 7.01 15.57 7.70 15.95 c 8.40 16.33 9.20 16.52 10.13 16.52 c 10.99 16.52 11.75 16.36 12.40 16.04 c 13.06 15.73 13.57 15.30 13.93 14.75 c 14.29 14.21 14.47 13.61 14.47 12.97 c 14.47 12.47 14.37 12.03 14.16 11.65 c 13.96 11.27 13.71 10.94 13.43 10.67 c 13.15 10.39 12.64 9.93 11.91 9.28 c 11.71 9.09 11.54 8.93 11.42 8.79 c 11.30 8.65 11.21 8.52 11.14 8.41 c 11.09 8.29 11.04 8.18 11.01 8.06 c 10.97 7.95 10.92 7.74 10.86 7.45 c 10.74 6.84 10.39 6.53 9.80 6.53 c 9.49 6.53 9.23 6.63 9.02 6.83 c 8.81 7.03 8.71 7.33 8.71 7.73 c 8.71 8.23 8.78 8.66 8.94 9.02 c 9.09 9.39 9.30 9.71 9.56 9.98 c 9.81 10.26 10.16 10.59 10.59 10.96 c 10.97 11.30 11.25 11.55 11.42 11.72 c 11.59 11.88 11.73 12.07 11.85 12.28 c 11.96 12.49 12.02 12.71 12.02 12.96 c 12.02 13.43 11.84 13.83 11.49 14.16 c 11.14 14.48 10.68 14.64 10.13 14.64 c 9.48 14.64 9.00 14.48 8.69 14.15 c 8.38 13.82 8.12 13.34 7.91 12.69 c 7.71 12.03 7.32 11.69 6.76 11.69 c 6.43 11.69 6.15 11.81 5.92 12.04 c 5.69 12.27 5.58 12.52 5.58 12.79 c 9.90 3.07 m 9.54 3.07 9.22 3.19 8.95 3.42 c 8.68 3.65 8.55 3.98 8.55 4.40 c 8.55 4.77 8.68 5.08 8.94 5.34 c 9.20 5.59 9.52 5.72 9.90 5.72 c 10.27 5.72 10.58 5.59 10.84 5.34 c 11.09 5.08 11.22 4.77 11.22 4.40 c 11.22 3.99 11.09 3.66 10.82 3.42 c 10.55 3.19 10.25 3.07 9.90 3.07 c h B ";
        private static string insertIconContent = " 0 i 0.59 w 4 M 0 j 0 J []0 d  10.01 0.33 m 0.54 0.33 l 5.27 8.35 l 10.01 16.36 l 14.74 8.35 l 19.47 0.33 l 10.01 0.33 l h B ";
        private static string keyIconContent = " 0 i  9.17 10.50 m 9.85 11.19 l 9.89 11.43 9.74 11.45 v 9.50 11.48 8.97 11.35 8.61 11.77 c 8.03 12.45 10.02 14.27 8.43 15.86 c 7.18 17.11 6.21 16.52 4.78 15.96 c 4.38 16.31 3.22 16.91 1.79 15.54 c 0.42 14.11 1.02 12.95 1.37 12.55 c 0.81 11.12 0.22 10.15 1.47 8.89 c 3.06 7.31 4.88 9.30 5.56 8.72 c 5.98 8.36 5.85 7.83 5.88 7.59 c 5.90 7.44 6.14 7.47 y 6.83 8.16 l 8.85 6.13 l 9.96 6.18 l 11.19 4.95 l 11.48 3.76 l 12.46 2.78 l 13.42 2.89 l 14.19 2.12 l 13.81 1.03 l 14.28 0.55 l 16.61 0.62 l 17.30 1.30 l 17.33 2.34 l 9.17 10.50 l 3.61 13.72 m 3.27 13.37 2.76 13.32 2.48 13.61 c 2.20 13.89 2.25 14.40 2.59 14.74 c 2.93 15.08 3.44 15.13 3.72 14.85 c 4.01 14.57 3.96 14.06 3.61 13.72 c h f 0.59 w 4 M 1 j 0 J []0 d  9.17 10.50 m 9.85 11.19 l 9.89 11.43 9.74 11.45 v 9.50 11.48 8.97 11.35 8.61 11.77 c 8.03 12.45 10.02 14.27 8.43 15.86 c 7.18 17.11 6.21 16.52 4.78 15.96 c 4.38 16.31 3.22 16.91 1.79 15.54 c 0.42 14.11 1.02 12.95 1.37 12.55 c 0.81 11.12 0.22 10.15 1.47 8.89 c 3.06 7.31 4.88 9.30 5.56 8.72 c 5.98 8.36 5.85 7.83 5.88 7.59 c 5.90 7.44 6.14 7.47 y 6.83 8.16 l 8.85 6.13 l 9.96 6.18 l 11.19 4.95 l 11.48 3.76 l 12.46 2.78 l 13.42 2.89 l 14.19 2.12 l 13.81 1.03 l 14.28 0.55 l 16.61 0.62 l 17.30 1.30 l 17.33 2.34 l 9.17 10.50 l 3.61 13.72 m 3.27 13.37 2.76 13.32 2.48 13.61 c 2.20 13.89 2.25 14.40 2.59 14.74 c 2.93 15.08 3.44 15.13 3.72 14.85 c 4.01 14.57 3.96 14.06 3.61 13.72 c h S 1 1 0 RG 9.26 9.04 m 8.88 8.66 l 16.55 0.99 l 16.93 1.36 l 9.26 9.04 l h f";
        private static string newParagraphIconContent = " 0 i 0.58 w 4 M 0 j 0 J []0 d 6.49 8.83 m 0.58 8.83 l 3.53 14.10 l 6.49 19.37 l 9.44 14.10 l 12.39 8.83 l 6.49 8.83 l h B 1 1 0 RG 0.97 0.12 m 0.97 7.13 l 2.77 7.13 l 4.18 4.56 l 4.58 3.82 4.98 2.95 5.29 2.16 c 5.31 2.16 l 5.22 3.08 5.19 4.03 5.19 5.09 c 5.19 7.13 l 6.60 7.13 l 6.60 0.12 l 4.99 0.12 l 3.54 2.82 l 3.13 3.58 2.68 4.48 2.36 5.30 c 2.32 5.30 l 2.37 4.36 2.39 3.37 2.39 2.23 c 2.39 0.12 l 0.97 0.12 l h f 7.93 7.03 m 8.41 7.12 9.07 7.18 10.01 7.18 c 10.96 7.18 11.64 6.99 12.10 6.61 c 12.53 6.26 12.81 5.68 12.81 5.00 c 12.81 4.30 12.60 3.72 12.20 3.33 c 11.67 2.83 10.89 2.60 9.98 2.60 c 9.78 2.60 9.60 2.61 9.46 2.64 c 9.46 0.12 l 7.93 0.12 l 7.93 7.03 l 9.46 3.85 m 9.59 3.82 9.75 3.81 9.97 3.81 c 10.79 3.81 11.29 4.24 11.29 4.94 c 11.29 5.59 10.87 5.97 10.09 5.97 c 9.78 5.97 9.57 5.95 9.46 5.92 c 9.46 3.85 l h f ";
        /// <summary>
        /// New annotations draw this fragment, because the public constructor sets /Name to Note.
        /// </summary>
        private static string noteIconContent = " 0 i 0.61 w 4 M 0 j 0 J []0 d  11.28 0.54 m 11.70 0.88 11.65 7.15 y 17.69 6.79 17.53 6.54 v 17.44 6.41 11.07 0.36 11.28 0.54 c h B 10.97 0.41 m 11.48 0.41 11.80 1.25 11.79 2.30 c 11.78 3.98 11.79 5.98 y 14.71 5.98 16.36 6.00 v 17.11 6.00 17.61 6.41 17.62 6.84 c 17.62 8.26 17.62 19.65 y 0.38 19.65 l 0.38 0.40 l 10.97 0.42 l B 0 g 4.36 15.91 m 4.23 15.91 4.12 15.75 4.12 15.55 c 4.12 15.36 4.23 15.20 4.36 15.20 c 13.79 15.20 l 13.92 15.20 14.03 15.36 14.03 15.55 c 14.03 15.75 13.92 15.91 13.79 15.91 c 4.36 15.91 l h f 4.36 12.16 m 4.23 12.16 4.12 12.00 4.12 11.81 c 4.12 11.61 4.23 11.45 4.36 11.45 c 13.79 11.45 l 13.92 11.45 14.03 11.61 14.03 11.81 c 14.03 12.00 13.92 12.16 13.79 12.16 c 4.36 12.16 l h f 4.36 8.41 m 4.23 8.41 4.12 8.25 4.12 8.06 c 4.12 7.86 4.23 7.70 4.36 7.70 c 11.27 7.70 l 11.41 7.70 11.51 7.86 11.51 8.06 c 11.51 8.25 11.41 8.41 11.27 8.41 c 4.36 8.41 l h f ";
        private static string paragraphIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  0.52 14.81 m 1.36 19.69 6.83 19.71 10.61 19.43 c 10.61 13.02 10.61 6.73 10.61 0.37 c 10.14 0.37 9.67 0.37 9.01 0.37 c 9.01 6.24 9.01 11.54 9.01 17.78 c 8.32 17.78 7.86 17.78 7.20 17.78 c 7.20 11.92 7.20 6.19 7.20 0.37 c 6.69 0.37 6.25 0.37 5.65 0.37 c 5.65 3.29 5.65 5.79 5.65 8.77 c 2.43 8.63 -0.03 11.59 0.52 14.81 c h B ";
        private static string rightArrowIconContent = " 0 i  12.89 13.65 m 9.12 13.65 l 14.45 8.32 l 0.34 8.32 l 0.34 5.65 l 14.45 5.65 l 9.12 0.31 l 12.89 0.31 l 19.56 6.98 l 12.89 13.65 l h f 0 G 0.59 w 4 M 0 j 0 J []0 d  12.89 13.65 m 9.12 13.65 l 14.45 8.32 l 0.34 8.32 l 0.34 5.65 l 14.45 5.65 l 9.12 0.31 l 12.89 0.31 l 19.56 6.98 l 12.89 13.65 l h S ";
        private static string rightPointerIconContent = " 0 i  19.17 8.42 m 0.61 16.25 l 3.93 8.42 l 0.61 0.59 l 19.17 8.42 l h f 0 G 0.59 w 4 M 0 j 0 J []0 d  19.17 8.42 m 0.61 16.25 l 3.93 8.42 l 0.61 0.59 l 19.17 8.42 l h S ";
        private static string starIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  9.96 18.61 m 12.93 12.60 l 19.56 11.64 l 14.76 6.96 l 15.89 0.36 l 9.96 3.47 l 4.04 0.36 l 5.17 6.96 l 0.37 11.64 l 7.00 12.60 l 9.96 18.61 l h B ";
        private static string upArrowIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  0.42 7.29 m 9.38 19.64 l 18.59 7.29 l 12.75 7.84 l 12.75 0.36 l 6.13 0.36 l 6.13 7.84 l 0.42 7.29 l h B ";
        private static string upLeftArrowIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d 2.93 1.36 m 0.41 16.55 l 15.78 14.20 l 11.25 10.47 l 16.61 5.11 l 11.93 0.43 l 6.57 5.79 l 2.93 1.36 l h B";

        /// <summary>
        /// Initializes a new instance of the PdfTextAnnotation class.
        /// </summary>
        public PdfTextAnnotation()
        {
            // A new note starts with the Note icon, a 20 by 20 Rect at the origin and a white
            // interior (C = 1 1 1). These entries must exist before RebuildAppearance runs at the
            // end, since it reads IconName, InteriorColor and OutlineColor back from the
            // dictionary.
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Text;
            AnnotationDictionary[PdfNames.Name] = PdfNames.Note;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0d, 0d, 20d, 20d });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1d, 1d, 1d });
            annotationType = PdfAnnotationType.Text;
            // NoZoom and NoRotate ask viewers not to scale or rotate the icon with the page, which
            // fits its fixed 20-unit size. Print marks it to be printed.
            NoZoom = true;
            NoRotate = true;
            Print = true;
            // Create appearance stream.
            RebuildAppearance();
        }

        // Constructor for loading existing annotation.
        internal PdfTextAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary)
        {
            // Unlike the public constructor, this path does not call RebuildAppearance itself. A
            // loaded /AP is kept unless a step below sets a property whose setter rebuilds it.
            annotationType = PdfAnnotationType.Text;
            PdfStandardRectangle standardRect = Rectangle;
            // A rectangle narrower or shorter than 20 is made 20 wide, and its bottom is moved 20
            // below the top so the top edge stays put. For example, LLY 100 and URY 110 become LLY
            // 90. The change is made on the object Rectangle returns.
            if (standardRect.Width < 20d || standardRect.Height < 20d)
            {
                standardRect.Width = 20d;
                standardRect.LLY = standardRect.URY - 20d;
            }
            // A missing C entry, or one with an unusable component count, becomes white. Because
            // the InteriorColor setter rebuilds the appearance, this also regenerates /AP for such
            // loaded annotations.
            if (InteriorColor == null)
            {
                InteriorColor = PdfRgbColor.White;
            }
            if (OutlineColor == null)
            {
                OutlineColor = PdfRgbColor.Black;
            }
        }

        // Gets or sets the state of annotation.
        public PdfTextAnnotationState State
        {
            get
            {
                // StateModel alone sets a fallback: Review gives None, Marked gives Unmarked, and
                // anything else gives NoState. A recognized State value then overrides it. For
                // example, StateModel Marked with no State yields Unmarked, while State Accepted
                // yields Accepted whatever the model says.
                PdfTextAnnotationState state = PdfTextAnnotationState.NoState;
                string stateModel = AnnotationDictionary.GetKeyValueAsString("/StateModel", "");
                if (stateModel == "Review")
                {
                    state = PdfTextAnnotationState.None;
                }
                else if (stateModel == "Marked")
                {
                    state = PdfTextAnnotationState.Unmarked;
                }
                // Unrecognized State text leaves the fallback from StateModel in place.
                string innerState = AnnotationDictionary.GetKeyValueAsString("/State", "");
                if (innerState == "NoState")
                {
                    state = PdfTextAnnotationState.NoState;
                }
                else if (innerState == "Marked")
                {
                    state = PdfTextAnnotationState.Marked;
                }
                else if (innerState == "Unmarked")
                {
                    state = PdfTextAnnotationState.Unmarked;
                }
                else if (innerState == "Accepted")
                {
                    state = PdfTextAnnotationState.Accepted;
                }
                else if (innerState == "Rejected")
                {
                    state = PdfTextAnnotationState.Rejected;
                }
                else if (innerState == "Cancelled")
                {
                    state = PdfTextAnnotationState.Cancelled;
                }
                else if (innerState == "Completed")
                {
                    state = PdfTextAnnotationState.Completed;
                }
                else if (innerState == "None")
                {
                    state = PdfTextAnnotationState.None;
                }
                return state;
            }
            set
            {
                // Comparing with the current State skips the write when nothing would change. For
                // NoState both entries are assigned null, so the pair is always cleared together.
                if (value != State)
                {
                    if (value == PdfTextAnnotationState.NoState)
                    {
                        AnnotationDictionary[PdfNames.State] = null;
                        AnnotationDictionary[PdfNames.StateModel] = null;
                    }
                    else
                    {
                        // The State text is the enum member name, and the model follows from it.
                        // Marked and Unmarked go under the Marked model and every other value
                        // under Review, so Rejected writes State Rejected and StateModel Review.
                        AnnotationDictionary[PdfNames.State] = new PdfCosString(value.ToString());
                        if (value == PdfTextAnnotationState.Marked || value == PdfTextAnnotationState.Unmarked)
                        {
                            AnnotationDictionary[PdfNames.StateModel] = new PdfCosString("Marked");
                        }
                        else
                        {
                            AnnotationDictionary[PdfNames.StateModel] = new PdfCosString("Review");
                        }
                    }
                }
            }
        }

        // Gets or sets the name of the icon.
        public string IconName
        {
            get
            {
                // The "/" default makes Substring(1) return an empty string when /Name is absent.
                // A stored name loses its leading slash and has its escapes undone.
                string name = AnnotationDictionary.GetKeyValueAsString("/Name", "/");
                return PdfSyntaxHelper.UnescapeName(name.Substring(1));
            }
            set
            {
                // Null and empty names are both rejected with ArgumentNullException.
                if (value == null || value == "")
                {
                    throw new ArgumentNullException("Name");
                }
                if (value != IconName)
                {
                    // Known names are stored unescaped and rebuild the appearance, so the drawn
                    // icon matches the new name. Other names are escaped for name syntax and leave
                    // /AP untouched, so the previously drawn icon keeps showing.
                    if (PdfTextAnnotationName.IsKnownName(value))
                    {
                        AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + value);
                        RebuildAppearance();
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(value));
                    }
                }
            }
        }

        // Gets or sets the color of the annotation interior.
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                // The color kind follows the component count of C: 1 is gray, 3 is RGB and 4 is
                // CMYK. A missing entry, or any other count such as 0 or 2, returns null.
                if (AnnotationDictionary[PdfNames.C] is PdfCosArray ca)
                {
                    double[] val = ca.ToDoubleArray();

                    switch (val.Length)
                    {
                        case 1:
                            // Gray.
                            color = new PdfGrayColor(val[0]);
                            break;
                        // RGB components in the 0 to 1 range are scaled to bytes and rounded by
                        // adding 0.5 before the cast. For example, 0.5 gives 128.0, which becomes
                        // 128, and 1.0 gives 255.5, which truncates to 255.
                        case 3:
                            // RGB.
                            color = new PdfRgbColor((byte)((255 * val[0]) + 0.5), (byte)((255 * val[1]) + 0.5), (byte)((255 * val[2]) + 0.5));
                            break;
                        case 4:
                            // CMYK.
                            color = new PdfCmykColor(val[0], val[1], val[2], val[3]);
                            break;
                    }
                }
                return color;
            }
            set
            {
                // Null removes C, so the rebuilt appearance sets no interior color. Color spaces
                // other than gray, RGB and CMYK are rejected before anything is written.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray
                        && value.ColorSpace.Type != PdfColorSpaceType.Rgb
                         && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                    }
                    double[] val = value.Components;
                    // The components are stored as they are, so their count decides how the getter
                    // reads them back.
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(val);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }
                // The appearance is rebuilt on every assignment, including null and a color equal
                // to the current one.
                RebuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the color of the annotation outline.
        /// </summary>
        public PdfColor OutlineColor
        {
            get
            {
                // When the custom key is absent, or its array has a count other than 1, 3 or 4,
                // black RGB is returned. This getter therefore never returns null.
                PdfColor color = new PdfRgbColor(0, 0, 0);
                PdfCosArray col = AnnotationDictionary["/XFPDF:OC"] as PdfCosArray;

                if (col != null)
                {
                    double[] val = col.ToDoubleArray();

                    switch (val.Length)
                    {
                        case 1:
                            // Gray.
                            color = new PdfGrayColor(val[0]);
                            break;
                        // Byte conversion uses the same rounding as InteriorColor.
                        case 3:
                            // RGB.
                            color = new PdfRgbColor((byte)((255 * val[0]) + 0.5), (byte)((255 * val[1]) + 0.5), (byte)((255 * val[2]) + 0.5));
                            break;
                        case 4:
                            // CMYK.
                            color = new PdfCmykColor(val[0], val[1], val[2], val[3]);
                            break;
                    }
                }
                return color;
            }
            set
            {
                // Unlike InteriorColor, null is refused here, because RebuildAppearance always
                // writes an outline color.
                if (value == null)
                {
                    throw new ArgumentNullException("OutlineColor");
                }

                if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                    value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                {
                    throw new ArgumentOutOfRangeException("OutlineColor", "OutlineColor must be Gray, RGB or CMYK.");
                }

                double[] val = value.Components;

                AnnotationDictionary["/XFPDF:OC"] = new PdfCosArray(val);
                RebuildAppearance();
            }
        }

        // Gets or sets is annotation should be displayed open when page is opened.
        public bool Open
        {
            get
            {
                // A missing /Open entry reads as closed (false).
                return AnnotationDictionary.GetKeyValueAsBool("/Open", false);
            }
            set
            {
                // An explicit boolean entry is written even for false.
                AnnotationDictionary[PdfNames.Open] = new PdfCosBoolean(value);
            }
        }

        // Gets or sets the normal appearance of the annotation.
        public override PdfAnnotationAppearance NormalAppearance
        {
            get
            {
                return appearance;
            }
            set
            {
                // Assigning the same instance again does nothing. A new appearance is wrapped in a
                // fresh /AP dictionary that holds only /N, and isStandardAppearance is cleared.
                if (!ReferenceEquals(appearance, value))
                {
                    appearance = value;
                    if (appearance != null)
                    {
                        PdfCosDictionary appearanceD = new PdfCosDictionary
                        {
                            [PdfNames.N] = appearance.ContentStreamContainer
                        };

                        AnnotationDictionary[PdfNames.AP] = appearanceD;
                        isStandardAppearance = false;
                        // The visual rectangle takes the appearance's width and height. /Rect is
                        // rewritten from it only when the annotation belongs to a page, because
                        // converting to page coordinates needs that page.
                        PdfVisualRectangle visualRect = VisualRectangle;
                        if (visualRect != null)
                        {
                            visualRect.Width = appearance.Width;
                            visualRect.Height = appearance.Height;
                            if (page != null)
                            {
                                PdfStandardRectangle stdRect = PdfPageHelper.VisualToPageRectangle(visualRect, page);
                                AnnotationDictionary[PdfNames.Rect] = stdRect.MediaBoxArray;
                            }
                        }
                    }
                    else
                    {
                        // Null drops /AP entirely, and the cached appearance field is null as
                        // well.
                        AnnotationDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }

        // Gets or sets the location of the annotation.
        public PdfPoint Location
        {
            get
            {
                // The location is the top-left corner of the visual rectangle, or null when there
                // is no rectangle.
                return VisualRectangle == null ? null : new PdfPoint(VisualRectangle.Left, VisualRectangle.Top);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Location");
                }
                // The write goes through base.VisualRectangle because this class's override
                // throws. The size is fixed at 20 by 20 to match the icon BBox.
                base.VisualRectangle = new PdfVisualRectangle(value.X, value.Y, 20d, 20d);
            }
        }

        // Gets or sets the visual rectangle value of the annotation.
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            set
            {
                // Refusing free sizing keeps callers on Location, which always uses the 20 by 20
                // icon size.
                throw new InvalidOperationException("VisualRectangle property cannot be set for text annotations, use the Location property instead.");
            }
        }

        // Internal methods.

        // Creates the appearance stream of the annotation.
        internal override void RebuildAppearance()
        {
            // Builds a Form XObject whose resources are ProcSet [/PDF] plus an optional ExtGState.
            // Colors and the icon fragment are then written into its stream.
            PdfCosStream appearanceStream = new PdfCosStream();
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1d);
            PdfCosArray procSetArray = new PdfCosArray();
            procSetArray.Add(PdfNames.PDF);
            PdfCosDictionary contentResource = new PdfCosDictionary
            {
                [PdfNames.ProcSet] = procSetArray
            };

            // Transparency.
            string opacityContent = "";
            // An opacity in the range [0, 1) adds an ExtGState named /Opacity that sets both
            // stroking (CA) and non-stroking (ca) alpha, and the stream starts with "/Opacity gs".
            // At exactly 1, or outside the range, no transparency is written.
            if (Opacity < 1d && Opacity >= 0d)
            {
                // Resources.
                PdfCosDictionaryContainer opacityRCont = new PdfCosDictionaryContainer
                {
                    [PdfNames.Type] = PdfNames.ExtGState,
                    [PdfNames.CA] = new PdfCosNumber(Opacity),
                    [PdfNames.ca] = new PdfCosNumber(Opacity)
                };
                PdfCosDictionary opacityR = new PdfCosDictionary
                {
                    ["/Opacity"] = opacityRCont
                };

                contentResource[PdfNames.ExtGState] = opacityR;

                // Content.
                opacityContent = "/Opacity gs\r\n";
            }
            appearanceStream[PdfNames.Resources] = contentResource;

            // BBox is fixed at 0 0 20 20, the coordinate space every icon fragment is drawn in.
            double[] rectValue = new double[] { 0d, 0d, 20d, 20d };
            appearanceStream[PdfNames.BBox] = new PdfCosArray(rectValue);

            appearanceStream.InternalStream = new PdfBlockStream();
            // opacityContent is empty when no transparency applies, so this write then adds
            // nothing.
            PdfTokenWriter.Write(appearanceStream.InternalStream, opacityContent);
            // Colors.
            int res = OutlineColor.GetComponents(doubleBuffer, 0);
            // GetComponents fills doubleBuffer, and its return value is passed on as the component
            // count. The outline color is written with the flag true and the interior color with
            // false, both ahead of the icon, so its painting operators use them.
            PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, res, true);
            // With no interior color only the outline color is set, and fills use the graphics
            // state's initial color (black in the PDF model).
            if (InteriorColor != null)
            {
                res = InteriorColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, res, false);
            }
            // The icon is matched by exact, case-sensitive name, and Comment and Comments share
            // one fragment. An unmatched name writes no shape, leaving only the opacity and color
            // operators.
            string iconName = IconName;
            if (iconName == "Check")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, checkIconContent);
            }
            else if (iconName == "Circle")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, circleIconContent);
            }
            else if (iconName == "Comment" || iconName == "Comments")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, commentIconContent);
            }
            else if (iconName == "Cross")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, crossIconContent);
            }
            else if (iconName == "Help")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, helpIconContent);
            }
            else if (iconName == "Insert")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, insertIconContent);
            }
            else if (iconName == "Key")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, keyIconContent);
            }
            else if (iconName == "NewParagraph")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, newParagraphIconContent);
            }
            else if (iconName == "Note")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, noteIconContent);
            }
            else if (iconName == "Paragraph")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, paragraphIconContent);
            }
            else if (iconName == "RightArrow")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, rightArrowIconContent);
            }
            else if (iconName == "RightPointer")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, rightPointerIconContent);
            }
            else if (iconName == "Star")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, starIconContent);
            }
            else if (iconName == "UpArrow")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, upArrowIconContent);
            }
            else if (iconName == "UpLeftArrow")
            {
                PdfTokenWriter.Write(appearanceStream.InternalStream, upLeftArrowIconContent);
            }
            // The stream is Flate-compressed and given /Filter /FlateDecode, so readers know to
            // decode it.
            appearanceStream.InternalStream = PdfStreamFilters.Compress(appearanceStream.InternalStream);
            appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appD = new PdfCosDictionary
            {
                [PdfNames.N] = appearanceStream
            };
            // Writing /AP here overwrites any custom NormalAppearance set earlier. Every setter
            // that calls RebuildAppearance therefore discards a custom appearance.
            AnnotationDictionary[PdfNames.AP] = appD;
            // The cached appearance wraps the new stream, which makes NormalAppearance return the
            // generated appearance.
            appearance = new PdfAnnotationAppearance(appearanceStream);
        }
    }
}
