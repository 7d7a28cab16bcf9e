/*
 * Enumerations used by device block diagrams: the image and style a chip uses, the kind of shape a
 * block is, grouping colours, above or below placement, how text values are formatted, signal
 * routing, signalling and mixer direction. The last three enums give each value a Description
 * attribute, whose display text can be read through System.ComponentModel.
 */
using System;
using System.ComponentModel;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations
{
    public enum ChipImageOption
    {
        RALDARENLogo,
        Sensor,
        ADC,
        Amplifier,
        Clock,
        DAC,
        Filter,
        PLL
    }

    public enum ChipStyleOption
    {
        Primary,
        Secondary,
        SecondaryNonSelectable
    }

    public enum DeviceBlockShapeTypes
    {
        Board,
        Chip,
        Path,
    }

    public enum CustomBlockShapes
    {
        Rectangle,
        Triangle,
        Circle,
        Path,
        Custom
    }

    public enum VisualGroupingColors
    {
        Visual,
        Selection,
        Widget
    }

    public enum VerticalPosition
    {
        Above,
        Below
    }

    public enum TextFormat
    {
        Frequency,
        Hex,
        Numeric,
        Custom
    }

    /// <summary>
    /// Each name pairs the input side with the output side, and Diff stands for a differential
    /// pair, as each Description spells out.
    /// </summary>
    public enum BlockSignalRoutingType
    {
        [Description("Single input to single output")]
        OneInOneOut,

        [Description("Two inputs to two outputs")]
        TwoInTwoOut,

        [Description("Differential input to single output")]
        DiffInOneOut,

        [Description("Differential input to differential outputs")]
        DiffInDiffOut,

        [Description("Single input to differential outputs")]
        OneInDiffOut,
    }

    public enum SignalingType
    {
        [Description("Single Ended")]
        SingleEnded,

        [Description("Differential")]
        Differential
    }

    public enum MixerConversionDirection
    {
        [Description("Up Convert")]
        UpConvert,

        [Description("Down Convert")]
        DownConvert
    }
}
