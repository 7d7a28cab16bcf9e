// Written from the callers (InitializationWizardController): the field values of the AD6684 chip (135) that the
// initialization wizard compares against and sets.
namespace Board.AD6684
{
    /// <summary>chip_app_mode: one DDC, two DDCs, variable IF (0 is full bandwidth, no DDC).</summary>
    public enum ChipAppMode
    {
        SingleA = 1,
        ComplexA = 2,
        VariableIf = 3
    }

    /// <summary>chip_dec_ratio: the chip decimation as an exponent of two; 0 decimates nothing.</summary>
    public enum ChipDecimationSetting
    {
        Bypass = 0
    }

    /// <summary>The clock divider (ClkDivBuffer): divide by one, two, four (7: eight).</summary>
    public enum ClkDivSetting
    {
        Div_1 = 0,
        Div_2 = 1,
        Div_4 = 3
    }

    /// <summary>ddc_N_c2r_en: the DDC's complex-to-real conversion.</summary>
    public enum C2REnableSetting
    {
        Disabled = 0,
        Enabled = 1
    }

    /// <summary>chan_pwr_mode: a channel's power mode (0 on, 3 powered down).</summary>
    public enum ChanPowerModeSetting
    {
        Standby = 2
    }

    /// <summary>ddc_N_i_sel / ddc_N_q_sel: the converter input of the DDC's I or Q path.</summary>
    public enum ChanSelIQ
    {
        Ad = 0,
        Bd = 1
    }

    /// <summary>jtx_quick_cfg_M: the JESD204B converter count M as an exponent of two.</summary>
    public enum DataConverters
    {
        OneConverter = 0,
        TwoConverters = 1,
        FourConverters = 2,
        EightConverters = 3
    }

    /// <summary>jtx_np_cfg: the JESD204B bits per sample N' less one (15: sixteen).</summary>
    public enum BitsPerSample
    {
        Eight_8_bits_per_sample = 7
    }

    /// <summary>ddc_N_dec_sel: the DDC decimation select (0 to 2: one to three steps); Div16's code counts as none.</summary>
    public enum DecimationSelectSetting
    {
        Div16 = 3
    }
}
