/*
 * Records the replacement of an overlay or a signature at a given index in the layout editor,
 * keeping both the old and the new preset together with its preview grid. Undo hands the old pair
 * back to LayoutEditorControl and redo hands over the new pair, each through the ReplaceOverlay or
 * ReplaceSignature call that matches ObjectType.
 */
using System;
using NovaPDFComponent.LayoutComponentNamespace;
using WAFramework;

namespace LayoutEditor
{
    class ReplaceAction : Action
    {
        public LayoutEditorControl LayoutEditorControl { get; set; }
        public DropDownItemsType ObjectType { get; set; }
        public Int32 ObjectIndex { get; set; }
        public Preset PreviousObjectPreset { get; set; }
        public GridContainer PreviousObjectPreview { get; set; }
        public Preset CurrentObjectPreset { get; set; }
        public GridContainer CurrentObjectPreview { get; set; }

        /// <summary>
        /// Only Undo and Redo do anything, and only for Overlay or Signature; any other action type
        /// or object type leaves the editor unchanged. Both directions pass false as the third
        /// argument.
        /// </summary>
        public override void PerformAction(ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.Undo:
                    if (ObjectType == DropDownItemsType.Overlay)
                        LayoutEditorControl.ReplaceOverlay(PreviousObjectPreset, ObjectIndex, false, PreviousObjectPreview);
                    if (ObjectType == DropDownItemsType.Signature)
                        LayoutEditorControl.ReplaceSignature(PreviousObjectPreset, ObjectIndex, false, PreviousObjectPreview);
                    break;
                case ActionType.Redo:
                    if (ObjectType == DropDownItemsType.Overlay)
                        LayoutEditorControl.ReplaceOverlay(CurrentObjectPreset, ObjectIndex, false, CurrentObjectPreview);
                    if (ObjectType == DropDownItemsType.Signature)
                        LayoutEditorControl.ReplaceSignature(CurrentObjectPreset, ObjectIndex, false, CurrentObjectPreview);
                    break;
            }
        }

        /// <summary>
        /// Equality covers the component and the four preset and preview references, compared with
        /// ==. ObjectType and ObjectIndex do not take part.
        /// </summary>
        public override bool IsEqualTo(object obj)
        {
            if (obj is ReplaceAction)
            {
                var toCompare = obj as ReplaceAction;
                return (LayoutComponent == toCompare.LayoutComponent)
                    && (PreviousObjectPreset == toCompare.PreviousObjectPreset)
                    && (PreviousObjectPreview == toCompare.PreviousObjectPreview)
                    && (CurrentObjectPreset == toCompare.CurrentObjectPreset)
                    && (CurrentObjectPreview == toCompare.CurrentObjectPreview);
            }

            return false;
        }
    }
}
