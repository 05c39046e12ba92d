/*
 * Records a preset rename. Undo writes PreviousName and any other action type writes NewName to
 * the component's PresetNameView.
 */
using System;

namespace LayoutEditor
{
    class RenameAction : Action
    {
        public String PreviousName { get; set; }
        public String NewName { get; set; }

        /// <summary>
        /// LayoutComponent is cast to WAFramework.Component to reach PresetNameView, and the cast
        /// throws InvalidCastException for any other type.
        /// </summary>
        public override void PerformAction(ActionType actionType)
        {
            ((WAFramework.Component)LayoutComponent).PresetNameView = (actionType == ActionType.Undo) ? PreviousName : NewName;
        }

        public override bool IsEqualTo(object obj)
        {
            if (obj is RenameAction)
            {
                var toCompare = obj as RenameAction;
                return (LayoutComponent == toCompare.LayoutComponent)
                    && (PreviousName == toCompare.PreviousName)
                    && (NewName == toCompare.NewName);
            }

            return false;
        }
    }
}
