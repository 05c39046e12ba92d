/*
 * Places a layout object from 43 bound values: rotation, size, scale factors, anchors, border and
 * signature data. The results are written into the transform objects held by the
 * ConvertorParameter's TransformGroupData. Resize, rotation, corner offset, border offset, center
 * offset, shear and anchor translation each go to their own transform, so the caller's transforms
 * change in place and the parameter itself is returned. Anchor positions are worked out on a scale
 * where 1 is the far edge, and they are multiplied by the x and y scale factors only at the end.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows;
using NovaPDFComponent.LayoutComponentNamespace;

using Convertors = NovaPDFComponent.LayoutComponentNamespace.Convertors;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Windows.Controls;

namespace LayoutEditor
{
    public class TransformGroupComponents
    {
        public static object GenerateTransform(object[] values, object parameter)
        {
            object result = parameter;

            //The first value in ConverterValues is the Rotation value
            double rotation = Convert.ToDouble(values[0]);

            //used for binding changes
            double width = Convert.ToDouble(values[1]);
            double height = Convert.ToDouble(values[2]);
            double objectOriginalWidth = Convert.ToDouble(values[3]);
            double objectOriginalHeight = Convert.ToDouble(values[4]);
            double xScaleFactor = Convert.ToDouble(values[5]);
            double yScaleFactor = Convert.ToDouble(values[6]);
            double pageSizeFactor = Convert.ToDouble(values[7]);
            double unitToDisplayFactor = Convert.ToDouble(values[8]);
            MeasurementUnit unit = (MeasurementUnit)((NovaPDFUtils.NovaUtil.ComboData)values[9]).Index;

            //used for location changes
            bool usesLeftAnchor = Convert.ToBoolean(values[10]);
            bool hasLeftAnchor = Convert.ToBoolean(values[11]);
            double leftAnchor = Convert.ToDouble(values[12]);
            bool usesRightAnchor = Convert.ToBoolean(values[13]);
            bool hasRightAnchor = Convert.ToBoolean(values[14]);
            double rightAnchor = Convert.ToDouble(values[15]);
            bool usesUpAnchor = Convert.ToBoolean(values[16]);
            bool hasUpAnchor = Convert.ToBoolean(values[17]);
            double upAnchor = Convert.ToDouble(values[18]);
            bool usesDownAnchor = Convert.ToBoolean(values[19]);
            bool hasDownAnchor = Convert.ToBoolean(values[20]);
            double downAnchor = Convert.ToDouble(values[21]);
            bool usesHorizontalAnchor = Convert.ToBoolean(values[22]);
            bool hasHorizontalAnchor = Convert.ToBoolean(values[23]);
            double horizontalAnchor = Convert.ToDouble(values[24]);
            bool usesVerticalAnchor = Convert.ToBoolean(values[25]);
            bool hasVerticalAnchor = Convert.ToBoolean(values[26]);
            double verticalAnchor = Convert.ToDouble(values[27]);

            //used for the concrete object converter
            Convert.ToBoolean(values[28]);
            double scaleX = Convert.ToDouble(values[29]);
            double scaleY = Convert.ToDouble(values[30]);
            HorizontalAnchorType horizontalAnchorType = (HorizontalAnchorType)values[31];
            VerticalAnchorType verticalAnchorType = (VerticalAnchorType)values[32];
            bool hasBorder = (bool)values[33];
            BorderPosition borderPosition = (BorderPosition)(((NovaPDFUtils.NovaUtil.ComboData)values[34]).Index);
            double borderWidth = Convert.ToDouble(values[35]);
            Convert.ToDouble(values[36]);
            Convert.ToDouble(values[37]);
            bool isLayoutSignature = Convert.ToBoolean(values[38]);
            double shearScaleX = Convert.ToDouble(values[39]);
            double shearScaleY = Convert.ToDouble(values[40]);
            double layoutWidth = Convert.ToDouble(values[41]);
            double layoutHeight = Convert.ToDouble(values[42]);            

            // Only the Object target is resized, by the ratio of current to original size: a width
            // of 200 over an original of 100 gives ScaleX 2. An original size of 0 gives infinity
            // or NaN.
            if ((parameter as ConvertorParameter).Target == UserControlType.Object)
            {
                ScaleTransform resizeTransform = (parameter as ConvertorParameter).TransformGroupData.ResizeTransformView;
                resizeTransform.ScaleX = width / objectOriginalWidth;
                resizeTransform.ScaleY = height / objectOriginalHeight;
            }
            
            //Render the rotation 
            RotateTransform rotateTransform = (parameter as ConvertorParameter).TransformGroupData.RotateTransformView;
            // WPF turns positive angles clockwise on screen, so the stored rotation is negated to
            // turn the other way.
            rotateTransform.Angle = (-rotation);

            //Render the border
            TranslateTransform translateToCornerTransform = (parameter as ConvertorParameter).TransformGroupData.TranslateToCornerTransformView;
            // Shifts by half the scaled size: a width of 100 with xScaleFactor 2 gives X = -100.
            translateToCornerTransform.X = -width / 2 * xScaleFactor;
            translateToCornerTransform.Y = -height / 2 * yScaleFactor;
            if ((parameter as ConvertorParameter).Target == UserControlType.Border)
            {
                // Only the Border target with a border gets an extra shift. The inner position
                // moves by borderWidth / 1000 converted to DIP, which is twice the outer shift of
                // borderWidth / 2000. Any other position adds nothing.
                if (hasBorder)
                {
                    if (borderPosition == BorderPosition.InnerPosition)
                    {
                        translateToCornerTransform.X -= Convertors.MillimetersToDIP(borderWidth / 1000);
                        translateToCornerTransform.Y -= Convertors.MillimetersToDIP(borderWidth / 1000);
                    }
                    else
                        if (borderPosition == BorderPosition.OuterPosition)
                        {
                            translateToCornerTransform.X -= Convertors.MillimetersToDIP(borderWidth / 2000);
                            translateToCornerTransform.Y -= Convertors.MillimetersToDIP(borderWidth / 2000);
                        }
                }
            }

            //Render the unit selection
            TranslateTransform unitTransform = (parameter as ConvertorParameter).TransformGroupData.MoveCenterTransformView;
            // The center offset moves only along Y, by one yScaleFactor, and is reset on every
            // call.
            unitTransform.X = 0;
            unitTransform.Y = yScaleFactor;

            ScaleTransform shearTransform = (parameter as ConvertorParameter).TransformGroupData.VisualInteractionSkewingView;
            // The shear scale is written only for layout signatures on targets other than Control;
            // otherwise the transform keeps the values it already had.
            if (isLayoutSignature && (parameter as ConvertorParameter).Target != UserControlType.Control)
            {
                shearTransform.ScaleX = layoutWidth * shearScaleX;
                shearTransform.ScaleY = layoutHeight * shearScaleY;
            }
            
            double locationX = 0;
            double locationY = 0;
            double locationWidth = 0;
            double locationHeight = 0;

            // The object's size on the location scale. For example, scaleX 50 with xScaleFactor
            // 500, shearScaleX 1 and layoutWidth 1 gives 0.1.
            locationWidth = scaleX / xScaleFactor * shearScaleX * layoutWidth;
            locationHeight = scaleY / yScaleFactor * shearScaleY * layoutHeight;

            // When both left and right anchors are in use, horizontalAnchorType Left or Right
            // measures from the left edge and any other type from the right. locationX is the
            // object's center: with a width of 0.2 and an anchor offset of 0.1, the left formula
            // gives 0.2 and the right one gives 1 - 0.1 - 0.1 = 0.8. With no horizontal edge
            // anchor in use, locationX stays 0.
            if (usesLeftAnchor && usesRightAnchor != false)
            {
                if (horizontalAnchorType == HorizontalAnchorType.Left || horizontalAnchorType == HorizontalAnchorType.Right)
                    locationX = locationWidth / 2 + Convertors.GetAnchorValue(hasLeftAnchor, leftAnchor, pageSizeFactor, unit);
                else locationX = 1 - locationWidth / 2 - Convertors.GetAnchorValue(hasRightAnchor, rightAnchor, pageSizeFactor, unit);

            }
            else if (usesLeftAnchor)
                locationX = locationWidth / 2 + Convertors.GetAnchorValue(hasLeftAnchor, leftAnchor, pageSizeFactor, unit);
            else if (usesRightAnchor)
                locationX = 1 - locationWidth / 2 - Convertors.GetAnchorValue(hasRightAnchor, rightAnchor, pageSizeFactor, unit);

            // The same choice is made vertically, with 1 at the up end: an up anchor puts the
            // center at 1 - height/2 - offset and a down anchor at height/2 + offset. Vertical
            // offsets use unitToDisplayFactor, while horizontal ones use pageSizeFactor.
            if (usesUpAnchor && usesDownAnchor != false)
            {
                if (verticalAnchorType == VerticalAnchorType.Top || verticalAnchorType == VerticalAnchorType.Bottom)
                    locationY = 1 - locationHeight / 2 - Convertors.GetAnchorValue(hasUpAnchor, upAnchor, unitToDisplayFactor, unit);
                else locationY = locationHeight / 2 + Convertors.GetAnchorValue(hasDownAnchor, downAnchor, unitToDisplayFactor, unit);
            }
            else if (usesUpAnchor)
                locationY = 1 - locationHeight / 2 - Convertors.GetAnchorValue(hasUpAnchor, upAnchor, unitToDisplayFactor, unit);
            else if (usesDownAnchor)
                locationY = locationHeight / 2 + Convertors.GetAnchorValue(hasDownAnchor, downAnchor, unitToDisplayFactor, unit);

            //centering the object on the page

            if (usesHorizontalAnchor)
                locationY = .5 + Convertors.GetAnchorValue(hasHorizontalAnchor, horizontalAnchor, unitToDisplayFactor, unit);

            // Like the horizontal-anchor step just above, which overwrites locationY, this runs
            // after the edge anchors. It replaces locationX with .5 plus the vertical anchor
            // offset, so centering wins over edge anchors.
            if (usesVerticalAnchor)
                locationX = .5 + Convertors.GetAnchorValue(hasVerticalAnchor, verticalAnchor, pageSizeFactor, unit);

            // Only here are positions scaled to display size: a locationX of 0.8 with xScaleFactor
            // 500 gives X = 400.
            TranslateTransform moveToAnchorsTransform = (parameter as ConvertorParameter).TransformGroupData.TranslateToAnchorsTransformView;
            moveToAnchorsTransform.X = locationX * xScaleFactor;
            moveToAnchorsTransform.Y = locationY * yScaleFactor;

            return result;
        }
    }
}
