/*
 * Records one edit to an anchor setting of a layout component so that it can be undone and redone.
 * PerformAction chooses the anchor with the outer switch and the kind of edit with the inner
 * switch, then writes the component's matching ...View property. Toggle edits flip a boolean, so
 * undo and redo run the same line. Value edits store a delta: undo subtracts it and any other
 * action type adds it. IsEqualTo lets callers tell whether two recorded actions describe the same
 * edit.
 */
using System;
using WAFramework;

namespace LayoutEditor
{
    class ChangeAnchorAction : Action
    {              
        public AnchorType Anchor { get; set; }
        public ChangeType ChangeType { get; set; }
        /// <summary>
        /// Holds the difference between the new and old anchor value, not the value itself: an edit
        /// from 10 to 15 stores 5.
        /// </summary>
        public Double AnchorValue { get; set; }

        /// <summary>
        /// Only the anchor and change-type pairs that have a case below change anything; any other
        /// pair leaves the component as it is.
        /// </summary>
        public override void PerformAction(ActionType actionType)
        {
            switch (Anchor)
            {
                case AnchorType.Left:
                    switch (ChangeType)
                    {
                        // Flipping a flag is its own inverse, so this same step serves both undo
                        // and redo.
                        case ChangeType.CheckUncheckAnchorUsage:
                            LayoutComponent.LeftAnchorCheckView = !LayoutComponent.LeftAnchorCheckView;
                            break;
                        case ChangeType.ChangeAnchorValue:
                            // Undo removes the stored delta and every other action type adds it
                            // back. With a current value of 15 and AnchorValue 5, undo gives 10
                            // and a later redo gives 15 again.
                            if (actionType == ActionType.Undo)
                                LayoutComponent.LeftAnchorValueView -= AnchorValue;
                            else
                                LayoutComponent.LeftAnchorValueView += AnchorValue;
                            break;
                        case ChangeType.CheckUncheckPercentageUsage:
                            LayoutComponent.LeftAnchorPercentView = !LayoutComponent.LeftAnchorPercentView;
                            break;
                    }
                    break;
                case AnchorType.Right:
                    switch (ChangeType)
                    {
                        case ChangeType.CheckUncheckAnchorUsage:
                            LayoutComponent.RightAnchorCheckView = !LayoutComponent.RightAnchorCheckView;
                            break;
                        case ChangeType.ChangeAnchorValue:
                            if (actionType == ActionType.Undo)
                                LayoutComponent.RightAnchorValueView -= AnchorValue;
                            else
                                LayoutComponent.RightAnchorValueView += AnchorValue;
                            break;
                        case ChangeType.CheckUncheckPercentageUsage:
                            LayoutComponent.RightAnchorPercentView = !LayoutComponent.RightAnchorPercentView;
                            break;
                    }
                    break;
                case AnchorType.Top:
                    switch (ChangeType)
                    {
                        case ChangeType.CheckUncheckAnchorUsage:
                            LayoutComponent.TopAnchorCheckView = !LayoutComponent.TopAnchorCheckView;
                            break;
                        case ChangeType.ChangeAnchorValue:
                            if (actionType == ActionType.Undo)
                                LayoutComponent.TopAnchorValueView -= AnchorValue;
                            else
                                LayoutComponent.TopAnchorValueView += AnchorValue;
                            break;
                        case ChangeType.CheckUncheckPercentageUsage:
                            LayoutComponent.TopAnchorPercentView = !LayoutComponent.TopAnchorPercentView;
                            break;
                    }
                    break;
                case AnchorType.Bottom:
                    switch (ChangeType)
                    {
                        case ChangeType.CheckUncheckAnchorUsage:
                            LayoutComponent.BottomAnchorCheckView = !LayoutComponent.BottomAnchorCheckView;
                            break;
                        case ChangeType.ChangeAnchorValue:
                            if (actionType == ActionType.Undo)
                                LayoutComponent.BottomAnchorValueView -= AnchorValue;
                            else
                                LayoutComponent.BottomAnchorValueView += AnchorValue;
                            break;
                        case ChangeType.CheckUncheckPercentageUsage:
                            LayoutComponent.BottomAnchorPercentView = !LayoutComponent.BottomAnchorPercentView;
                            break;
                    }
                    break;
                // Vertical and Horizontal have no CheckUncheckAnchorUsage case, so that change
                // type does nothing for these two anchors.
                case AnchorType.Vertical:
                    switch (ChangeType)
                    {
                        case ChangeType.ChangeAnchorValue:
                            if (actionType == ActionType.Undo)
                                LayoutComponent.VerticalAnchorValueView -= AnchorValue;
                            else
                                LayoutComponent.VerticalAnchorValueView += AnchorValue;
                            break;
                        case ChangeType.CheckUncheckPercentageUsage:
                            LayoutComponent.VerticalAnchorPercentView = !LayoutComponent.VerticalAnchorPercentView;
                            break;
                    }
                    break;
                case AnchorType.Horizontal:
                    switch (ChangeType)
                    {
                        case ChangeType.ChangeAnchorValue:
                            if (actionType == ActionType.Undo)
                                LayoutComponent.HorizontalAnchorValueView -= AnchorValue;
                            else
                                LayoutComponent.HorizontalAnchorValueView += AnchorValue;
                            break;
                        case ChangeType.CheckUncheckPercentageUsage:
                            LayoutComponent.HorizontalAnchorPercentView = !LayoutComponent.HorizontalAnchorPercentView;
                            break;
                    }
                    break;
            }            
        }

        /// <summary>
        /// Two actions match only if they target the same component (compared with ==) and agree on
        /// anchor, change type and the exact delta. An object of any other type gives false.
        /// </summary>
        public override bool IsEqualTo(object obj)
        {
            if (obj is ChangeAnchorAction)
            {
                var toCompare = obj as ChangeAnchorAction;
                return (LayoutComponent == toCompare.LayoutComponent)
                    && (Anchor == toCompare.Anchor)
                    && (ChangeType == toCompare.ChangeType)
                    && (AnchorValue == toCompare.AnchorValue);
            }

            return false;
        }
    }
}
