/*
 * Records adding or removing one layout object so the step can be undone and redone. PerformAction
 * puts the object back when undoing a delete or redoing an add. It picks the LayoutEditorControl
 * method by the preset's concrete type and passes it the stored component and preview. Every other
 * combination deletes the component instead. IsEqualTo treats two actions as the same step when
 * all five stored values match, comparing the objects by reference.
 */
using System;
using WAFramework;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
namespace LayoutEditor
{
    class AddDeleteAction:Action
    {
        #region public fields

        public LayoutEditorControl LayoutEditorControl
        {
            get;
            set;
        }

        public Preset ObjectPreset
        {
            get;
            set;
        }

        public Object ObjectPreview
        {
            get;
            set;
        }

        public AddDeleteType AddDeleteType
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
            // Undo of Delete and Redo of Add both recreate the object. Undo of Add, Redo of Delete
            // and any other action type fall through to Delete.
            if ((actionType == ActionType.Undo && AddDeleteType == LayoutEditor.AddDeleteType.Delete) ||
                (actionType == ActionType.Redo && AddDeleteType == LayoutEditor.AddDeleteType.Add))
            {
                // A preset that is none of the four checked types adds nothing.
                if (ObjectPreset is NovaPDFComponent.OverlaysComponentNamespace.OverlaysPreset)
                {
                    LayoutEditorControl.AddOverlayLayout(ObjectPreset, LayoutComponent, ObjectPreview);
                }
                else if (ObjectPreset is NovaPDFComponent.SignaturesComponentNamespace.SignaturesPreset)
                {
                    LayoutEditorControl.AddSignatureLayout(ObjectPreset, LayoutComponent, ObjectPreview);
                }
                else if (ObjectPreset is NovaPDFComponent.TextWatermarksComponentNamespace.TextWatermarksPreset)
                {
                    LayoutEditorControl.AddTextWTMLayout(ObjectPreset, LayoutComponent, ObjectPreview);

                }
                else if (ObjectPreset is NovaPDFComponent.ImageWatermarksComponentNamespace.ImageWatermarksPreset)
                {
                    LayoutEditorControl.AddImageWTMPreset(ObjectPreset, LayoutComponent, ObjectPreview);

                }
            }
            else
            {
                LayoutEditorControl.Delete(LayoutComponent);
            }
        }
        
        public override bool IsEqualTo(object obj)
        {
            // Any object that is not an AddDeleteAction, including null, gives false.
            if (obj is AddDeleteAction == true)
            {
                AddDeleteAction action = obj as AddDeleteAction;
                return (LayoutComponent == action.LayoutComponent && ObjectPreset == action.ObjectPreset && LayoutEditorControl == action.LayoutEditorControl &&
                    ObjectPreview == action.ObjectPreview && AddDeleteType == action.AddDeleteType);
            }
            return false;
        }
        #endregion
    }
}
