/*
 * Static helpers turn mouse drags on the editor canvas into changes to a LayoutComponent's anchor
 * offsets, size, rotation and stretching factors. Translate and Rotate take cursor positions.
 * Scale takes a handle code in senderName plus a drag delta, and branches on AllowStretchingView:
 * it either stretches the space between anchors or resizes the component itself. Page-unit deltas
 * become anchor values through Convertors.GetConvertedAnchorValue, using the anchor's percent
 * flag, UnitView and the form width or height. Convertors.GetAnchorValue reads them back as page
 * fractions in the 0..1 range. GetObjectPosition rebuilds the component's center from those
 * fractions, and Rotate uses that center as its pivot.
 */
namespace LayoutEditor
{
    using NovaPDFComponent.LayoutComponentNamespace;
    using System;
    using System.Windows;

    /// <summary>
    /// Every method is static and works only on the LayoutComponent and the values passed in. Scale
    /// also reads the static Workspace._boundingRectangle.
    /// </summary>
    internal class Utils
    {
        /// <summary>
        /// Moves the component without resizing it by shifting each enabled anchor by the drag
        /// delta. Offsets counted from the left and from the horizontal center grow with xValue,
        /// and the right offset shrinks. The top offset grows with yValue, while the bottom and
        /// vertical-center offsets shrink. This matches GetObjectPosition, where vertical positions
        /// count upward from the page bottom. Example: a drag of 10 right and 10 down with left and
        /// top anchors set adds the converted 10 to both; a right anchor would lose it instead.
        /// </summary>
        public static void UpdateAnchorsValues(LayoutComponent _layoutComponent, double xValue, double yValue)
        {
            // Each anchor is handled on its own. With both left and right set, left gains what
            // right loses, so the gap between them keeps its width.
            if (_layoutComponent.LeftAnchorCheckView)
            {
                _layoutComponent.LeftAnchorValueView += Convertors.GetConvertedAnchorValue(xValue, _layoutComponent.LeftAnchorPercentView, (MeasurementUnit) _layoutComponent.UnitView.Index, _layoutComponent.FormWidthView);
            }
            if (_layoutComponent.RightAnchorCheckView)
            {
                _layoutComponent.RightAnchorValueView -= Convertors.GetConvertedAnchorValue(xValue, _layoutComponent.RightAnchorPercentView, (MeasurementUnit) _layoutComponent.UnitView.Index, _layoutComponent.FormWidthView);
            }
            if (_layoutComponent.TopAnchorCheckView)
            {
                _layoutComponent.TopAnchorValueView += Convertors.GetConvertedAnchorValue(yValue, _layoutComponent.TopAnchorPercentView, (MeasurementUnit) _layoutComponent.UnitView.Index, _layoutComponent.FormHeightView);
            }
            if (_layoutComponent.BottomAnchorCheckView)
            {
                _layoutComponent.BottomAnchorValueView -= Convertors.GetConvertedAnchorValue(yValue, _layoutComponent.BottomAnchorPercentView, (MeasurementUnit) _layoutComponent.UnitView.Index, _layoutComponent.FormHeightView);
            }
            // The vertical-center offset is subtracted like the bottom one because
            // GetObjectPosition adds it to 0.5 in bottom-up coordinates. A positive yValue must
            // therefore lower it.
            if (_layoutComponent.VerticalAnchorCheckView)
            {
                _layoutComponent.VerticalAnchorValueView -= Convertors.GetConvertedAnchorValue(yValue, _layoutComponent.VerticalAnchorPercentView, (MeasurementUnit) _layoutComponent.UnitView.Index, _layoutComponent.FormHeightView);
            }
            if (_layoutComponent.HorizontalAnchorCheckView)
            {
                _layoutComponent.HorizontalAnchorValueView += Convertors.GetConvertedAnchorValue(xValue, _layoutComponent.HorizontalAnchorPercentView, (MeasurementUnit) _layoutComponent.UnitView.Index, _layoutComponent.FormWidthView);
            }
        }

