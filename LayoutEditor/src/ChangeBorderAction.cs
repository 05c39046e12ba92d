/*
 * Undoes and redoes a change to a layout component's border. It keeps both the previous and the
 * new border preset together with each one's use-border flag. Undo applies the previous pair and
 * Redo the new one. Each sets UseBorderView, points the component at the preset through
 * ChangeBorderReference, and then calls AddBorder on the editor's workspace. IsEqualTo matches
 * only when all six stored values are equal.
 */
using System;
using NovaPDFComponent.BordersComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent;

namespace LayoutEditor
{
    public class ChangeBorderAction : Action
    {
        #region public fields

        public LayoutEditorControl LayoutEditor
        {
            get;
            set;
        }
        

        public bool UseBorder
        {
            get;
            set;
        }

        public bool PreviousUseBorder
        {
            get;
            set;
        }

        public BordersPreset PreviousBorder
        {
            get;
            set;
        }

        public BordersPreset Border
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
            switch (actionType)
            {
                case ActionType.Undo:
                    // UseBorderView is written to true only when it is currently false, so a
                    // component already showing a border is not set again. Turning it off is
                    // written every time.
                    if (PreviousUseBorder)
                    {
                        if (LayoutComponent.UseBorderView == false)
                        {
                            LayoutComponent.UseBorderView = true;
                        }
                    }
                    else
                    {
                        LayoutComponent.UseBorderView = false;
                    }

                    // The reference is switched before AddBorder, so the workspace receives the
                    // component while it already refers to PreviousBorder.
                    LayoutEditor.ChangeBorderReference(PreviousBorder, LayoutComponent);
                    LayoutEditor.workspace.AddBorder(LayoutComponent);
                    break;

                case ActionType.Redo:
                    if (UseBorder)
                    {
                        if (LayoutComponent.UseBorderView == false)
                        {
                            LayoutComponent.UseBorderView = true;
                        }
                    }
                    else
                    {
                        LayoutComponent.UseBorderView = false;
                    }

                    // Same order as Undo, but using the new preset and flag.
                    LayoutEditor.ChangeBorderReference(Border, LayoutComponent);
                    LayoutEditor.workspace.AddBorder(LayoutComponent);
                    break;

            }
           
        }
        
        public override bool IsEqualTo(object obj)
        {
            if (obj is ChangeBorderAction == true)
            {
                ChangeBorderAction action = obj as ChangeBorderAction;
                return (LayoutComponent == action.LayoutComponent && LayoutEditor == action.LayoutEditor &&
                    Border == action.Border && 
                    UseBorder == action.UseBorder && 
                    PreviousBorder == action.PreviousBorder && 
                    PreviousUseBorder == action.PreviousUseBorder);
            }
            return false;
        }
        #endregion

    }
}
