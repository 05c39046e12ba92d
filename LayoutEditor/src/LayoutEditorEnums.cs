namespace LayoutEditor
{
    /// <summary>
    /// Which way an Action is replayed.
    /// </summary>
    public enum ActionType
    {
        Undo,
        Redo
    }

    /// <summary>
    /// Whether an AddDeleteAction recorded an add or a delete.
    /// </summary>
    public enum AddDeleteType
    {
        Add,
        Delete
    }

    /// <summary>
    /// The value a ResizeAction changed.
    /// </summary>
    public enum ResizeProperty
    {
        Width,
        Height,
        Stretching
    }

    /// <summary>
    /// The anchor a ChangeAnchorAction changed.
    /// </summary>
    public enum AnchorType
    {
        Left,
        Right,
        Top,
        Bottom,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// What a ChangeAnchorAction changed on its anchor.
    /// </summary>
    public enum ChangeType
    {
        ChangeAnchorValue,
        CheckUncheckAnchorUsage,
        CheckUncheckPercentageUsage
    }

    /// <summary>
    /// Direction of an UpDownAction in the z-order.
    /// </summary>
    public enum MovementDirection
    {
        Up,
        Down
    }

    /// <summary>
    /// The element a transform is generated for.
    /// </summary>
    public enum UserControlType
    {
        None,
        Object,
        Border,
        Control
    }

    /// <summary>
    /// The transformation the selected object is in while the mouse drags it.
    /// </summary>
    public enum ObjectTransformState
    {
        None,
        Translate,
        Scale,
        Rotate
    }

    /// <summary>
    /// Mouse mode of the workspace.
    /// </summary>
    public enum OperationMode
    {
        Select,
        Transform,
        Pan
    }

    /// <summary>
    /// Operation in progress in the editor.
    /// </summary>
    public enum OperationType
    {
        None
    }

    /// <summary>
    /// Product edition; it decides which objects the editor shows.
    /// </summary>
    public enum EditionType
    {
        Starter,
        Standard,
        Professional
    }

    /// <summary>
    /// The drop-down a list or a new object belongs to.
    /// </summary>
    public enum DropDownItemsType
    {
        None,
        Form,
        Orientation,
        TextWatermark,
        ImageWatermark,
        Overlay,
        Signature
    }

    /// <summary>
    /// The side measured from when an object has both horizontal side anchors.
    /// </summary>
    public enum HorizontalAnchorType
    {
        Left,
        Right
    }

    /// <summary>
    /// The side measured from when an object has both vertical side anchors.
    /// </summary>
    public enum VerticalAnchorType
    {
        Top,
        Bottom
    }

    /// <summary>
    /// Page orientation; its value is the layout preset's Orientation index.
    /// </summary>
    public enum Orientation
    {
        Portrait = 0,
        Landscape = 1
    }
}

namespace LayoutEditor
{
    /// <summary>
    /// The size value an aspect-ratio animation changes (stored as int in AnimationData.PropertyToModify).
    /// </summary>
    public enum AspectRatioAnimation
    {
        RelativeWidth,
        RelativeHeight
    }
}
