/*
 * Records a change to a layout component's aspect ratio setting, along with the width or height
 * adjustment and anchor values that came with it, so the change can be undone and redone.
 * PerformAction always switches the component's aspect ratio view. It reverses or reapplies the
 * size change and anchor snapshot only when aspect ratio was previously off. IsEqualTo lets
 * callers tell whether an identical action is already recorded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.LayoutComponentNamespace;

namespace LayoutEditor
{
    class ChangeAspectRatioAction : Action
    {
        /// <summary>
        /// Anchor snapshots from before and after the change, indexed left, right, top, bottom.
        /// Either may be null, and a non-null array needs at least four entries.
        /// </summary>
        public double[] PreviousAnchorsValues { get; set; }
        public double[] AnchorsValues { get; set; }

        /// <summary>
        /// Amount the chosen dimension shrank when aspect ratio was turned on. Redo subtracts it
        /// and undo adds it back, so width 200 with value 20 becomes 180 on redo and 200 again on
        /// undo.
        /// </summary>
        public double ResizeValue { get; set; }

        public ResizeProperty ResizeProperty { get; set; }

        public bool PreviousUseAspectRatio { get; set; }

        public override void PerformAction(ActionType actionType)
        {
            // Flags the component as being changed from the workspace while the view properties
            // below are set, and is cleared again at the end.
            LayoutComponent._modifyInWorkspace = true;
            if (!PreviousUseAspectRatio)
                switch (actionType)
                {
                    case ActionType.Undo:
                        {
                            // Aspect ratio is turned off before the size is restored, mirroring
                            // redo, which resizes first and turns it on last.
                            if (LayoutComponent.AspectRatioView)
                                LayoutComponent.AspectRatioView = false;
                            if (ResizeProperty == ResizeProperty.Width)
                                LayoutComponent.WidthView += ResizeValue;
                            else
                                LayoutComponent.HeightView += ResizeValue;
                            if (PreviousAnchorsValues != null)
                            {
                                LayoutComponent.LeftAnchorValueView = PreviousAnchorsValues[0];
                                LayoutComponent.RightAnchorValueView = PreviousAnchorsValues[1];
                                LayoutComponent.TopAnchorValueView = PreviousAnchorsValues[2];
                                LayoutComponent.BottomAnchorValueView = PreviousAnchorsValues[3];
                            }
                            break;
                        }
                    case ActionType.Redo:
                        {
                            if (ResizeProperty == ResizeProperty.Width)
                                LayoutComponent.WidthView -= ResizeValue;
                            else
                                LayoutComponent.HeightView -= ResizeValue;
                            if(AnchorsValues != null)
                            {
                                LayoutComponent.LeftAnchorValueView = AnchorsValues[0];
                                LayoutComponent.RightAnchorValueView = AnchorsValues[1];
                                LayoutComponent.TopAnchorValueView = AnchorsValues[2];
                                LayoutComponent.BottomAnchorValueView = AnchorsValues[3];
                            }
                            LayoutComponent.AspectRatioView = true;
                            break;
                        }
                }
            else
                if (actionType == ActionType.Undo)
                    LayoutComponent.AspectRatioView = true;
                else
                    LayoutComponent.AspectRatioView = false;
            LayoutComponent._modifyInWorkspace = false;
        }
        public override bool IsEqualTo(object obj)
        {
            if (obj is ChangeAspectRatioAction)
            {
                ChangeAspectRatioAction changeAspectRatioAction = obj as ChangeAspectRatioAction;
                // Anchor arrays are compared by reference, so two actions holding equal values in
                // separate arrays do not count as equal.
                return LayoutComponent == changeAspectRatioAction.LayoutComponent && ResizeValue == changeAspectRatioAction.ResizeValue
                    && PreviousAnchorsValues == changeAspectRatioAction.PreviousAnchorsValues && AnchorsValues == changeAspectRatioAction.AnchorsValues 
                    && ResizeProperty == changeAspectRatioAction.ResizeProperty && PreviousUseAspectRatio == changeAspectRatioAction.PreviousUseAspectRatio;
            }

            return false;
        }
    }
}
