/*
 * Switches stretching on a layout component for undo and redo. It either applies four stored
 * stretching factors or resets them all to 1. It does not override IsEqualTo, so the base method
 * never reports a match.
 */
using System;

namespace LayoutEditor
{
    class ChangeStretchingAction:Action
    {
        public double[] StretchingValues
        {
            get;
            set;
        }

        public bool PreviousStretchingMode
        {
            get;
            set;
        }

        public bool PreviousAspectRatio
        {
            get;
            set;
        }

        public double InitialBoundingRectangleWidth
        {
            get;
            set;
        }


        public double InitialBoundingRectangleHeight
        {
            get;
            set;
        }



        public override void PerformAction(ActionType actionType)
        {
            // The flag is raised for the duration of the property writes below and lowered once
            // they finish.
            LayoutComponent.UndoRedoStretching = true;
            // Stretching is re-enabled when undoing a change that had turned it off, or redoing
            // one that turned it on. StretchingValues needs at least four entries, in the order
            // rotation X, rotation Y, X, Y.
            if (actionType == ActionType.Undo && PreviousStretchingMode || actionType == ActionType.Redo && PreviousStretchingMode == false)
            {
                LayoutComponent.AllowStretchingView = true;
                LayoutComponent.AspectRatioView = false;

                LayoutComponent.RotationXStretchingView = StretchingValues[0];
                LayoutComponent.RotationYStretchingView = StretchingValues[1];
                LayoutComponent.XStretchingView = StretchingValues[2];
                LayoutComponent.YStretchingView = StretchingValues[3];
            }
            else
            {
                // Turning stretching off restores the earlier aspect-ratio setting and resets all
                // four factors to 1.
                LayoutComponent.AllowStretchingView = false;
                LayoutComponent.AspectRatioView = PreviousAspectRatio;

                LayoutComponent.RotationXStretchingView = 1;
                LayoutComponent.RotationYStretchingView = 1;
                LayoutComponent.XStretchingView = 1;
                LayoutComponent.YStretchingView = 1;
            }
            LayoutComponent.UndoRedoStretching = false;
        }
    }
}
