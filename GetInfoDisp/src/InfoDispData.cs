/*
 * Holds the status of one display device, reached either by IP address or by COM port, and turns
 * its raw codes and counters into readable text. An InfoDispData is created empty (the form
 * XmlSerializer needs) or from a SearchRespData, which fills identity, network addresses and
 * firmware versions. The remaining status fields are filled through their public setters. Helper
 * methods map byte codes and half-hour counters to strings. ToString joins these into a
 * fixed-width report, using TimingReport for the frequencies and the revision parsers to decide
 * whether the FPGA section appears. InfoItem is a separate title and message pair.
 */
using Misc.Information;
using Misc.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml.Serialization;

namespace GetInfoDisp
{
    /// <summary>
    /// 情報表示を格納するクラス
    /// </summary>
    public class InfoItem
    {
        /// <summary>
        /// Both strings start as empty strings rather than null, so an item made with the
        /// parameterless constructor still yields text when read.
        /// </summary>
        public string Title { get; set; } = string.Empty;
        public string Msg { get; set; } = string.Empty;

        /// <summary>
        /// A public parameterless constructor lets XmlSerializer and object initializers create the
        /// item.
        /// </summary>
        public InfoItem()
        {
        }

        public InfoItem(string title, string msg)
        {
            Title = title;
            Msg = msg;
        }
    }

    /// <summary>
    /// InfoDispから取得したデータを格納するクラス
    /// </summary>
    [XmlRoot("InfoDispDevice")]
    public class InfoDispData
    {
        /// <summary>
        /// EndPoint and Error carry XmlIgnore, so they are left out of the InfoDispDevice XML and
        /// are lost when the object is saved and loaded back.
        /// </summary>
        [XmlIgnore]
        public IPEndPoint EndPoint { get; set; }

        [XmlIgnore]
        public Exception Error { get; set; }

        /// <summary>
        /// When true, ToString prints "COM" as the connection instead of IPAddress.
        /// </summary>
        public bool IsGetRS232C { get; set; }

        /// <summary>
        /// COMポート設定
        /// </summary>
        public ComPortData ComPort { get; set; }

