/*
 * Sample layout of one channel, held in ChannelInfo.DataFormat; a plain struct with only public
 * fields and no contract attributes.
 */
namespace DortaTor.Csa.WCFServiceUtility.InfoObjects
{
    public struct DataFormat
    {
        public uint length;
        public uint bits;
        public uint shift;
        public bool is_signed;
        public bool is_fully_defined;
        public bool is_be;
        public bool with_scale;
        public double scale;
        public uint repeat;
    }
}
