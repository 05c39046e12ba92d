/*
 * Replays a resize of a layout component for undo and redo. For stretching, it writes one of two
 * stored sets of four absolute factors. For width or height, it subtracts or adds ResizeValue as a
 * delta. IsEqualTo compares component, value and property, but not the stretching arrays.
 */
using System;

namespace LayoutEditor
{
    class ResizeAction:Action
    {
        #region public fields

        public double ResizeValue
        {
            get;
            set;
        }

        public ResizeProperty ResizeProperty
        {
            get;
            set;
        }

        public double[] UndoStretchingValues
        {
            get;
            set;
        }

        public double[] RedoStretchingValues
        {
            get;
            set;
        }

        #endregion

        #region protected fields

        
        #endregion

        #region public methods

        public override void PerformAction(ActionType actionType)
        {
            // Both arrays need four entries, in the order rotation X, rotation Y, X, Y.
            if (ResizeProperty == ResizeProperty.Stretching)
            {
                switch (actionType)
                {
                    case ActionType.Undo:
                        {
                            LayoutComponent.RotationXStretchingView = UndoStretchingValues[0];
                            LayoutComponent.RotationYStretchingView = UndoStretchingValues[1];
                            LayoutComponent.XStretchingView = UndoStretchingValues[2];
                            LayoutComponent.YStretchingView = UndoStretchingValues[3];
                            break;
                        }

                    case ActionType.Redo:
                        {
                            LayoutComponent.RotationXStretchingView = RedoStretchingValues[0];
                            LayoutComponent.RotationYStretchingView = RedoStretchingValues[1];
                            LayoutComponent.XStretchingView = RedoStretchingValues[2];
                            LayoutComponent.YStretchingView = RedoStretchingValues[3];
                            break;
                        }
                }
            }
            else
            {
                switch (actionType)
                {
                    // Width and height move by the same delta in opposite directions. With width
                    // 200 and ResizeValue 50, undo gives 150 and a following redo gives 200 again.
                    // Any other property changes nothing.
                    case ActionType.Undo:
                        {
                            if (ResizeProperty == ResizeProperty.Width)
                            {
                                LayoutComponent.WidthView -= ResizeValue;
                            }
                            else if (ResizeProperty == ResizeProperty.Height)
                            {
                                LayoutComponent.HeightView -= ResizeValue;
                            }

                            break;
                        }

                    case ActionType.Redo:
                        {
                            if (ResizeProperty == ResizeProperty.Width)
                            {
                                LayoutComponent.WidthView += ResizeValue;
                            }
                            else if (ResizeProperty == ResizeProperty.Height)
                            {
                                LayoutComponent.HeightView += ResizeValue;
                            }

                            break;
                        }

                }
            }
        }
        
        public override bool IsEqualTo(object obj)
        {
            if (obj is ResizeAction == true)
            {
                ResizeAction action = obj as ResizeAction;
                // Two stretching resizes on the same component match even when their stretching
                // arrays differ.
                return (LayoutComponent == action.LayoutComponent && ResizeValue == action.ResizeValue && ResizeProperty == action.ResizeProperty);
            }
            return false;
        }
        #endregion
    }
}
