/*
 * Round-trips FRU EEPROM images through FRU_Data. The Image helper fills the board info area and
 * adds one I2C device to the FMC subtype-1 multirecord; the tests parse that image back and
 * compare fields and bytes. Other tests check that I2C devices merge and are removed by name
 * regardless of case, that DC output fields survive a round trip and raise DataChanged once per
 * set, and that a changed multirecord byte is rejected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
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
            // Data holds objects with a Data byte each; flattening them gives the raw EEPROM
            // image.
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
            // Reserializing the parsed image yields the same bytes, so parsing loses nothing.
            Assert.Equal(image, fru.Data.Select(b => b.Data).ToArray());
            // The first eight bytes are the IPMI FRU common header, whose checksum byte makes
            // their sum 0 modulo 256.
            Assert.Equal(0, image.Take(8).Sum(b => b) % 256);
        }

        [Fact]
        public void ReadsBackAnI2cDeviceAtAddress15AddedAndRemovedByLowercaseName()
        {
            var fru = new FRU_Data();
            var devices = fru.MultiRecordArea.OfType<FMC_Subtype1>().Single();
            devices.AddI2CDevice("EEPROM", 0x0F);
            // Adding under the same name in lower case joins the first device instead of creating
            // a second one.
            devices.AddI2CDevice("eeprom", 0x0A);
            devices.AddI2CDevice("TEMP", 0x01);
            // Removal matches "TEMP" through its lower-case name.
            devices.RemoveI2CDevice("temp");
            var image = fru.Data.Select(b => b.Data).ToArray();

            // The parse runs on a task with a 10-second wait, so a parse that never ends fails the
            // test instead of hanging it.
            var read = Task.Run(() => new FRU_Data(image));

            Assert.True(read.Wait(10000), "Reading the image did not end");
            var device = Assert.Single(read.Result.MultiRecordArea.OfType<FMC_Subtype1>().Single().I2CDevices);
            Assert.Equal("EEPROM", device.Name);
            // The device keeps its first spelling, and its addresses come back as 0x0A then 0x0F,
            // not in the order they were added.
            Assert.Equal(new[] { 0x0A, 0x0F }, device.Addresses);
        }

        [Fact]
        public void ADcOutputStoresItsNominalVoltageAndReportsEveryChange()
        {
            var fru = new FRU_Data();
            int changes = 0;
            fru.DataChanged += () => changes++;
            var output = fru.MultiRecordArea.OfType<DC_Output>().First();

            output.NominalVoltage = 1.15;
            output.Standby = true;
            output.OutputNumber = 6;

            // Three property sets give three DataChanged events.
            Assert.Equal(3, changes);
            var read = new FRU_Data(fru.Data.Select(b => b.Data).ToArray()).MultiRecordArea.OfType<DC_Output>().First();
            Assert.Equal(1.15, read.NominalVoltage);
            Assert.True(read.Standby);
            Assert.Equal(6, read.OutputNumber);
        }

        [Fact]
        public void RejectsAMultiRecordWithABadChecksum()
        {
            var image = Image();
            // Byte 5 of the common header gives the multirecord area's offset in 8-byte units.
            var records = image[5] * 8;
            // Byte 5 of a multirecord follows its five-byte header, so changing it breaks the
            // record's data checksum and leaves the header checksum intact.
            image[records + 5]++;

            var error = Assert.Throws<Exception>(() => new FRU_Data(image));
            Assert.Equal("Record Checksum failed on MultiRecord", error.Message);
        }
    }
}