        /// <summary>
        /// Applies one drag step of a resize handle. senderName is compared against eight handle
        /// codes: edges cr, cl, tc, bc and corners tr, tl, br, bl. With AllowStretchingView set,
        /// only anchor offsets and the X/Y stretching factors change. Otherwise WidthView and
        /// HeightView, which are page fractions, change, and the anchors are shifted to follow the
        /// new size, taking rotation into account. deltaX and deltaY are in page units and are
        /// divided by pageWidth or pageHeight wherever a page fraction is needed.
        /// </summary>
        public static void Scale(LayoutComponent layoutComponent, string senderName, double deltaX, double deltaY, double pageWidth, double pageHeight, Workspace workspace)
        {
            if (layoutComponent.AllowStretchingView)
            {
                // Each handle code is mapped once to a flag. In the checks below, each corner flag
                // also counts as both of its adjoining edges.
                bool isRight = senderName == "cr";
                bool isLeft = senderName == "cl";
                bool isTop = senderName == "tc";
                bool isBottom = senderName == "bc";
                bool isTopRight = senderName == "tr";
                bool isTopLeft = senderName == "tl";
                bool isBottomRight = senderName == "br";
                bool isBottomLeft = senderName == "bl";
                double scaleDeltaX = deltaX;
                double scaleDeltaY = deltaY;
                double verticalAnchorIncrementation = 0.0;
                double horizontalAnchorIncrementation = 0.0;
                // A center-anchored component grows on both sides, so its center moves by half the
                // drag. Example: a right handle dragged 20 shifts the horizontal offset by the
                // converted 10. Top and bottom handles leave the horizontal center alone, and left
                // and right handles leave the vertical one. The increments are kept so this step
                // can be undone further down.
                if (layoutComponent.HorizontalAnchorCheckView && (!isTop && !isBottom))
                {
                    horizontalAnchorIncrementation = Convertors.GetConvertedAnchorValue(scaleDeltaX / 2.0, layoutComponent.HorizontalAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                    layoutComponent.HorizontalAnchorValueView += horizontalAnchorIncrementation;
                }
                if (layoutComponent.VerticalAnchorCheckView && (!isLeft && !isRight))
                {
                    verticalAnchorIncrementation = Convertors.GetConvertedAnchorValue(scaleDeltaY / 2.0, layoutComponent.VerticalAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                    layoutComponent.VerticalAnchorValueView += verticalAnchorIncrementation;
                }
                // Each side increment is computed for the handles on that side even when its
                // anchor is unchecked. It is added to the anchor value only when the anchor is
                // checked. The rollback below checks the same flag, so an unchecked anchor is
                // never touched.
                double rightAnchorIncrement = 0.0;
                double leftAnchorIncrement = 0.0;
                double topAnchorIncrementation = 0.0;
                double bottomAnchorIncrementation = 0.0;
                // Right-side handles shrink the right margin by the converted deltaX, hence the
                // negated value. Left-side handles grow the left margin by the same conversion.
                if ((isRight || isTopRight) || isBottomRight)
                {
                    rightAnchorIncrement = -Convertors.GetConvertedAnchorValue(scaleDeltaX, layoutComponent.RightAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                    if (layoutComponent.RightAnchorCheckView)
                    {
                        layoutComponent.RightAnchorValueView += rightAnchorIncrement;
                    }
                }
                if ((isLeft || isTopLeft) || isBottomLeft)
                {
                    leftAnchorIncrement = Convertors.GetConvertedAnchorValue(scaleDeltaX, layoutComponent.LeftAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                    if (layoutComponent.LeftAnchorCheckView)
                    {
                        layoutComponent.LeftAnchorValueView += leftAnchorIncrement;
                    }
                }
                // Top-side handles lower the top offset by the converted deltaY, and bottom-side
                // handles raise the bottom offset by it. This follows the same sign pattern as the
                // left/right pair.
                if ((isTop || isTopLeft) || isTopRight)
                {
                    topAnchorIncrementation = -Convertors.GetConvertedAnchorValue(scaleDeltaY, layoutComponent.TopAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                    if (layoutComponent.TopAnchorCheckView)
                    {
                        layoutComponent.TopAnchorValueView += topAnchorIncrementation;
                    }
                }
                if ((isBottom || isBottomLeft) || isBottomRight)
                {
                    bottomAnchorIncrementation = Convertors.GetConvertedAnchorValue(scaleDeltaY, layoutComponent.BottomAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                    if (layoutComponent.BottomAnchorCheckView)
                    {
                        layoutComponent.BottomAnchorValueView += bottomAnchorIncrementation;
                    }
                }
                // xScale and yScale become the fraction of the page width or height lying outside
                // the component, so 1 - xScale is the share the component occupies. With both side
                // anchors set, that is the sum of the two offsets read back by GetAnchorValue.
                // With one side anchor or the center anchor, it comes from the Workspace bounding
                // rectangle plus or minus the drag. With no anchor on an axis, the scale stays
                // 0.0.
                double xScale = 0.0;
                double yScale = 0.0;
                if (layoutComponent.LeftAnchorCheckView && layoutComponent.RightAnchorCheckView)
                {
                    xScale = Convertors.GetAnchorValue(layoutComponent.LeftAnchorPercentView, layoutComponent.LeftAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index) + Convertors.GetAnchorValue(layoutComponent.RightAnchorPercentView, layoutComponent.RightAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
                }
                else if (layoutComponent.LeftAnchorCheckView || layoutComponent.RightAnchorCheckView)
                {
                    if ((isLeft || isTopLeft) || isBottomLeft)
                    {
                        // For left-side handles, a positive deltaX moves the left edge right and
                        // narrows the box, so it is subtracted; right-side handles add it.
                        // Example: box width 200, page 800, and a right-handle deltaX of 40 give 1
                        // - 240/800 = 0.7.
                        xScale = 1.0 - ((Workspace._boundingRectangle.Width - scaleDeltaX) / pageWidth);
                    }
                    else if ((isRight || isTopRight) || isBottomRight)
                    {
                        xScale = 1.0 - ((Workspace._boundingRectangle.Width + scaleDeltaX) / pageWidth);
                    }
                }
                else if (layoutComponent.HorizontalAnchorCheckView)
                {
                    // A component anchored only to the horizontal center uses the same
                    // bounding-width formula as one with a single side anchor.
                    if ((isLeft || isTopLeft) || isBottomLeft)
                    {
                        xScale = 1.0 - ((Workspace._boundingRectangle.Width - scaleDeltaX) / pageWidth);
                    }
                    else if ((isRight || isTopRight) || isBottomRight)
                    {
                        xScale = 1.0 - ((Workspace._boundingRectangle.Width + scaleDeltaX) / pageWidth);
                    }
                }
                // The vertical pair mirrors the horizontal one. When both top and bottom anchors
                // are set, their offsets are summed. A single top, bottom or center anchor uses
                // the bounding height instead; top-side handles add deltaY and bottom-side handles
                // subtract it.
                if (layoutComponent.TopAnchorCheckView && layoutComponent.BottomAnchorCheckView)
                {
                    yScale = Convertors.GetAnchorValue(layoutComponent.TopAnchorPercentView, layoutComponent.TopAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index) + Convertors.GetAnchorValue(layoutComponent.BottomAnchorPercentView, layoutComponent.BottomAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
                }
                else if ((layoutComponent.TopAnchorCheckView || layoutComponent.BottomAnchorCheckView) || layoutComponent.VerticalAnchorCheckView)
                {
                    if ((isTop || isTopLeft) || isTopRight)
                    {
                        yScale = 1.0 - ((Workspace._boundingRectangle.Height + scaleDeltaY) / pageHeight);
                    }
                    else if ((isBottom || isBottomLeft) || isBottomRight)
                    {
                        yScale = 1.0 - ((Workspace._boundingRectangle.Height - scaleDeltaY) / pageHeight);
                    }
                }
                // The stretch is accepted only while the component still occupies a positive share
                // of both axes. Each factor is the new occupied fraction divided by
                // TempInitialBoundingRectangleWidth or Height over the page size. Example: page
                // 600, stored width 200 (1/3), and left plus right offsets of 0.5 give
                // XStretchingView = 0.5 / (1/3) = 1.5. Edge handles update only the factor of
                // their own axis.
                if ((xScale < 1.0) && (yScale < 1.0))
                {
                    if ((!isTop && !isBottom))
                    {
                        layoutComponent.XStretchingView = (1.0 - xScale) / (layoutComponent.TempInitialBoundingRectangleWidth / pageWidth);
                    }
                    if ((!isLeft && !isRight))
                    {
                        layoutComponent.YStretchingView = (1.0 - yScale) / (layoutComponent.TempInitialBoundingRectangleHeight / pageHeight);
                    }
                }
                else
                {
                    // A scale of 1 or more means the margins meet or cross. Every increment
                    // applied above is then subtracted again, leaving the anchors as they were
                    // before this call, and the stretching factors stay unchanged.
                    if ((layoutComponent.HorizontalAnchorCheckView && (horizontalAnchorIncrementation != 0.0)))
                    {
                        layoutComponent.HorizontalAnchorValueView -= horizontalAnchorIncrementation;
                    }
                    if ((layoutComponent.VerticalAnchorCheckView && (verticalAnchorIncrementation != 0.0)))
                    {
                        layoutComponent.VerticalAnchorValueView -= verticalAnchorIncrementation;
                    }
                    if ((layoutComponent.LeftAnchorCheckView && (leftAnchorIncrement != 0.0)))
                    {
                        layoutComponent.LeftAnchorValueView -= leftAnchorIncrement;
                    }
                    if ((layoutComponent.RightAnchorCheckView && (rightAnchorIncrement != 0.0)))
                    {
                        layoutComponent.RightAnchorValueView -= rightAnchorIncrement;
                    }
                    if ((layoutComponent.TopAnchorCheckView && (topAnchorIncrementation != 0.0)))
                    {
                        layoutComponent.TopAnchorValueView -= topAnchorIncrementation;
                    }
                    if ((layoutComponent.BottomAnchorCheckView && (bottomAnchorIncrementation != 0.0)))
                    {
                        layoutComponent.BottomAnchorValueView -= bottomAnchorIncrementation;
                    }
                }
            }
            else
            {
                // In the resizing branch, a 40-unit drag on an 800-wide page changes WidthView by
                // 0.05. aspectRatio comes from the original width and height, not the current
                // ones, so a locked resize snaps back to those original proportions.
                double aspectRatio = layoutComponent.OriginalWidthView / layoutComponent.OriginalHeightView;
                bool aspectRatioUpdate = false;
                // The drag vector is re-expressed in the component's own axes. Its length is kept
                // and its angle is reduced by the rotation, so rotatedDeltaX changes the width and
                // rotatedDeltaY the height. Example: rotation 90°, deltaX 10 and deltaY 0 give an
                // angle of 0 - π/2, raised to 3π/2. That yields rotatedDeltaX ≈ 0 and
                // rotatedDeltaY = -10.
                double vectorLength = Math.Sqrt(Math.Pow(deltaX, 2.0) + Math.Pow(deltaY, 2.0));
                double mouseVectorOldAngle = Math.Atan2(deltaY, deltaX);
                double rotationAngle = (Math.PI * layoutComponent.RotationView) / 180.0;
                double vectorAngleDiff = mouseVectorOldAngle - rotationAngle;
                // Adding 2π keeps the difference within [0, 2π). The cosine and sine below are the
                // same either way.
                if (vectorAngleDiff < 0.0)
                {
                    vectorAngleDiff += 2.0 * Math.PI;
                }
                double rotatedDeltaX = 0.0;
                double rotatedDeltaY = 0.0;
                rotatedDeltaX = Math.Cos(vectorAngleDiff) * vectorLength;
                rotatedDeltaY = Math.Sin(vectorAngleDiff) * vectorLength;
                // Dragging an edge handle clears AspectRatioView on the component itself, so the
                // lock stays off for later calls as well. Corner handles leave the lock as it is.
                if (layoutComponent.AspectRatioView)
                {
                    if ((((senderName == "cr") || (senderName == "cl")) || (senderName == "tc")) || (senderName == "bc"))
                    {
                        layoutComponent.AspectRatioView = false;
                    }
                }
                bool isRightDragger = senderName == "cr";
                bool isLeftDragger = senderName == "cl";
                bool isTopDragger = senderName == "tc";
                bool isBottomDragger = senderName == "bc";
                bool isTopRightDragger = senderName == "tr";
                bool isTopLeftDragger = senderName == "tl";
                bool isBottomRightDragger = senderName == "br";
                bool isBottomLeftDragger = senderName == "bl";
                // These rotation quadrants select the anchor formulas below. They expect
                // RotationView within [0, 360], which Rotate keeps it in. The fourth range
                // includes 360 itself, and a value outside the range sets none of the flags.
                bool FirstQuarterOrientation = (layoutComponent.RotationView >= 0.0) && (layoutComponent.RotationView < 90.0);
                bool SecondQuarterOrientation = (layoutComponent.RotationView >= 90.0) && (layoutComponent.RotationView < 180.0);
                bool ThirdQuarterOrientation = (layoutComponent.RotationView >= 180.0) && (layoutComponent.RotationView < 270.0);
                bool FourthQuarterOrientation = (layoutComponent.RotationView >= 270.0) && (layoutComponent.RotationView <= 360.0);
                // updateActionValid turns false as soon as a size step would make WidthView or
                // HeightView zero or negative. Later size branches and the side-anchor block at
                // the end then do nothing, but the center-anchor shifts still run. A corner whose
                // width step succeeded keeps that width even if its height step is then refused.
                bool updateActionValid = true;
                bool isWidthDesideredUpdated = true;
                bool isHeightDesideredUpdated = true;
                // Right-side handles add the local x change to WidthView. Under the aspect lock,
                // HeightView is recomputed from the new width, and rotatedDeltaY is rewritten as
                // the resulting height change in page units. This way the center and anchor math
                // below uses the height that actually changed. aspectRatioUpdate then stops the
                // height branches from applying the drag a second time.
                if ((isRightDragger || isTopRightDragger) || isBottomRightDragger)
                {
                    if (updateActionValid)
                    {
                        // The new width must stay above zero. A drag that would reach or pass zero
                        // invalidates the whole step rather than being clamped.
                        if ((layoutComponent.WidthView + (rotatedDeltaX / pageWidth)) > 0.0)
                        {
                            isWidthDesideredUpdated = true;
                            layoutComponent.WidthView += rotatedDeltaX / pageWidth;
                            if (layoutComponent.AspectRatioView && !aspectRatioUpdate)
                            {
                                isHeightDesideredUpdated = true;
                                double tempHeight = layoutComponent.HeightView;
                                layoutComponent.HeightView = layoutComponent.WidthView / aspectRatio;
                                // Example: aspectRatio 2 and WidthView going from 0.50 to 0.55 set
                                // HeightView to 0.275 from 0.25. On a page 1000 high,
                                // rotatedDeltaY becomes 25.
                                rotatedDeltaY = (layoutComponent.HeightView - tempHeight) * pageHeight;
                                aspectRatioUpdate = true;
                            }
                        }
                        else
                        {
                            updateActionValid = false;
                        }
                    }
                }
                // Left-side handles mirror the right side: a positive local x change narrows the
                // component, so it is subtracted. The same positivity check and aspect handling
                // apply.
                if ((isLeftDragger || isTopLeftDragger) || isBottomLeftDragger)
                {
                    if (updateActionValid)
                    {
                        if ((layoutComponent.WidthView - (rotatedDeltaX / pageWidth)) > 0.0)
                        {
                            isWidthDesideredUpdated = true;
                            layoutComponent.WidthView -= rotatedDeltaX / pageWidth;
                            if (layoutComponent.AspectRatioView && !aspectRatioUpdate)
                            {
                                isHeightDesideredUpdated = true;
                                double tempHeight = layoutComponent.HeightView;
                                layoutComponent.HeightView = layoutComponent.WidthView / aspectRatio;
                                rotatedDeltaY = (layoutComponent.HeightView - tempHeight) * pageHeight;
                                aspectRatioUpdate = true;
                            }
                        }
                        else
                        {
                            updateActionValid = false;
                        }
                    }
                }
                // Top-side handles add the local y change to HeightView, unless a width branch has
                // already set the height under the aspect lock. Under the lock, a height change
                // here makes WidthView follow, and rotatedDeltaX is rewritten as that width
                // change.
                if ((isTopDragger || isTopLeftDragger) || isTopRightDragger)
                {
                    if (updateActionValid)
                    {
                        if (!(layoutComponent.AspectRatioView && aspectRatioUpdate))
                        {
                            if ((layoutComponent.HeightView + (rotatedDeltaY / pageHeight)) > 0.0)
                            {
                                isHeightDesideredUpdated = true;
                                layoutComponent.HeightView += rotatedDeltaY / pageHeight;
                                if (layoutComponent.AspectRatioView && !aspectRatioUpdate)
                                {
                                    isWidthDesideredUpdated = true;
                                    double tempWidth = layoutComponent.WidthView;
                                    layoutComponent.WidthView = layoutComponent.HeightView * aspectRatio;
                                    rotatedDeltaX = (layoutComponent.WidthView - tempWidth) * pageWidth;
                                    aspectRatioUpdate = true;
                                }
                            }
                            else
                            {
                                updateActionValid = false;
                            }
                        }
                    }
                }
                // Bottom-side handles subtract the local y change, mirroring the top branch with
                // the same skip and positivity rules.
                if ((isBottomDragger || isBottomLeftDragger) || isBottomRightDragger)
                {
                    if (updateActionValid)
                    {
                        if (!(layoutComponent.AspectRatioView && aspectRatioUpdate))
                        {
                            if ((layoutComponent.HeightView - (rotatedDeltaY / pageHeight)) > 0.0)
                            {
                                isHeightDesideredUpdated = true;
                                layoutComponent.HeightView -= rotatedDeltaY / pageHeight;
                                if (layoutComponent.AspectRatioView && !aspectRatioUpdate)
                                {
                                    isWidthDesideredUpdated = true;
                                    double tempWidth = layoutComponent.WidthView;
                                    layoutComponent.WidthView = layoutComponent.HeightView * aspectRatio;
                                    rotatedDeltaX = (layoutComponent.WidthView - tempWidth) * pageWidth;
                                    aspectRatioUpdate = true;
                                }
                            }
                            else
                            {
                                updateActionValid = false;
                            }
                        }
                    }
                }
                // alpha and beta are the shift of the component's center in page axes. With no
                // rotation, the center moves by half of each size change; for example, widening by
                // 30 moves it 15. For rotated handles, the local change is turned back into page x
                // and y with the cosine and sine of the rotation.
                double alpha;
                double beta;
                if (rotationAngle == 0.0)
                {
                    alpha = rotatedDeltaX / 2.0;
                    beta = rotatedDeltaY / 2.0;
                }
                else if ((senderName == "cr") || (senderName == "cl"))
                {
                    // For a rotated left or right edge, the width change lies along the rotated x
                    // axis. Its page components are therefore cos and sin of the rotation, halved
                    // for the center.
                    alpha = (Math.Cos(rotationAngle) * rotatedDeltaX) / 2.0;
                    beta = (Math.Sin(rotationAngle) * rotatedDeltaX) / 2.0;
                }
                else if ((senderName == "tc") || (senderName == "bc"))
                {
                    // For a rotated top or bottom edge, the height change lies along the rotated y
                    // axis, whose page direction is (-sin, cos). It is halved the same way.
                    alpha = (-Math.Sin(rotationAngle) * rotatedDeltaY) / 2.0;
                    beta = (Math.Cos(rotationAngle) * rotatedDeltaY) / 2.0;
                }
                else
                {
                    // Rotated corners combine both local changes at a quarter of their size, and
                    // the anchor updates below double that back to a half. Under the aspect lock,
                    // bottom corners flip the sign of the local y term relative to top corners.
                    if (layoutComponent.AspectRatioView)
                    {
                        if ((isBottomLeftDragger || isBottomRightDragger))
                        {
                            alpha = ((((Math.Cos(rotationAngle) * rotatedDeltaX) / 2.0) / 2.0) + (Math.Sin(rotationAngle) * ((rotatedDeltaY / 2.0) / 2.0)));
                            beta = ((((Math.Sin(rotationAngle) * rotatedDeltaX) / 2.0) / 2.0) - (Math.Cos(rotationAngle) * ((rotatedDeltaY / 2.0) / 2.0)));
                        }
                        else
                        {
                            alpha = (((Math.Cos(rotationAngle) * rotatedDeltaX) / 2.0) / 2.0) - (Math.Sin(rotationAngle) * ((rotatedDeltaY / 2.0) / 2.0));
                            beta = (((Math.Sin(rotationAngle) * rotatedDeltaX) / 2.0) / 2.0) + (Math.Cos(rotationAngle) * ((rotatedDeltaY / 2.0) / 2.0));
                        }
                    }
                    else
                    {
                        // Without the lock, every rotated corner rotates (rotatedDeltaX,
                        // rotatedDeltaY) into page axes the same way and divides by four.
                        alpha = (((Math.Cos(rotationAngle) * rotatedDeltaX) / 2.0) / 2.0) - (((Math.Sin(rotationAngle) * rotatedDeltaY) / 2.0) / 2.0);
                        beta = (((Math.Sin(rotationAngle) * rotatedDeltaX) / 2.0) / 2.0) + (((Math.Cos(rotationAngle) * rotatedDeltaY) / 2.0) / 2.0);
                    }
                }
                // At rotation 0, a top or bottom handle cannot move the center sideways, so the
                // horizontal offset is left alone. Unrotated drags and edge handles add alpha as
                // it is. Rotated corners add 2 * alpha, turning the quarter-size value from above
                // into half of the change.
                if (layoutComponent.HorizontalAnchorCheckView)
                {
                    if ((!isTopDragger || (layoutComponent.RotationView != 0.0)) && (!isBottomDragger || (layoutComponent.RotationView != 0.0)))
                    {
                        if ((layoutComponent.RotationView == 0.0) || (((isRightDragger || isLeftDragger) || isBottomDragger) || isTopDragger))
                        {
                            layoutComponent.HorizontalAnchorValueView += Convertors.GetConvertedAnchorValue(alpha, layoutComponent.HorizontalAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                        }
                        else
                        {
                            layoutComponent.HorizontalAnchorValueView += Convertors.GetConvertedAnchorValue((2.0 * alpha), layoutComponent.HorizontalAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                        }
                    }
                }
                // The vertical center mirrors this, and left and right handles at rotation 0 skip
                // it. At rotation 0, an aspect-locked bottom corner subtracts beta, while every
                // other unrotated or edge case adds it. Rotated corners add 2 * beta.
                if (layoutComponent.VerticalAnchorCheckView)
                {
                    if ((!isLeftDragger || (layoutComponent.RotationView != 0.0)) && (!isRightDragger || (layoutComponent.RotationView != 0.0)))
                    {
                        if ((layoutComponent.RotationView == 0.0) || (((isRightDragger || isLeftDragger) || isBottomDragger) || isTopDragger))
                        {
                            if ((layoutComponent.RotationView == 0.0) && ((isBottomRightDragger || isBottomLeftDragger) && layoutComponent.AspectRatioView))
                            {
                                layoutComponent.VerticalAnchorValueView -= Convertors.GetConvertedAnchorValue(beta, layoutComponent.VerticalAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                            }
                            else
                            {
                                layoutComponent.VerticalAnchorValueView += Convertors.GetConvertedAnchorValue(beta, layoutComponent.VerticalAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                            }
                        }
                        else
                        {
                            layoutComponent.VerticalAnchorValueView += Convertors.GetConvertedAnchorValue((2.0 * beta), layoutComponent.VerticalAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                        }
                    }
                }
                // The side anchors move only when the size step was accepted. The bounding
                // rectangle is recomputed first, so GetObjectPosition later sees the rotated
                // extent. Each side anchor then takes one of two routes. Listed edge-handle and
                // quadrant pairs use the doubled center shift. Corner handles use
                // Convertors.GetAnchorUpdate, with coefficients picked by corner, aspect lock and
                // quadrant.
                if (updateActionValid && isWidthDesideredUpdated)
                {
                    double anchorUpdate = 0.0;
                    // Width and height are converted back to page units before use, because the
                    // bounding-rectangle helpers take lengths rather than page fractions.
                    layoutComponent.BoundingRectangleWidthView = GetBoundingRectangleWidth(layoutComponent.WidthView * pageWidth, layoutComponent.HeightView * pageHeight, layoutComponent.RotationView);
                    layoutComponent.BoundingRectangleHeightView = GetBoundingRectangleHeight(layoutComponent.WidthView * pageWidth, layoutComponent.HeightView * pageHeight, layoutComponent.RotationView);
                    if (layoutComponent.RightAnchorCheckView)
                    {
                        // The condition reduces to these pairs: right handle in the first or
                        // fourth quadrant, left in the second or third, top in the third or
                        // fourth, bottom in the first or second. Example: at rotation 0, a
                        // right-handle drag with rotatedDeltaX 30 gives alpha 15, so the right
                        // offset drops by the converted 30.
                        if ((((((isRightDragger && FirstQuarterOrientation) || ((isBottomDragger && SecondQuarterOrientation) || (isLeftDragger && ThirdQuarterOrientation))) || ((isTopDragger && FourthQuarterOrientation) || ((isBottomDragger && FirstQuarterOrientation) || (isLeftDragger && SecondQuarterOrientation)))) || ((isTopDragger && ThirdQuarterOrientation) || ((isRightDragger && FourthQuarterOrientation) || ((isBottomDragger && FirstQuarterOrientation) || (isLeftDragger && SecondQuarterOrientation))))) || (((isTopDragger && ThirdQuarterOrientation) || (isRightDragger && FourthQuarterOrientation)) || (((isBottomDragger && FirstQuarterOrientation) || (isLeftDragger && SecondQuarterOrientation)) || ((isTopDragger && ThirdQuarterOrientation) || (isRightDragger && FourthQuarterOrientation))))))
                        {
                            // Within those pairs, top and bottom handles act only when the
                            // component is rotated. At rotation 0 they change only the height, and
                            // the right margin stays.
                            if ((((isRightDragger || isLeftDragger) || ((isBottomDragger || isTopDragger) && (layoutComponent.RotationView != 0.0))) || ((isBottomDragger || isTopDragger) && (layoutComponent.RotationView != 0.0))))
                            {
                                layoutComponent.RightAnchorValueView -= Convertors.GetConvertedAnchorValue((2.0 * alpha), layoutComponent.RightAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                            }
                        }
                        else
                        {
                            // Edge handles outside the listed pairs also reach this branch. They
                            // match none of the corner cases, so anchorUpdate stays 0.0 and the
                            // converted zero is what gets subtracted. Right and left anchors only
                            // ever pass nonzero first and fourth coefficients.
                            anchorUpdate = 0.0;
                            // For the bottom-right corner, the locked cases use +1 as the fourth
                            // coefficient where the unlocked ones use -1, matching the flipped y
                            // term in alpha and beta. The third quadrant has no case.
                            if (isBottomRightDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation && isWidthDesideredUpdated && isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (SecondQuarterOrientation && isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation && isWidthDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isWidthDesideredUpdated && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (SecondQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                            }
                            // The top-right corner uses the same coefficients with or without the
                            // lock. The second quadrant has no case, so anchorUpdate stays 0.0
                            // there.
                            if (isTopRightDragger)
                            {
                                if (FirstQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            // For the top-left corner, the first quadrant has no case. The other
                            // three quadrants share their coefficients with those used elsewhere
                            // in this block.
                            if (isTopLeftDragger)
                            {
                                if (SecondQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if ((ThirdQuarterOrientation && isWidthDesideredUpdated) && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            // For the bottom-left corner, the lock flips the fourth coefficient's
                            // sign in the first and second quadrants. The fourth quadrant has no
                            // case.
                            if (isBottomLeftDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (SecondQuarterOrientation && isWidthDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation && isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (SecondQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            // The corner result is subtracted, just like the edge route's 2 *
                            // alpha, so a positive anchorUpdate narrows the right margin.
                            layoutComponent.RightAnchorValueView -= Convertors.GetConvertedAnchorValue(anchorUpdate, layoutComponent.RightAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                        }
                    }
                    // The pairs here are: left handle in the first or fourth quadrant, right in
                    // the second or third, top in the first or second, bottom in the third or
                    // fourth. Top and bottom again act only when rotated. Example at rotation 0: a
                    // left handle with rotatedDeltaX -20 widens by 20, gives alpha -10, and lowers
                    // the left offset by the converted 20.
                    if (layoutComponent.LeftAnchorCheckView)
                    {
                        if ((((((isTopDragger && FirstQuarterOrientation) || ((isRightDragger && SecondQuarterOrientation) || (isBottomDragger && ThirdQuarterOrientation))) || ((isLeftDragger && FourthQuarterOrientation) || ((isLeftDragger && FirstQuarterOrientation) || (isTopDragger && SecondQuarterOrientation)))) || ((isRightDragger && ThirdQuarterOrientation) || ((isBottomDragger && FourthQuarterOrientation) || ((isLeftDragger && FirstQuarterOrientation) || (isTopDragger && SecondQuarterOrientation))))) || (((isRightDragger && ThirdQuarterOrientation) || (isBottomDragger && FourthQuarterOrientation)) || (((isLeftDragger && FirstQuarterOrientation) || (isTopDragger && SecondQuarterOrientation)) || ((isRightDragger && ThirdQuarterOrientation) || (isBottomDragger && FourthQuarterOrientation))))))
                        {
                            if ((((isRightDragger || isLeftDragger) || ((isBottomDragger || isTopDragger) && (layoutComponent.RotationView != 0.0))) || ((isBottomDragger || isTopDragger) && (layoutComponent.RotationView != 0.0))))
                            {
                                layoutComponent.LeftAnchorValueView += Convertors.GetConvertedAnchorValue((2.0 * alpha), layoutComponent.LeftAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                            }
                        }
                        else
                        {
                            // Each corner lacks one quadrant here: the first for bottom-right, the
                            // fourth for top-right, the third for top-left and the second for
                            // bottom-left. Where locked and unlocked coefficients differ, only the
                            // fourth one changes sign, and only for bottom corners.
                            anchorUpdate = 0.0;
                            if (isBottomRightDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (SecondQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (SecondQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation && isWidthDesideredUpdated && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isTopRightDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (SecondQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (SecondQuarterOrientation && isWidthDesideredUpdated && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation)
                                {
                                    if (isWidthDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isTopLeftDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (SecondQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isWidthDesideredUpdated && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (SecondQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isWidthDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isBottomLeftDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(1, 0, 0, -1, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            // The result is added, mirroring the right anchor's subtraction, so a
                            // negative anchorUpdate pulls the left margin in.
                            layoutComponent.LeftAnchorValueView += Convertors.GetConvertedAnchorValue(anchorUpdate, layoutComponent.LeftAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormWidthView);
                        }
                    }
                    // The pairs here are: right handle in the first or second quadrant, left in
                    // the third or fourth, top in the first or fourth, bottom in the second or
                    // third. Example at rotation 0: a top handle with rotatedDeltaY 20 raises the
                    // height by 20, gives beta 10, and lowers the top offset by the converted 20.
                    if (layoutComponent.TopAnchorCheckView)
                    {
                        if ((((((isRightDragger && FirstQuarterOrientation) || ((isBottomDragger && SecondQuarterOrientation) || (isLeftDragger && ThirdQuarterOrientation))) || ((isTopDragger && FourthQuarterOrientation) || ((isTopDragger && FirstQuarterOrientation) || (isRightDragger && SecondQuarterOrientation)))) || ((isBottomDragger && ThirdQuarterOrientation) || ((isLeftDragger && FourthQuarterOrientation) || ((isTopDragger && FirstQuarterOrientation) || (isRightDragger && SecondQuarterOrientation))))) || (((isBottomDragger && ThirdQuarterOrientation) || (isLeftDragger && FourthQuarterOrientation)) || (((isTopDragger && FirstQuarterOrientation) || (isRightDragger && SecondQuarterOrientation)) || ((isBottomDragger && ThirdQuarterOrientation) || (isLeftDragger && FourthQuarterOrientation))))))
                        {
                            // Left and right handles act here only when rotated. Top and bottom
                            // handles in the listed pairs always act, because the second half of
                            // the condition holds for them whatever the rotation.
                            if ((((isRightDragger || isLeftDragger) && (layoutComponent.RotationView != 0.0)) || ((isBottomDragger || isTopDragger) && ((layoutComponent.RotationView != 0.0) || (isBottomDragger || isTopDragger)))))
                            {
                                layoutComponent.TopAnchorValueView -= Convertors.GetConvertedAnchorValue((2.0 * beta), layoutComponent.TopAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                            }
                        }
                        else
                        {
                            // Top and bottom anchors only ever pass nonzero second and third
                            // coefficients. Under the lock, bottom corners flip the sign of the
                            // second coefficient. The quadrant left without a case is the fourth
                            // for bottom-right, the third for top-right, the second for top-left
                            // and the first for bottom-left.
                            anchorUpdate = 0.0;
                            if (isBottomRightDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (SecondQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if ((SecondQuarterOrientation && isWidthDesideredUpdated) && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isTopRightDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (SecondQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (SecondQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isWidthDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isTopLeftDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isWidthDesideredUpdated && isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isBottomLeftDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (SecondQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (SecondQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation && isWidthDesideredUpdated && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isWidthDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            // The corner result is subtracted from the top offset, just like the
                            // edge route's 2 * beta.
                            layoutComponent.TopAnchorValueView -= Convertors.GetConvertedAnchorValue(anchorUpdate, layoutComponent.TopAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                        }
                    }
                    // The pairs here are: left handle in the first or second quadrant, right in
                    // the third or fourth, top in the second or third, bottom in the first or
                    // fourth. Example at rotation 0: a bottom handle with rotatedDeltaY -20 grows
                    // the height by 20, gives beta -10, and lowers the bottom offset by the
                    // converted 20.
                    if (layoutComponent.BottomAnchorCheckView)
                    {
                        if ((((((isLeftDragger && FirstQuarterOrientation) || ((isTopDragger && SecondQuarterOrientation) || (isRightDragger && ThirdQuarterOrientation))) || ((isBottomDragger && FourthQuarterOrientation) || ((isBottomDragger && FirstQuarterOrientation) || (isLeftDragger && SecondQuarterOrientation)))) || ((isTopDragger && ThirdQuarterOrientation) || ((isRightDragger && FourthQuarterOrientation) || ((isBottomDragger && FirstQuarterOrientation) || (isLeftDragger && SecondQuarterOrientation))))) || (((isTopDragger && ThirdQuarterOrientation) || (isRightDragger && FourthQuarterOrientation)) || (((isBottomDragger && FirstQuarterOrientation) || (isLeftDragger && SecondQuarterOrientation)) || ((isTopDragger && ThirdQuarterOrientation) || (isRightDragger && FourthQuarterOrientation))))))
                        {
                            if ((((isRightDragger || isLeftDragger) && (layoutComponent.RotationView != 0.0)) || ((isBottomDragger || isTopDragger) && ((layoutComponent.RotationView != 0.0) || (isBottomDragger || isTopDragger)))))
                            {
                                layoutComponent.BottomAnchorValueView += Convertors.GetConvertedAnchorValue((2.0 * beta), layoutComponent.BottomAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                            }
                        }
                        else
                        {
                            // For the bottom anchor, the quadrant without a case is the second for
                            // bottom-right, the first for top-right, the fourth for top-left and
                            // the third for bottom-left. Locked bottom corners again flip the
                            // second coefficient's sign.
                            anchorUpdate = 0.0;
                            if (isBottomRightDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (ThirdQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if (FirstQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isWidthDesideredUpdated && isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isTopRightDragger)
                            {
                                if (SecondQuarterOrientation && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if ((ThirdQuarterOrientation && isWidthDesideredUpdated) && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isWidthDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isTopLeftDragger)
                            {
                                if (FirstQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if ((SecondQuarterOrientation && isWidthDesideredUpdated) && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (ThirdQuarterOrientation)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            if (isBottomLeftDragger)
                            {
                                if (layoutComponent.AspectRatioView)
                                {
                                    if (FirstQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (SecondQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                    else if (FourthQuarterOrientation)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, -1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                                else if ((FirstQuarterOrientation && isWidthDesideredUpdated) && isHeightDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (SecondQuarterOrientation && isWidthDesideredUpdated)
                                {
                                    anchorUpdate = Convertors.GetAnchorUpdate(0, 0, 1, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                }
                                else if (FourthQuarterOrientation)
                                {
                                    if (isHeightDesideredUpdated)
                                    {
                                        anchorUpdate = Convertors.GetAnchorUpdate(0, 1, 0, 0, rotatedDeltaX, rotatedDeltaY, rotationAngle);
                                    }
                                }
                            }
                            // The result is added, mirroring the top anchor's subtraction.
                            layoutComponent.BottomAnchorValueView += Convertors.GetConvertedAnchorValue(anchorUpdate, layoutComponent.BottomAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, layoutComponent.FormHeightView);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a cursor move into a rotation about the component's center. The difference between
        /// the old and new cursor angles around that point becomes the change in RotationView.
        /// Example: a cursor moving from directly right of the center (0°) to a point at 90° gives
        /// -90°. That is normalised to 270°, so a RotationView of 10 becomes 280.
        /// </summary>
        public static void Rotate(LayoutComponent layoutComponent, double mouseNewPositionX, double mouseNewPositionY, double mouseOldPositionX, double mouseOldPositionY, double pageWidth, double pageHeight, HorizontalAnchorType horizontalAnchor, VerticalAnchorType verticalAnchor)
        {
            Point coordinatesInVectorForm = GetObjectPosition(layoutComponent, pageWidth, pageHeight, horizontalAnchor, verticalAnchor);
            // GetObjectPosition counts y upward from the page bottom, so the center is flipped to
            // pageHeight - Y before the cursor angles are measured around it.
            Point originalPosition = new Point(coordinatesInVectorForm.X, pageHeight - coordinatesInVectorForm.Y);
            double newCursorAngle = Math.Atan2(mouseNewPositionY - originalPosition.Y, mouseNewPositionX - originalPosition.X);
            double oldCursorAngle = Math.Atan2(mouseOldPositionY - originalPosition.Y, mouseOldPositionX - originalPosition.X);
            double rotationAngle = ((oldCursorAngle * 180.0) / Math.PI) - ((newCursorAngle * 180.0) / Math.PI);
            // The step is kept within [0, 360). One subtraction of 360 afterwards is enough,
            // provided RotationView was already below 360 on entry.
            if (rotationAngle < 0.0)
            {
                rotationAngle += 360.0;
            }
            layoutComponent.RotationView += rotationAngle;
            if (layoutComponent.RotationView >= 360.0)
            {
                layoutComponent.RotationView -= 360.0;
            }
        }

        /// <summary>
        /// double.MinValue in either old coordinate marks a drag with no previous position. In that
        /// case both old values are set to the new position, so that call moves nothing. The ref
        /// values are written only in that case; otherwise the delta is measured against whatever
        /// old position the caller passes in.
        /// </summary>
        public static void Translate(LayoutComponent layoutComponent, ref double mouseOldPositionX, ref double mouseOldPositionY, double mouseNewPositionX, double mouseNewPositionY)
        {
            Vector diffPos = new Vector();
            if ((mouseOldPositionX == double.MinValue) || (mouseOldPositionY == double.MinValue))
            {
                mouseOldPositionX = mouseNewPositionX;
                mouseOldPositionY = mouseNewPositionY;
            }
            diffPos.X = mouseNewPositionX - mouseOldPositionX;
            diffPos.Y = mouseNewPositionY - mouseOldPositionY;
            UpdateAnchorsValues(layoutComponent, diffPos.X, diffPos.Y);
        }

        /// <summary>
        /// Width of the axis-aligned box around an oldWidth x oldHeight rectangle rotated by angle
        /// degrees: |cos|·w + |sin|·h. Example: 100 x 50 at 90° gives 50. At 45°, both this and the
        /// height are about 106.07.
        /// </summary>
        public static double GetBoundingRectangleWidth(double oldWidth, double oldHeight, double angle)
        {
            return ((Math.Abs(Math.Cos((angle * Math.PI) / 180.0)) * oldWidth) + (Math.Abs(Math.Sin((angle * Math.PI) / 180.0)) * oldHeight));
        }

        /// <summary>
        /// Height of the same box, |sin|·w + |cos|·h. For 100 x 50 at 90° it gives 100.
        /// </summary>
        public static double GetBoundingRectangleHeight(double oldWidth, double oldHeight, double angle)
        {
            return ((Math.Abs(Math.Sin((angle * Math.PI) / 180.0)) * oldWidth) + (Math.Abs(Math.Cos((angle * Math.PI) / 180.0)) * oldHeight));
        }

        /// <summary>
        /// Computes the component's center in page units, with the origin at the page's bottom-left
        /// and y pointing up. Size is the bounding rectangle times both stretching factors per
        /// axis, taken as a page fraction. A side anchor places the center half that size in from
        /// its offset. An axis with no anchor stays at 0. Example: page 800, bounding width 200,
        /// factors 1 and left offset 0.1 give 0.125 + 0.1 = 0.225, so x = 180.
        /// </summary>
        public static Point GetObjectPosition(LayoutComponent layoutComponent, double pageWidth, double pageHeight, HorizontalAnchorType horizontalAnchor, VerticalAnchorType verticalAnchor)
        {
            double horizontalPosPercent = 0.0;
            double verticalPosPercent = 0.0;
            double rectangleWidthPercent = ((layoutComponent.BoundingRectangleWidthView / pageWidth) * layoutComponent.XStretchingView) * layoutComponent.RotationXStretchingView;
            double rectangleHeightPercent = ((layoutComponent.BoundingRectangleHeightView / pageHeight) * layoutComponent.YStretchingView) * layoutComponent.RotationYStretchingView;
            if (layoutComponent.LeftAnchorCheckView && layoutComponent.RightAnchorCheckView)
            {
                // When both side anchors are set, horizontalAnchor chooses which one governs. Left
                // or the enum's default value selects the left offset; any other value selects the
                // right.
                if ((horizontalAnchor == HorizontalAnchorType.Left) || (horizontalAnchor == default(HorizontalAnchorType)))
                {
                    horizontalPosPercent = (rectangleWidthPercent / 2.0) + Convertors.GetAnchorValue(layoutComponent.LeftAnchorPercentView, layoutComponent.LeftAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
                }
                else
                {
                    horizontalPosPercent = (1.0 - (rectangleWidthPercent / 2.0)) - Convertors.GetAnchorValue(layoutComponent.RightAnchorPercentView, layoutComponent.RightAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
                }
            }
            else if (layoutComponent.LeftAnchorCheckView)
            {
                horizontalPosPercent = (rectangleWidthPercent / 2.0) + Convertors.GetAnchorValue(layoutComponent.LeftAnchorPercentView, layoutComponent.LeftAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
            }
            else if (layoutComponent.RightAnchorCheckView)
            {
                horizontalPosPercent = (1.0 - (rectangleWidthPercent / 2.0)) - Convertors.GetAnchorValue(layoutComponent.RightAnchorPercentView, layoutComponent.RightAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
            }
            if (layoutComponent.TopAnchorCheckView && layoutComponent.BottomAnchorCheckView)
            {
                if ((verticalAnchor == VerticalAnchorType.Top) || (verticalAnchor == default(VerticalAnchorType)))
                {
                    // Top offsets are measured down from the top. In the bottom-up result, the
                    // center is therefore 1 minus half the height minus the offset.
                    verticalPosPercent = (1.0 - (rectangleHeightPercent / 2.0)) - Convertors.GetAnchorValue(layoutComponent.TopAnchorPercentView, layoutComponent.TopAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
                }
                else
                {
                    verticalPosPercent = (rectangleHeightPercent / 2.0) + Convertors.GetAnchorValue(layoutComponent.BottomAnchorPercentView, layoutComponent.BottomAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
                }
            }
            else if (layoutComponent.TopAnchorCheckView)
            {
                verticalPosPercent = (1.0 - (rectangleHeightPercent / 2.0)) - Convertors.GetAnchorValue(layoutComponent.TopAnchorPercentView, layoutComponent.TopAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
            }
            else if (layoutComponent.BottomAnchorCheckView)
            {
                verticalPosPercent = (rectangleHeightPercent / 2.0) + Convertors.GetAnchorValue(layoutComponent.BottomAnchorPercentView, layoutComponent.BottomAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
            }
            // A center anchor overrides any side-anchor result on its axis, because it is applied
            // afterwards and places the center at 0.5 plus its offset.
            if (layoutComponent.VerticalAnchorCheckView)
            {
                verticalPosPercent = 0.5 + Convertors.GetAnchorValue(layoutComponent.VerticalAnchorPercentView, layoutComponent.VerticalAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
            }
            if (layoutComponent.HorizontalAnchorCheckView)
            {
                horizontalPosPercent = 0.5 + Convertors.GetAnchorValue(layoutComponent.HorizontalAnchorPercentView, layoutComponent.HorizontalAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
            }
            // The fractions are multiplied back by the page size to give page units.
            return new Point(horizontalPosPercent * pageWidth, verticalPosPercent * pageHeight);
        }

        /// <summary>
        /// Ratio of the width now available between the left and right anchors to the width
        /// available initially, in form units. It is computed only when both side anchors are set
        /// and stretching is allowed; otherwise it is 1.0. The same offsets are read as fractions
        /// of InitialFormWidthView and of FormWidthView. Example: fractions of 0.2 of an initial
        /// 1000 and 0.25 of a current 1200 give (0.75·1200)/(0.8·1000) = 1.125.
        /// </summary>
        public static double CalculateHorizontalSkew(LayoutComponent layoutComponent)
        {
            double xSkew = 1.0;
            if (((layoutComponent.LeftAnchorCheckView && layoutComponent.RightAnchorCheckView) && layoutComponent.AllowStretchingView))
            {
                double widthDifference = Convertors.GetAnchorValue(layoutComponent.LeftAnchorPercentView, layoutComponent.LeftAnchorValueView, layoutComponent.InitialFormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index) + Convertors.GetAnchorValue(layoutComponent.RightAnchorPercentView, layoutComponent.RightAnchorValueView, layoutComponent.InitialFormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
                double newWidthDifference = Convertors.GetAnchorValue(layoutComponent.LeftAnchorPercentView, layoutComponent.LeftAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index) + Convertors.GetAnchorValue(layoutComponent.RightAnchorPercentView, layoutComponent.RightAnchorValueView, layoutComponent.FormWidthView, (MeasurementUnit) layoutComponent.UnitView.Index);
                xSkew = ((1.0 - newWidthDifference) * layoutComponent.FormWidthView) / ((1.0 - widthDifference) * layoutComponent.InitialFormWidthView);
            }
            return xSkew;
        }

        /// <summary>
        /// Vertical counterpart of CalculateHorizontalSkew. It uses the top and bottom anchors with
        /// the initial and current form heights, and returns 1.0 unless both anchors are set and
        /// stretching is allowed.
        /// </summary>
        public static double CalculateVerticalSkew(LayoutComponent layoutComponent)
        {
            double ySkew = 1.0;
            if (((layoutComponent.TopAnchorCheckView && layoutComponent.BottomAnchorCheckView) && layoutComponent.AllowStretchingView))
            {
                double heightDiference = Convertors.GetAnchorValue(layoutComponent.TopAnchorPercentView, layoutComponent.TopAnchorValueView, layoutComponent.InitialFormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index) + Convertors.GetAnchorValue(layoutComponent.BottomAnchorPercentView, layoutComponent.BottomAnchorValueView, layoutComponent.InitialFormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
                double newHeightDiference = Convertors.GetAnchorValue(layoutComponent.TopAnchorPercentView, layoutComponent.TopAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index) + Convertors.GetAnchorValue(layoutComponent.BottomAnchorPercentView, layoutComponent.BottomAnchorValueView, layoutComponent.FormHeightView, (MeasurementUnit) layoutComponent.UnitView.Index);
                ySkew = ((1.0 - newHeightDiference) * layoutComponent.FormHeightView) / ((1.0 - heightDiference) * layoutComponent.InitialFormHeightView);
            }
            return ySkew;
        }

        /// <summary>
        /// Adds the same converted amount to both anchors of each fully anchored pair: width to
        /// left and right, height to top and bottom. The amounts are converted against the
        /// formWidth and formHeight passed in, not the component's own form size. Growing both
        /// offsets equally narrows the space between them from each side. An axis with only one
        /// anchor set is left unchanged.
        /// </summary>
        public static void UpdateAnchorsValuesByPairs(LayoutComponent layoutComponent, double width, double height, double formWidth, double formHeight)
        {
            double xValue = 0.0;
            if ((layoutComponent.RightAnchorCheckView && layoutComponent.LeftAnchorCheckView))
            {
                xValue = width;
                layoutComponent.RightAnchorValueView += Convertors.GetConvertedAnchorValue(xValue, layoutComponent.RightAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, formWidth);
                layoutComponent.LeftAnchorValueView += Convertors.GetConvertedAnchorValue(xValue, layoutComponent.LeftAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, formWidth);
            }
            if ((layoutComponent.TopAnchorCheckView && layoutComponent.BottomAnchorCheckView))
            {
                // xValue is reused to carry the height for the vertical pair.
                xValue = height;
                layoutComponent.BottomAnchorValueView += Convertors.GetConvertedAnchorValue(xValue, layoutComponent.BottomAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, formHeight);
                layoutComponent.TopAnchorValueView += Convertors.GetConvertedAnchorValue(xValue, layoutComponent.TopAnchorPercentView, (MeasurementUnit) layoutComponent.UnitView.Index, formHeight);
            }
        }
    }
}
