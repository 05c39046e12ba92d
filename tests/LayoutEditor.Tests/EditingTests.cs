using LayoutEditor;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFUtils.NovaUtil;
using Xunit;

namespace LayoutEditor.Tests
{
    /// <summary>
    /// The layout editor's own editing logic that does not touch WPF: moving an object (its anchors,
    /// converted into each anchor's unit) and the undo/redo steps the workspace records.
    /// The workspace, its undo stack (Workspace.AddAction, LayoutEditorControl.UndoButton_Click) and
    /// the profile loading/saving live in WPF controls and are not reachable here.
    /// </summary>
    public class EditingTests
    {
        private static readonly ComboData Millimeters = new ComboData((int)MeasurementUnit.Millimeter, "mm");
        private static readonly ComboData Centimeters = new ComboData((int)MeasurementUnit.Centimeter, "cm");

        // An A4 form (sizes in thousandths of a millimetre) whose object is anchored left and top.
        private static LayoutComponent NewComponent()
        {
            LayoutComponent component = new LayoutComponent();
            component.FormWidthView = 210000;
            component.FormHeightView = 297000;
            component.UnitView = Centimeters;
            component.LeftAnchorCheckView = true;
            component.LeftAnchorValueView = 1.0;
            component.TopAnchorCheckView = true;
            component.TopAnchorValueView = 2.0;
            return component;
        }

        [Fact]
        public void MoveShiftsEachCheckedAnchorInItsOwnUnit()
        {
            LayoutComponent component = NewComponent();
            component.RightAnchorCheckView = true;
            component.RightAnchorPercentView = true;
            component.RightAnchorValueView = 50;
            component.VerticalAnchorCheckView = true;
            component.BottomAnchorValueView = 5;

            // A drag of one inch right and half an inch down (96 and 48 device-independent pixels).
            Utils.UpdateAnchorsValues(component, 96, 48);

            Assert.Equal(3.54, component.LeftAnchorValueView, 6);
            Assert.Equal(3.27, component.TopAnchorValueView, 6);
            // The right anchor is a percentage of the 210 mm width and shrinks by 25.4 mm of it.
            Assert.Equal(50 - 25.4 / 210 * 100, component.RightAnchorValueView, 6);
            // The vertical centre offset runs the other way along y.
            Assert.Equal(-1.27, component.VerticalAnchorValueView, 6);
            Assert.Equal(5, component.BottomAnchorValueView);
        }

        [Fact]
        public void ChangeUnitIsUndoneAndRedone()
        {
            LayoutComponent component = NewComponent();
            component.UnitView = Millimeters;
            component.UnitView = Centimeters;
            // Workspace.Redraw records a unit change with the unit it replaced.
            ChangeUnitAction action = new ChangeUnitAction() { LayoutComponent = component, NewUnit = component.PreviousUnit };

            action.PerformAction(ActionType.Undo);
            Assert.Same(Millimeters, component.UnitView);

            action.PerformAction(ActionType.Redo);
            Assert.Same(Centimeters, component.UnitView);
        }

        [Fact]
        public void ResizeIsUndoneAndRedoneByItsDelta()
        {
            LayoutComponent component = NewComponent();
            component.WidthView = 0.25;
            component.WidthView = 0.4;
            ResizeAction action = new ResizeAction()
            {
                LayoutComponent = component,
                ResizeProperty = ResizeProperty.Width,
                ResizeValue = component.WidthView - component.PreviousWidth
            };

            action.PerformAction(ActionType.Undo);
            Assert.Equal(0.25, component.WidthView, 9);
            Assert.Equal(0, component.HeightView);

            action.PerformAction(ActionType.Redo);
            Assert.Equal(0.4, component.WidthView, 9);
        }

        [Fact]
        public void StretchingResizeRestoresAllFourFactors()
        {
            LayoutComponent component = NewComponent();
            ResizeAction action = new ResizeAction()
            {
                LayoutComponent = component,
                ResizeProperty = ResizeProperty.Stretching,
                UndoStretchingValues = new double[] { 1.0, 1.1, 1.2, 1.3 },
                RedoStretchingValues = new double[] { 2.0, 2.1, 2.2, 2.3 }
            };

            action.PerformAction(ActionType.Undo);
            Assert.Equal(new[] { 1.0, 1.1, 1.2, 1.3 }, Factors(component));

            action.PerformAction(ActionType.Redo);
            Assert.Equal(new[] { 2.0, 2.1, 2.2, 2.3 }, Factors(component));
        }

        private static double[] Factors(LayoutComponent component)
        {
            return new[] { component.RotationXStretchingView, component.RotationYStretchingView, component.XStretchingView, component.YStretchingView };
        }

        [Fact]
        public void AnchorValueStepsByItsDeltaAndToggleFlipsEitherWay()
        {
            LayoutComponent component = NewComponent();
            ChangeAnchorAction value = new ChangeAnchorAction() { LayoutComponent = component, Anchor = AnchorType.Top, ChangeType = ChangeType.ChangeAnchorValue, AnchorValue = 0.5 };
            ChangeAnchorAction toggle = new ChangeAnchorAction() { LayoutComponent = component, Anchor = AnchorType.Left, ChangeType = ChangeType.CheckUncheckAnchorUsage };

            value.PerformAction(ActionType.Undo);
            toggle.PerformAction(ActionType.Undo);
            Assert.Equal(1.5, component.TopAnchorValueView, 9);
            Assert.False(component.LeftAnchorCheckView);

            value.PerformAction(ActionType.Redo);
            toggle.PerformAction(ActionType.Redo);
            Assert.Equal(2.0, component.TopAnchorValueView, 9);
            Assert.True(component.LeftAnchorCheckView);
        }

        [Fact]
        public void RenameIsUndoneAndRedone()
        {
            LayoutComponent component = NewComponent();
            RenameAction action = new RenameAction() { LayoutComponent = component, PreviousName = "Draft", NewName = "Confidential" };

            action.PerformAction(ActionType.Undo);
            Assert.Equal("Draft", component.PresetNameView);

            action.PerformAction(ActionType.Redo);
            Assert.Equal("Confidential", component.PresetNameView);
        }

        [Fact]
        public void UnitChangesMatchOnlyForTheSameComboItem()
        {
            // AddAction keeps the redo tail when the new step equals the next one; units are
            // compared by reference.
            LayoutComponent component = NewComponent();
            ChangeUnitAction first = new ChangeUnitAction() { LayoutComponent = component, NewUnit = Millimeters };

            Assert.True(first.IsEqualTo(new ChangeUnitAction() { LayoutComponent = component, NewUnit = Millimeters }));
            Assert.False(first.IsEqualTo(new ChangeUnitAction() { LayoutComponent = component, NewUnit = new ComboData(Millimeters.Index, "mm") }));
            Assert.False(first.IsEqualTo(new ResizeAction() { LayoutComponent = component }));
        }
    }
}
