/*
 * Parses a comma-separated QuikEval EEPROM id string into named fields and validates its DC number
 * and class id. FromIdString picks one of two layouts by whether the second field is Cls, and the
 * private constructor rejects a bad DC number or class id before anything is stored. In the Cls
 * layout the values at index 3 and 4 become Version and Revision; otherwise they become
 * AdcInfoCode and FpgaLoad, and the pair not used stays null.
 */
using System;
using DortaTor.Csa.Exceptions;
using System.Text.RegularExpressions;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    public class QuikEvalEepromIdFields
    {
        private QuikEvalEepromIdFields(string partNumber, string dcNumber, string classId, string versionOrInfo, string revisionOrLoad, bool hasAdcInfoCode)
        {
            CheckDcNumber(dcNumber);
            CheckClassId(classId);
            HasAdcInfoCode = hasAdcInfoCode;
            PartNumber = partNumber;
            DcNumber = dcNumber;
            ClassId = classId;
            // hasAdcInfoCode decides which pair the two values fill; the other pair is set to
            // null.
            if (hasAdcInfoCode)
            {
                this.Version = null;
                this.Revision = null;
                this.AdcInfoCode = versionOrInfo;
                this.FpgaLoad = revisionOrLoad;
            }
            else
            {
                this.Version = versionOrInfo;
                this.Revision = revisionOrLoad;
                this.AdcInfoCode = null;
                this.FpgaLoad = null;
            }
            
        }

        public bool HasAdcInfoCode { get; private set;}

        public string PartNumber { get; private set; }

        public string DcNumber { get; private set; }

        public string ClassId { get; private set; }

        public string Version { get; private set; }

        public string Revision { get; private set; }

        public string AdcInfoCode { get; private set; }

        public string FpgaLoad { get; private set; }

        public static QuikEvalEepromIdFields FromIdString(string idString)
        {
            if (string.IsNullOrWhiteSpace(idString))
            {
                throw new Exception<LinduinoHardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "EEPROM ID string was invalid (blank or null)");
            }
            // Fields are not trimmed, so spaces around commas stay in the values and make the
            // exact Cls and DC comparisons fail; fields beyond those read are ignored.
            string[] fields = idString.Split(new char[] { ','});
            if(fields.Length < 5)
            {
                throw new Exception<LinduinoHardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "EEPROM ID string was invalid (not enought fields)");
            }
            // Example: PART1,Cls,D1234,01,02,DC1590 gives class D1234, version 01, revision 02 and
            // DC number DC1590.
            if (fields[1] == "Cls")
            {
                //Class Board ID was included
                if(fields.Length < 6)
                {
                    throw new Exception<LinduinoHardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "EEPROM ID string was invalid (not enought fields)");
                }
                // A field that is exactly DC means the number sits in the next field, as in
                // PART1,Cls,D1234,01,02,DC,DC1590; that value must still pass the DC check, so a
                // bare 1590 there is rejected.
                if (fields[5] == "DC")
                {
                    if (fields.Length < 7)
                    {
                        throw new Exception<LinduinoHardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "EEPROM ID string was invalid (not enought fields)");
                    }
                    else
                    {
                        return new QuikEvalEepromIdFields(fields[0], fields[6], fields[2], fields[3], fields[4], false);
                    }
                }
                return new QuikEvalEepromIdFields(fields[0], fields[5], fields[2], fields[3], fields[4], false);
            }
            // Without Cls, PART1,D1234,DC1590,A7,L2 gives class D1234, DC number DC1590, ADC info
            // code A7 and FPGA load L2.
            return new QuikEvalEepromIdFields(fields[0], fields[2], fields[1], fields[3], fields[4], true);

        }

        /// <summary>
        /// IsMatch is unanchored, so the pattern may appear anywhere: DC1590 and DC_1590 pass, and
        /// so does a longer value containing either.
        /// </summary>
        private void CheckDcNumber(string dcNumber)
        {
            if(!Regex.IsMatch(dcNumber, @"DC_?\d+"))
            {
                throw new Exception<LinduinoHardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "EEPROM ID string was invalid (bad DC number)");
            }
        }

        private void CheckClassId(string classId)
        {
            // Needs D or DC followed by digits somewhere in the value, e.g. D1234 or DC1234.
            if (!Regex.IsMatch(classId, @"DC?\d+"))
            {
                throw new Exception<LinduinoHardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "EEPROM ID string was invalid (bad Class ID)");
            }
        }
    }
}
