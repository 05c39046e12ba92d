/*
 * Records a component move as start and end points. Undo shifts the component's anchors by start
 * minus end, and redo by end minus start, so a move from (5,5) to (15,25) gives (10,20) on redo
 * and (-10,-20) on undo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.LayoutComponentNamespace;

namespace LayoutEditor
{
    public class MoveAction : Action
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        public override void PerformAction(ActionType actionType)
        {
            if (actionType == ActionType.Undo)
                Utils.UpdateAnchorsValues(LayoutComponent, StartPoint.X - EndPoint.X, StartPoint.Y - EndPoint.Y);
            else
                Utils.UpdateAnchorsValues(LayoutComponent, EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
        }
        public override bool IsEqualTo(object obj)
        {
            if (obj is MoveAction)
            {
                MoveAction moveAction = obj as MoveAction;
                // Points compare by value.
                return LayoutComponent == moveAction.LayoutComponent && StartPoint == moveAction.StartPoint && EndPoint == moveAction.EndPoint;
            }

            return false;
        }
    }
}
