/*
 * Records a resize of a layout component as a drag from a start point to an end point, so
 * Utils.Scale can reverse or repeat it within the stored page size and workspace. SenderName is
 * passed through to Scale unchanged.
 */
using System;

namespace LayoutEditor
{
    class ScaleAction : Action
    {
        /// <summary>
        /// When set, undo turns aspect ratio back on and redo turns it off. When clear, neither
        /// step touches it.
        /// </summary>
        public bool PreviousAspectRatio;

        public Workspace Workspace { get; set; }

        public System.Windows.Point StartPoint { get; set; }
        public System.Windows.Point EndPoint { get; set; }

        public double PageWidth { get; set; }
        public double PageHeight { get; set; }

        public string SenderName { get; set; }

        public override void PerformAction(ActionType actionType)
        {
            LayoutComponent._modifyInWorkspace = true;
            if (actionType == ActionType.Undo)
            {
                // The X and Y deltas carry opposite signs, and redo negates both. A drag from
                // (0,0) to (20,40) passes -20 and 40 here but 20 and -40 on redo.
                Utils.Scale(LayoutComponent, SenderName, -(EndPoint.X - StartPoint.X), (EndPoint.Y - StartPoint.Y), PageWidth, PageHeight, Workspace);
                if (PreviousAspectRatio)
                    LayoutComponent.AspectRatioView = true;
            }
            else
            {
                Utils.Scale(LayoutComponent, SenderName, (EndPoint.X - StartPoint.X), -(EndPoint.Y - StartPoint.Y), PageWidth, PageHeight, Workspace);
                if (PreviousAspectRatio)
                    LayoutComponent.AspectRatioView = false;
            }
            LayoutComponent._modifyInWorkspace = false;
        }
        public override bool IsEqualTo(object obj)
        {
            if (obj is ScaleAction)
            {
                ScaleAction scaleAction = obj as ScaleAction;
                // PreviousAspectRatio is not part of the comparison.
                return LayoutComponent == scaleAction.LayoutComponent && Workspace == scaleAction.Workspace
                && StartPoint == scaleAction.StartPoint && EndPoint == scaleAction.EndPoint
                 && PageWidth == scaleAction.PageWidth && PageHeight == scaleAction.PageHeight && SenderName == scaleAction.SenderName;
            }

            return false;
        }

    }
}
