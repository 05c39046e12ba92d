/*
 * Records a one-step up or down move in the layout editor and replays it by calling MoveUp or
 * MoveDown on LayoutEditorControl.
 */
using System;

namespace LayoutEditor
{
    class UpDownAction : Action
    {
        public LayoutEditorControl LayoutEditorControl { get; set; }
        public MovementDirection Direction { get; set; }

        /// <summary>
        /// Undoing a Down move or redoing an Up move calls MoveUp(true). Every other combination
        /// calls MoveDown(), including any action type other than Undo and Redo.
        /// </summary>
        public override void PerformAction(ActionType actionType)
        {
            if ((actionType == ActionType.Undo && Direction == MovementDirection.Down) || (actionType == ActionType.Redo && Direction == MovementDirection.Up))
                LayoutEditorControl.MoveUp(true);
            else
                LayoutEditorControl.MoveDown();
        }

        /// <summary>
        /// Two moves match when they target the same component and go in the same direction.
        /// </summary>
        public override bool IsEqualTo(object obj)
        {
            if (obj is UpDownAction)
            {
                var toCompare = obj as UpDownAction;
                return (LayoutComponent == toCompare.LayoutComponent)
                    && (Direction == toCompare.Direction);
            }

            return false;
        }
    }
}
