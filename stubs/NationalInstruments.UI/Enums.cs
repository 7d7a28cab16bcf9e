// Stand-in for the option enumerations of Measurement Studio's NationalInstruments.UI that the
// parts set; each one is read by the controls in NationalInstruments.UI.WindowsForms.
using System;

namespace NationalInstruments.UI
{
    /// <summary>What a numeric control does with a value outside its Range.</summary>
    public enum NumericOutOfRangeMode
    {
        /// <summary>The value is moved to the nearer end of the range.</summary>
        CoerceToRange,
        CoerceValue = CoerceToRange,
        Coerce = CoerceToRange,
        CoerceToNearestValidValue = CoerceToRange,
        Adjust = CoerceToRange,
        /// <summary>Values the user types are refused; values set by code are moved into the range.</summary>
        CoerceAndIgnoreChanges,
        /// <summary>The value is refused and the old one kept.</summary>
        Ignore,
        IgnoreUpdates = Ignore,
        PreventUserValue = Ignore,
    }

    /// <summary>What the user may do with a numeric edit; None (also Indicator, NoInteraction) makes it a read-only display.</summary>
    [Flags]
    public enum NumericEditInteractionModes
    {
        None = 0,
        NoInteraction = None,
        Indicator = None,
        /// <summary>The arrow keys step the value.</summary>
        ArrowKeys = 1,
        /// <summary>The user types a value.</summary>
        TextInput = 2,
        NoEdit = ArrowKeys,
        Default = ArrowKeys | TextInput,
    }

    /// <summary>When the text typed into a numeric edit is taken as its value: here always on Enter and when it loses focus.</summary>
    public enum NumericEditValidationMode
    {
        ValidateOnLostFocus,
        ValidateOnLeave = ValidateOnLostFocus,
        ValidateOnFocusLostOrEnter = ValidateOnLostFocus,
        MaximumCharacters = ValidateOnLostFocus,
    }

    /// <summary>What caused a value to change.</summary>
    public enum Action
    {
        /// <summary>Set from code through the Value property.</summary>
        OnAccessor,
        /// <summary>Typed by the user and accepted.</summary>
        KeyPressed,
        /// <summary>Stepped with the arrow keys.</summary>
        Increment,
        MouseButtonPressed,
        /// <summary>Set with the mouse, at the release of the button.</summary>
        MouseButtonReleased,
    }

    [Flags]
    public enum GraphInteractionModes
    {
        ZoomX = 1,
        ZoomY = 2,
        ZoomAroundPoint = 4,
        PanX = 8,
        PanY = 16,
        DragCursor = 32,
        DragAnnotationCaption = 64,
        EditRange = 128,
        Default = ZoomX | ZoomY | ZoomAroundPoint | PanX | PanY | DragCursor | DragAnnotationCaption | EditRange,
    }

    /// <summary>What dragging the mouse over a graph's plot area does.</summary>
    public enum GraphDefaultInteractionMode
    {
        ZoomXY,
        ZoomAroundPoint,
        PanXY,
    }

    public enum AxisMode
    {
        /// <summary>The range is the one set.</summary>
        Fixed,
        /// <summary>The range follows the data of the plots on the axis exactly.</summary>
        AutoScaleExact,
    }

    public enum ScaleType
    {
        Linear,
        Logarithmic,
    }

    /// <summary>Whether an axis lets the user zoom and pan along it.</summary>
    public enum ScaleInteractionMode
    {
        None,
        NoAction = None,
        /// <summary>Zoom and pan move along the axis; its range stays as set otherwise.</summary>
        FixedOnPan,
    }

    public enum YAxisPosition
    {
        Left,
        Right,
    }

    public enum LineStyle
    {
        Solid,
        Dot,
        None,
    }

    public enum ColorPrecedence
    {
        UserDefinedColor,
    }

    public enum FillStyle
    {
        Solid,
        VerticalGradient,
    }

    public enum AnnotationInteractionMode
    {
        None,
    }

    public enum BoundsAlignment
    {
        None,
    }

    public enum LegendItemLayoutMode
    {
        Automatic,
    }

    public enum Border
    {
        Default,
        None,
    }

    public enum CaptionPosition
    {
        Top,
        Left,
    }

    public enum VerticalCaptionOrientation
    {
        Left,
        Right,
    }

    public enum LedStyle
    {
        Round,
        Round3D,
    }

    public enum TankStyle
    {
        Flat,
        Raised3D,
    }

    public enum NumericScalePosition
    {
        Left,
        Right,
    }

    [Flags]
    public enum LinearNumericPointerInteractionModes
    {
        None = 0,
        /// <summary>The user drags the level with the mouse.</summary>
        DragPointer = 1,
        /// <summary>A dragged level snaps to whole numbers.</summary>
        SnapPointer = 2,
    }
}
