/*
 * Swaps a layout component's measurement unit so the same call serves both undo and redo.
 */
using System;
using NovaPDFComponent.BordersComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent;
using NovaPDFUtils.NovaUtil;

namespace LayoutEditor
{
    class ChangeUnitAction:Action
    {
        #region public fields

        public ComboData NewUnit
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
            
            // NewUnit goes onto the component and the replaced unit is kept in NewUnit, so the
            // next call swaps them back. actionType is never read, so correct results depend on
            // undo and redo calls alternating.
            ComboData oldUnits = LayoutComponent.UnitView;
            LayoutComponent.UnitView = NewUnit;
            NewUnit = oldUnits;            
        }
        
        public override bool IsEqualTo(object obj)
        {
            if (obj is ChangeUnitAction == true)
            {
                ChangeUnitAction action = obj as ChangeUnitAction;
                // NewUnit changes after every PerformAction, so equality depends on how often the
                // action has run.
                return (LayoutComponent == action.LayoutComponent && NewUnit == action.NewUnit);
            }
            return false;
        }
        #endregion
    }
}