        /// <summary>
        /// Together with ModelName, this decides whether ToString adds the FPGA board section:
        /// series 0x86, or series 0x00 with model exactly "PN-V553".
        /// </summary>
        public byte SeriesCode { get; set; }
        public string ModelName { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to a destination built from ID_ALL until a reading replaces it. ToString prints
        /// it through its own ToString.
        /// </summary>
        public NECBinaryDestination MonitorID { get; set; } = new NECBinaryDestination(NECBinaryDestination.DesticationDef.ID_ALL);
        public string IPAddress { get; set; } = string.Empty;
        /// <summary>
        /// The SearchRespData constructor fills this as six uppercase hex pairs joined by colons.
        /// It stays empty when the source bytes are missing or too short.
        /// </summary>
        public string MacAddress { get; set; } = string.Empty;
        /// <summary>
        /// The constructor fills this from the bytes of Fw2IpAddr, written as decimals and joined
        /// by dots.
        /// </summary>
        public string Fw2IPAddress { get; set; } = string.Empty;
        public string Fw2MacAddress { get; set; } = string.Empty;
        public string Revision { get; set; } = string.Empty;
        public string Fw1Version { get; set; } = string.Empty;
        public string Fw2Version { get; set; } = string.Empty;
        public string Fw3Version { get; set; } = string.Empty;
        public string Fw4Version { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        /// <summary>
        /// Raw self-diagnosis codes, each decoded by GetSelfDiagnosisStatus. An empty list prints
        /// no status lines in ToString.
        /// </summary>
        public List<byte> SelfDiagnosisStatus { get; set; } = new List<byte>();

        /// <summary>
        /// Both counters are in half-hour units, so 1 means 30 minutes. GetHoursRunningOn and
        /// GetHoursRunningTotal convert them.
        /// </summary>
        public ushort HoursRunningOn { get; set; }
        public ushort HoursRunningTotal { get; set; }
        public ushort InputSource { get; set; }
        /// <summary>
        /// When HResolution and VResolution are both 0, ToString reports "No Signal" instead of a
        /// resolution.
        /// </summary>
        public ushort HResolution { get; set; }
        public ushort VResolution { get; set; }
        public byte PowerStatus { get; set; }
        /// <summary>
        /// Created up front so ToString can always call GetHFreq and GetVFreq on it.
        /// </summary>
        public TimingReport Timing { get; set; } = new TimingReport();
        public byte PowerSaveMode { get; set; }
        /// <summary>
        /// Starts as UNKOWN, which ToString reports as an abnormal setting unless it is replaced
        /// with WITH_FPGA or WITHOUT_FPGA.
        /// </summary>
        public HW_TYPE HwType { get; set; } = HW_TYPE.UNKOWN;
        /// <summary>
        /// Values are in degrees Celsius. GetCurrentTemperatureF converts them for the Fahrenheit
        /// text.
        /// </summary>
        public List<float> CurrentTemps { get; set; } = new List<float>();
        public bool IsFpga { get; set; } = false;

        public byte FanCtrlSetting { get; set; }
        public byte FanSpeed { get; set; }
        /// <summary>
        /// ToString joins these strings with ", " as they are, with no decoding.
        /// </summary>
        public List<string> FanStatus { get; set; } = new List<string>();
        /// <summary>
        /// Each sensor value is printed in ToString as whole degrees with a "C" suffix, followed by
        /// its paired Diff value.
        /// </summary>
        public ushort FanCtrlSensor1 { get; set; }
        public ushort FanCtrlSensor1Diff { get; set; }
        public ushort FanCtrlSensor2 { get; set; }
        public ushort FanCtrlSensor2Diff { get; set; }
        public ushort FanCtrlSensor3 { get; set; }
        public ushort FanCtrlSensor3Diff { get; set; }


        /// <summary>
        /// Required by XmlSerializer. Every field keeps its initializer default.
        /// </summary>
        public InfoDispData()
        {
        }

        /// <summary>
        /// Copies only the search-response fields. Serial number, diagnosis, power, timing,
        /// temperature and fan fields keep their defaults.
        /// </summary>
        public InfoDispData(SearchRespData srd)
        {
            // A null response leaves the object as the parameterless constructor would.
            if (srd != null)
            {
                SeriesCode = srd.Series;
                ModelName = srd.PjName;
                IPAddress = srd.IPAddress;
                // At least six elements are needed and only the first six are used. For example,
                // bytes 00 1A 2B 3C 4D 5E give "00:1A:2B:3C:4D:5E".
                if ((srd.MacAddress != null) && (srd.MacAddress.Length > 5))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // This appends to the empty initial value, so the constructor must run
                        // only once per object for the text to be right.
                        MacAddress += srd.MacAddress[i].ToString("X2");
                        MacAddress += ":";
                    }
                    MacAddress += srd.MacAddress[5].ToString("X2");
                }
                // BitConverter.GetBytes follows the machine's byte order, so on a little-endian
                // host the lowest-order byte is printed first.
                Fw2IPAddress = string.Join(
                    ".",
                    BitConverter.GetBytes(srd.Fw2IpAddr));
                if ((srd.Fw2MacAddress != null) && (srd.Fw2MacAddress.Length > 5))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Fw2MacAddress += srd.Fw2MacAddress[i].ToString("X2");
                        Fw2MacAddress += ":";
                    }
                    Fw2MacAddress += srd.Fw2MacAddress[5].ToString("X2");
                }
                Revision = srd.Revision;
                Fw1Version = srd.Fw1Version;
                Fw2Version = srd.Fw2Version;
                Fw3Version = srd.Fw3Version;
                Fw4Version = srd.Fw4Version;
            }
        }

        /// <summary>
        /// Returns the number after a leading "R" and before the first dot of Revision. "R1.205"
        /// gives 1, and text that does not match, such as "1.205" or "", gives 0.
        /// </summary>
        public int GetMajorOfRevision()
        {
            int major = 0;
            System.Text.RegularExpressions.MatchCollection mc =
                System.Text.RegularExpressions.Regex.Matches(
                    Revision,
                    @"^R(?<major>\d+)\.\d+");
            // The named group is the only capture group, so Groups[1] is the major digits.
            if ((mc.Count > 0) && mc[0].Success && (mc[0].Groups.Count > 1) && mc[0].Groups[1].Success)
            {
                int tmp = 0;
                // Digits too long for an int make TryParse fail, and 0 is returned in that case.
                if (int.TryParse(mc[0].Groups[1].Value, out tmp))
                {
                    major = tmp;
                }
            }
            return major;
        }

        /// <summary>
        /// Returns the digits after the first dot of an "R&lt;digits&gt;.&lt;digits&gt;" revision.
        /// "R1.205" gives 205, and any non-matching text or an int overflow gives 0.
        /// </summary>
        public int GetMinorOfRevision()
        {
            int minor = 0;
            System.Text.RegularExpressions.MatchCollection mc =
                System.Text.RegularExpressions.Regex.Matches(
                    Revision,
                    @"^R\d+\.(?<minor>\d+)");
            if ((mc.Count > 0) && mc[0].Success && (mc[0].Groups.Count > 1) && mc[0].Groups[1].Success)
            {
                int tmp = 0;
                if (int.TryParse(mc[0].Groups[1].Value, out tmp))
                {
                    minor = tmp;
                }
            }
            return minor;
        }

        /// <summary>
        /// Formats each Celsius reading with one decimal and a "C" suffix, joined by ", ". For
        /// example, 25 and 31.46 give "25.0C, 31.5C", and an empty list gives an empty string.
        /// </summary>
        public string GetCurrentTemperature()
        {
            List<string> temps = new List<string>();
            foreach (float f in CurrentTemps)
            {
                // ToString("F1") uses the current culture, so the decimal separator may be a comma
                // on some systems.
                temps.Add(f.ToString("F1") + "C");
            }
            return string.Join(", ", temps);
        }

        public string GetCurrentTemperatureF()
        {
            List<string> temps = new List<string>();
            foreach (float f in CurrentTemps)
            {
                // For example, 25.0 Celsius gives 9*25/5+32 = 77.0, printed as "77.0F".
                float fahrenheit = 9.0f * f / 5.0f + 32.0f;
                temps.Add(fahrenheit.ToString("F1") + "F");
            }
            return string.Join(", ", temps);
        }

        /// <summary>
        /// Decodes every stored code in order and puts a line break after each one, including the
        /// last. An empty list returns an empty string.
        /// </summary>
        public string GetAllSelfDiagnosisStatus()
        {
            string status = string.Empty;
            foreach (byte data in SelfDiagnosisStatus)
            {
                status += GetSelfDiagnosisStatus(data);
                status += Environment.NewLine;
            }
            return status;
        }

        /// <summary>
        /// Maps one self-diagnosis byte to its description. 0x00 is "Normal", and any code not
        /// listed, such as 0xEE or 0x73, is "Unknown Error".
        /// </summary>
        public string GetSelfDiagnosisStatus(byte sts)
        {
            string status = string.Empty;

            switch (sts)
            {
                case 0x00:
                    status = "Normal";
                    break;
                case 0x70:
                    status = "Standby-power +3.3V abnormality";
                    break;
                case 0x71:
                    status = "Standby-power +5V abnormality";
                    break;
                case 0x72:
                    status = "Panel-power +12V abnormality";
                    break;
                case 0x78:
                    status = "Inverter power/Option slot2 power +24V Abnormality";
                    break;
                case 0x80:
                    status = "Cooling Fan-1 abnormality";
                    break;
                case 0x81:
                    status = "Cooling Fan-2 abnormality";
                    break;
                case 0x82:
                    status = "Cooling Fan-3 abnormality";
                    break;
                case 0x83:
                    status = "Compute Module cooling abnormality";
                    break;
                case 0x90:
                    status = "Inverter abnormality";
                    break;
                case 0x91:
                    status = "LED Backlight abnormality";
                    break;
                case 0xA0:
                    status = "Temperature abnormality - shutdown";
                    break;
                case 0xA1:
                    status = "Temperature abnormality - half brightness";
                    break;
                case 0xA2:
                    status = "SENSOR reached user had specified temperature";
                    break;
                case 0xB0:
                    status = "No signal";
                    break;
                case 0xD0:
                    status = "Log buffer reduction error";
                    break;
                case 0xD1:
                    status = "RTC error";
                    break;
                case 0xE0:
                    status = "EEPROM error";
                    break;
                case 0xE4:
                    status = "CPLD error";
                    break;
                case 0xE5:
                    status = "HDMI SW1 error";
                    break;
                case 0xE6:
                    status = "HDMI SW2 error";
                    break;
                case 0xE7:
                    status = "Scalar DP block abnormal";
                    break;
                case 0xE8:
                    status = "Garnet EEPROM Error";
                    break;
                // These codes share the generic "System Error" text. 0xEE is not in this group and
                // falls to the default.
                case 0xE1:
                case 0xE2:
                case 0xE3:
                case 0xE9:
                case 0xEA:
                case 0xEB:
                case 0xEC:
                case 0xED:
                case 0xEF:
                    status = "System Error";
                    break;
                default:
                    status = "Unknown Error";
                    break;
            }

            return status;
        }

        /// <summary>
        /// Converts the half-hour counter into days, hours and an optional 30 minutes, plus the
        /// total hours. An even count adds no minutes part.
        /// </summary>
        public string GetHoursRunningOn()
        {
            string sts = string.Empty;
            bool half = false;
            if ((HoursRunningOn % 2) == 1)
            {
                half = true;
            }
            // Example: 75 half-hours is odd, so half is true. 75/2 = 37 hours, 37/24 = 1 day, and
            // 37-24 = 13, giving "1 Days, 13 hrs, 30 Min (37.5 hrs)".
            int hours = HoursRunningOn / 2;
            int days = hours / 24;
            int hoursInDays = hours - (days * 24);
            sts = days.ToString() + " Days, " + hoursInDays.ToString() + " hrs";
            if (half)
            {
                sts += ", 30 Min";
            }
            // Dividing by 2.0f keeps the half hour in the total. The largest ushort, 65535, prints
            // as 32767.5 hrs.
            sts += " (" + (HoursRunningOn / 2.0f).ToString("F1") + " hrs)";
            return sts;
        }

        /// <summary>
        /// Works like GetHoursRunningOn, but always prints a minutes part. For example, 74 gives "1
        /// Days, 13 hrs, 0 Min (37.0 hrs)".
        /// </summary>
        public string GetHoursRunningTotal()
        {
            string sts = string.Empty;
            bool half = false;
            if ((HoursRunningTotal % 2) == 1)
            {
                half = true;
            }
            int hours = HoursRunningTotal / 2;
            int days = hours / 24;
            int hoursInDays = hours - (days * 24);
            sts = days.ToString() + " Days, " + hoursInDays.ToString() + " hrs";
            if (half)
            {
                sts += ", 30 Min";
            }
            else
            {
                sts += ", 0 Min";
            }
            sts += " (" + (HoursRunningTotal / 2.0f).ToString("F1") + " hrs)";
            return sts;
        }

        /// <summary>
        /// Maps PowerStatus 0x01, 0x02 and 0x04 to On, Power Save and Off. Any other value,
        /// including the default 0, is "Unknown".
        /// </summary>
        public string GetPowerStatus()
        {
            string sts = string.Empty;
            switch (PowerStatus)
            {
                case 0x01:
                    sts = "On";
                    break;
                case 0x02:
                    sts = "Power Save";
                    break;
                case 0x04:
                    sts = "Off";
                    break;
                default:
                    sts = "Unknown";
                    break;
            }
            return sts;
        }

        /// <summary>
        /// 0x00 reads as ENABLE and 0x02 as DISABLE. Because the field defaults to 0, an unset
        /// value also reads as ENABLE.
        /// </summary>
        public string GetPowerSaveModeSetting()
        {
            string sts = string.Empty;
            switch (PowerSaveMode)
            {
                case 0x00:
                    sts = "ENABLE";
                    break;
                case 0x02:
                    sts = "DISABLE";
                    break;
                default:
                    sts = "unknown";
                    break;
            }
            return sts;
        }

        /// <summary>
        /// Maps the InputSource code to a terminal name. Codes not listed, including the default 0,
        /// give "unknown".
        /// </summary>
        public string GetCurrentInputSource()
        {
            string sts = string.Empty;
            switch (InputSource)
            {
                case 0x01: sts = "VGA(RGB)"; break;
                case 0x03: sts = "DVI"; break;
                case 0x05: sts = "VIDEO"; break;
                case 0x0c: sts = "VGA(YPbPr)"; break;
                case 0x0d: sts = "OPTION"; break;
                case 0x0f: sts = "DisplayPort1"; break;
                case 0x10: sts = "DisplayPort2"; break;
                case 0x11: sts = "HDMI1"; break;
                case 0x12: sts = "HDMI2"; break;
                case 0x82: sts = "HDMI3"; break;
                case 0x87: sts = "Media Player"; break;
                case 0x88: sts = "COMPUTE MODULE"; break;
                default:
                    sts = "unknown";
                    break;
            }
            return sts;
        }

        /// <summary>
        /// 0x01 is AUTO and 0x02 is ON. Anything else, including the default 0, is "unknown".
        /// </summary>
        public string GetFanCtrlSetting()
        {
            string sts = string.Empty;
            switch (FanCtrlSetting)
            {
                case 0x01:
                    sts = "AUTO";
                    break;
                case 0x02:
                    sts = "ON";
                    break;
                default:
                    sts = "unknown";
                    break;
            }
            return sts;
        }

        /// <summary>
        /// 0x01 is HIGH and 0x02 is LOW. Anything else is "unknown".
        /// </summary>
        public string GetFanSpeed()
        {
            string sts = string.Empty;
            switch (FanSpeed)
            {
                case 0x01:
                    sts = "HIGH";
                    break;
                case 0x02:
                    sts = "LOW";
                    break;
                default:
                    sts = "unknown";
                    break;
            }
            return sts;
        }

        /// <summary>
        /// Builds the multi-line report in a fixed order: identity, connection, diagnosis,
        /// firmware, power, input, power save, temperature and fan, then the optional FPGA section.
        /// Labels are padded so that every colon lines up.
        /// </summary>
        public override string ToString()
        {
            string sts = string.Empty;
            sts += "Model Name             : " + ModelName + Environment.NewLine;
            sts += "Serial Number          : " + SerialNumber + Environment.NewLine;
            sts += Environment.NewLine;
            if (IsGetRS232C)
            {
                sts += "Connection             : COM" + Environment.NewLine;
            }
            else
            {
                sts += "Connection             : " + IPAddress + Environment.NewLine;
            }
            sts += "MAC Address            : " + MacAddress + Environment.NewLine;
            sts += "Monitor ID             : " + MonitorID.ToString() + Environment.NewLine;
            sts += Environment.NewLine;

            // The first code carries the label and the rest get blank-labelled continuation lines.
            // Each line shows the text and then the raw code in hex, for example "Normal (00)".
            if (SelfDiagnosisStatus.Count > 0)
            {
                sts += "Self-diagnosis status  : " + GetSelfDiagnosisStatus(SelfDiagnosisStatus[0]) + " (" + SelfDiagnosisStatus[0].ToString("X2") + ")" + Environment.NewLine;
                for (int i = 1; i < SelfDiagnosisStatus.Count; i++)
                {
                    sts += "                       : " + GetSelfDiagnosisStatus(SelfDiagnosisStatus[i]) + " (" + SelfDiagnosisStatus[i].ToString("X2") + ")" + Environment.NewLine;
                }
            }
            sts += Environment.NewLine;

            sts += "Revision               : " + Revision + Environment.NewLine;
            sts += " FW1                   : " + Fw1Version + Environment.NewLine;
            sts += " FW2                   : " + Fw2Version + Environment.NewLine;
            sts += " FW3                   : " + Fw3Version + Environment.NewLine;
            sts += " FW4                   : " + Fw4Version + Environment.NewLine;
            sts += Environment.NewLine;

            sts += "Power State            : " + GetPowerStatus() + Environment.NewLine;
            sts += "Power-On Time          : " + GetHoursRunningOn() + Environment.NewLine;
            sts += "Total Power Time" + Environment.NewLine;
            sts += "(including Power Save) : " + GetHoursRunningTotal() + Environment.NewLine;
            sts += Environment.NewLine;

            sts += "Input Source           : " + GetCurrentInputSource() + Environment.NewLine;
            // Only both resolutions being 0 count as no signal. A single zero dimension is still
            // printed, for example "1920 x 0".
            if ((HResolution == 0) && (VResolution == 0))
            {
                sts += "Input Signal           : No Signal" + Environment.NewLine;
            }
            else
            {
                sts += "Input Signal           : " + HResolution.ToString() + " x " + VResolution.ToString() + Environment.NewLine;
            }
            sts += "Horizontal Frequency   : " + Timing.GetHFreq() + Environment.NewLine;
            sts += "Vertical Frequency     : " + Timing.GetVFreq() + Environment.NewLine;
            sts += Environment.NewLine;

            sts += "Power Save Mode        : " + GetPowerSaveModeSetting() + Environment.NewLine;
            sts += Environment.NewLine;

            sts += "Current temperature    : " + GetCurrentTemperature() + Environment.NewLine;
            sts += "Fan status             : " + string.Join(", ", FanStatus) +  Environment.NewLine;
            sts += Environment.NewLine;

            sts += "Fan Control" + Environment.NewLine;
            sts += " Fan Control Setting   : " + GetFanCtrlSetting() + Environment.NewLine;
            sts += " Fan Speed             : " + GetFanSpeed() + Environment.NewLine;
            sts += " Sensor1               : " + FanCtrlSensor1.ToString() + "C (Diff : " + FanCtrlSensor1Diff.ToString() + ")" + Environment.NewLine;
            sts += " Sensor2               : " + FanCtrlSensor2.ToString() + "C (Diff : " + FanCtrlSensor2Diff.ToString() + ")" + Environment.NewLine;
            sts += " Sensor3               : " + FanCtrlSensor3.ToString() + "C (Diff : " + FanCtrlSensor3Diff.ToString() + ")" + Environment.NewLine;

            if (((SeriesCode == 0x00) && ModelName.Equals("PN-V553")) ||
                 (SeriesCode == 0x86))
            {
                // The FPGA section needs revision R1.200 or later. "R1.199" and a non-matching
                // revision, which parses as 0, leave it out, while "R2.0" includes it.
                if ((GetMajorOfRevision() > 1) ||
                    ((GetMajorOfRevision() == 1) && (GetMinorOfRevision() >= 200)))
                {
                    sts += Environment.NewLine;
                    // The setting text and the board-presence note are joined with no space
                    // between them, for example "WITH FPGA(Exist FPGA board)". Any HwType other
                    // than the two FPGA values prints "Setting is abnormal".
                    switch (HwType)
                    {
                        case HW_TYPE.WITH_FPGA:
                            sts += "FPGA board setting     : WITH FPGA";
                            if (IsFpga)
                            {
                                sts += "(Exist FPGA board)" + Environment.NewLine;
                            }
                            else
                            {
                                sts += "(Not exist FPGA board)" + Environment.NewLine;
                            }
                            break;
                        case HW_TYPE.WITHOUT_FPGA:
                            sts += "FPGA board setting     : WITHOUT FPGA";
                            if (IsFpga)
                            {
                                sts += "(Exist FPGA board)" + Environment.NewLine;
                            }
                            else
                            {
                                sts += "(Not exist FPGA board)" + Environment.NewLine;
                            }
                            break;
                        default:
                            sts += "FPGA board setting     : Setting is abnormal";
                            if (IsFpga)
                            {
                                sts += "(Exist FPGA board)" + Environment.NewLine;
                            }
                            else
                            {
                                sts += "(Not exist FPGA board)" + Environment.NewLine;
                            }
                            break;
                    }
                }
            }
            return sts;
        }

        /// <summary>
        /// Holds the timing status byte and the two frequencies, which are stored in hundredths of
        /// their display unit.
        /// </summary>
        public class TimingReport
        {
            public byte Status { get; set; }
            public ushort HFreq { get; set; }
            public ushort VFreq { get; set; }

            public TimingReport()
            {
            }

            /// <summary>
            /// Bit 0x80 (out of range) takes precedence over bit 0x40 (unstable). Only when neither
            /// is set do the low two bits give the sync polarity: bit 1 for H and bit 0 for V.
            /// </summary>
            public string GetStatus()
            {
                string sts = string.Empty;
                if ((Status & 0x80) == 0x80)
                {
                    sts = "Out of range.";
                }
                else if ((Status & 0x40) == 0x40)
                {
                    sts = "Unstable";
                }
                else
                {
                    // Masking with 0x03 leaves only the four values handled below, so the result
                    // is never left empty on this path.
                    switch (Status & 0x03)
                    {
                        case 0x03:
                            sts = "H and V is positive."; break;
                        case 0x02:
                            sts = "H is positive and V is negative."; break;
                        case 0x01:
                            sts = "H is negative and V is positive."; break;
                        case 0x00:
                            sts = "H and V is negative."; break;
                    }
                }
                return sts;
            }

            public string GetHFreq()
            {
                string sts = string.Empty;
                // If either the out-of-range or the unstable bit is set, the frequency is shown as
                // "--" instead of the stored value.
                if ((Status & 0xc0) != 0)
                {
                    sts = "-- kHz";
                }
                else
                {
                    // The stored value is in hundredths of a kHz. For example, 6750 gives 67.50
                    // and prints as "67.5 kHz".
                    sts = (HFreq / 100.0f).ToString("F1") + " kHz";
                }
                return sts;
            }

            public string GetVFreq()
            {
                string sts = string.Empty;
                if ((Status & 0xc0) != 0)
                {
                    sts = "-- Hz";
                }
                else
                {
                    // The same scaling applies here: 6000 prints as "60.0 Hz".
                    sts = (VFreq / 100.0f).ToString("F1") + " Hz";
                }
                return sts;
            }

            /// <summary>
            /// Returns object's default text, the type name, and not the timing values. Use
            /// GetStatus, GetHFreq and GetVFreq for readable output.
            /// </summary>
            public override string ToString()
            {
                return base.ToString();
            }
        }
    }
}
