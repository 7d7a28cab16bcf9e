using System;
using System.Linq;
using DortaTor.IPMI;
using Xunit;

namespace DortaTor.IXNEBEX.HardwareControl.Tests
{
    public class FruDataTests
    {
        private static byte[] Image()
        {
            var fru = new FRU_Data();
            fru.BoardInfoArea.BoardManufacturer = "DortaTor";
            fru.BoardInfoArea.BoardProductName = "FMC loop card";
            fru.BoardInfoArea.BoardSerialNumber = "SN0042";
            fru.BoardInfoArea.BoardPartNumber = "LOOP-01";
            fru.MultiRecordArea.OfType<FMC_Subtype1>().Single().AddI2CDevice("EEPROM", 0x0A);
            return fru.Data.Select(b => b.Data).ToArray();
        }

        [Fact]
        public void ReadsBackTheEepromImageItWrites()
        {
            var image = Image();

            var fru = new FRU_Data(image);

            Assert.Equal("DortaTor", fru.BoardInfoArea.BoardManufacturer);
            Assert.Equal("FMC loop card", fru.BoardInfoArea.BoardProductName);
            Assert.Equal("SN0042", fru.BoardInfoArea.BoardSerialNumber);
            Assert.Equal("LOOP-01", fru.BoardInfoArea.BoardPartNumber);
            var device = Assert.Single(fru.MultiRecordArea.OfType<FMC_Subtype1>().Single().I2CDevices);
            Assert.Equal("EEPROM", device.Name);
            Assert.Equal(new[] { 0x0A }, device.Addresses);
            Assert.Equal(image, fru.Data.Select(b => b.Data).ToArray());
            Assert.Equal(0, image.Take(8).Sum(b => b) % 256);
        }

        [Fact]
        public void RejectsAMultiRecordWithABadChecksum()
        {
            var image = Image();
            var records = image[5] * 8;
            image[records + 5]++;

            var error = Assert.Throws<Exception>(() => new FRU_Data(image));
            Assert.Equal("Record Checksum failed on MultiRecord", error.Message);
        }
    }
}
