/*
 * Two small value holders. One is a combo-box entry that shows a caption while carrying a byte.
 * The other is a bag of four settings, filled through its constructor or its setters.
 */
using System.Windows.Forms;
using DortaTor.HSC.SPI.Backend;
using NationalInstruments.UI.WindowsForms;

internal class ComboBoxItem
{
    private byte number;
    private string display;

    public ComboBoxItem(byte b, string s)
    {
        this.number = b;
        this.display = s;
    }

    /// <summary>
    /// A combo box that has no display member set renders each item with ToString, so the caption
    /// is what the user sees; getValue returns the byte behind the chosen entry.
    /// </summary>
    public override string ToString()
    {
        return this.display;
    }

    public byte getValue()
    {
        return this.number;
    }
}

internal class JesdParams
{
    private byte f;
    private byte s;
    private double pclk;
    private double bitrate;

    public double Pclk
    {
        get { return this.pclk; }
        set { this.pclk = value; }
    }

    public double Bitrate
    {
        get { return this.bitrate; }
        set { this.bitrate = value; }
    }

    public byte S
    {
        get { return this.s; }
        set { this.s = value; }
    }

    public byte F
    {
        get { return this.f; }
        set { this.f = value; }
    }

    public JesdParams(double pclk, double bitrate, byte f, byte s)
    {
        this.pclk = pclk;
        this.bitrate = bitrate;
        this.f = f;
        this.s = s;
    }

    /// <summary>
    /// The parameterless form leaves every field at zero, for callers that fill the values through
    /// the setters.
    /// </summary>
    public JesdParams()
    {
    }
}
