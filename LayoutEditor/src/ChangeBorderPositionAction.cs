/*
 * Records a change of a layout component's border position and keeps both the old and the new
 * choice. Undo restores PreviousBorderPosition, and any other action type reapplies
 * BorderPosition.
 */
using System;
using NovaPDFComponent.LayoutComponentNamespace;

namespace LayoutEditor
{
    class ChangeBorderPositionAction : Action
    {
        public LayoutEditorControl LayoutEditor { get; set; }
        public NovaPDFUtils.NovaUtil.ComboData PreviousBorderPosition { get; set; }
        public NovaPDFUtils.NovaUtil.ComboData BorderPosition { get; set; }

        public override void PerformAction(ActionType actionType)
        {
            LayoutComponent.BorderPositionView = (actionType == ActionType.Undo) ? PreviousBorderPosition : BorderPosition;
        }

        /// <summary>
        /// Compares the component and both border choices with ==.
        /// </summary>
        public override bool IsEqualTo(object obj)
        {
            if (obj is ChangeBorderPositionAction)
            {
                var toCompare = obj as ChangeBorderPositionAction;
                return (LayoutComponent == toCompare.LayoutComponent)
                    && (PreviousBorderPosition == toCompare.PreviousBorderPosition)
                    && (BorderPosition == toCompare.BorderPosition);
            }

            return false;
        }
    }
}
