// Written from the callers (InitializationWizardController): the field values of the AD6684 chip (135) that the
// initialization wizard compares against and sets.
namespace Board.AD6684
{
    /// <summary>chip_app_mode: full bandwidth (no DDC), one DDC, two DDCs, variable IF.</summary>
    public enum ChipAppMode
    {
        FullBandwidth = 0,
        SingleA = 1,
        ComplexA = 2,
        VariableIf = 3
    }

    /// <summary>chip_dec_ratio: the chip decimation as an exponent of two; 0 decimates nothing.</summary>
    public enum ChipDecimationSetting
    {
        Bypass = 0
    }

    /// <summary>The clock divider (ClkDivBuffer): divide by one, two, four or eight.</summary>
    public enum ClkDivSetting
    {
        Div_1 = 0,
        Div_2 = 1,
        Div_4 = 3,
        Div_8 = 7
    }

    /// <summary>ddc_N_c2r_en: the DDC's complex-to-real conversion.</summary>
    public enum C2REnableSetting
    {
        Disabled = 0,
        Enabled = 1
    }

    /// <summary>chan_pwr_mode: a channel's power mode.</summary>
    public enum ChanPowerModeSetting
    {
        PowerOn = 0,
        Standby = 2,
        PowerDown = 3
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

    /// <summary>jtx_np_cfg: the JESD204B bits per sample N' less one.</summary>
    public enum BitsPerSample
    {
        Eight_8_bits_per_sample = 7,
        Sixteen_16_bits_per_sample = 15
    }

    /// <summary>ddc_N_dec_sel: the DDC decimation select; Div16's code counts as no decimation step.</summary>
    public enum DecimationSelectSetting
    {
        Div2 = 0,
        Div4 = 1,
        Div8 = 2,
        Div16 = 3
    }
}
