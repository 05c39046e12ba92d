/*
 * Records a rotation as a delta angle. Undo subtracts Rotation from RotationView, and any other
 * action type subtracts -Rotation, which adds it. With Rotation 30 and a view of 45, undo gives 15
 * and redo gives 45 again.
 */
using System;
using System.Windows;

namespace LayoutEditor
{
    class RotateAction : Action
    {
        public Double Rotation { get; set; }
        public Point StartPoint { get; set; }

        public override void PerformAction(ActionType actionType)
        {
            LayoutComponent.RotationView -= (actionType == ActionType.Undo) ? Rotation : -Rotation;
        }

        public override bool IsEqualTo(object obj)
        {
            if (obj is RotateAction)
            {
                var toCompare = obj as RotateAction;
                return (LayoutComponent == toCompare.LayoutComponent)
                    && (Rotation == toCompare.Rotation);
            }

            return false;
        }
    }
}
