/*
 * Holds the target display of a binary-protocol frame as an enum member and converts it to and
 * from the header byte and the monitor ID number. Only Destination goes into the XML, since Value
 * is computed from it.
 */
using System.Xml.Serialization;

namespace Misc.Network
{
    /// <summary>
    /// Destination byte of a binary frame: monitor ID 1 is 'A' (0x41) and so on up to ID 100;
    /// '*' addresses every display. Saved in InfoDispData's XML by its enum name.
    /// </summary>
    public class NECBinaryDestination
    {
        /// <summary>
        /// Each ID_nnn equals 0x40 plus nnn, so ID_001 is 0x41 and ID_100 is 0xA4. ID_ALL (0x2A)
        /// lies below that range.
        /// </summary>
        public enum DesticationDef : byte
        {
            /// <summary>
            /// With this destination, NECBinaryCmd.DecodeFrame skips the source check, so a reply
            /// from any display is accepted.
            /// </summary>
            ID_ALL = 0x2A,
            ID_001 = 0x41,
            ID_002 = 0x42,
            ID_003 = 0x43,
            ID_004 = 0x44,
            ID_005 = 0x45,
            ID_006 = 0x46,
            ID_007 = 0x47,
            ID_008 = 0x48,
            ID_009 = 0x49,
            ID_010 = 0x4A,
            ID_011 = 0x4B,
            ID_012 = 0x4C,
            ID_013 = 0x4D,
            ID_014 = 0x4E,
            ID_015 = 0x4F,
            ID_016 = 0x50,
            ID_017 = 0x51,
            ID_018 = 0x52,
            ID_019 = 0x53,
            ID_020 = 0x54,
            ID_021 = 0x55,
            ID_022 = 0x56,
            ID_023 = 0x57,
            ID_024 = 0x58,
            ID_025 = 0x59,
            ID_026 = 0x5A,
            ID_027 = 0x5B,
            ID_028 = 0x5C,
            ID_029 = 0x5D,
            ID_030 = 0x5E,
            ID_031 = 0x5F,
            ID_032 = 0x60,
            ID_033 = 0x61,
            ID_034 = 0x62,
            ID_035 = 0x63,
            ID_036 = 0x64,
            ID_037 = 0x65,
            ID_038 = 0x66,
            ID_039 = 0x67,
            ID_040 = 0x68,
            ID_041 = 0x69,
            ID_042 = 0x6A,
            ID_043 = 0x6B,
            ID_044 = 0x6C,
            ID_045 = 0x6D,
            ID_046 = 0x6E,
            ID_047 = 0x6F,
            ID_048 = 0x70,
            ID_049 = 0x71,
            ID_050 = 0x72,
            ID_051 = 0x73,
            ID_052 = 0x74,
            ID_053 = 0x75,
            ID_054 = 0x76,
            ID_055 = 0x77,
            ID_056 = 0x78,
            ID_057 = 0x79,
            ID_058 = 0x7A,
            ID_059 = 0x7B,
            ID_060 = 0x7C,
            ID_061 = 0x7D,
            ID_062 = 0x7E,
            ID_063 = 0x7F,
            ID_064 = 0x80,
            ID_065 = 0x81,
            ID_066 = 0x82,
            ID_067 = 0x83,
            ID_068 = 0x84,
            ID_069 = 0x85,
            ID_070 = 0x86,
            ID_071 = 0x87,
            ID_072 = 0x88,
            ID_073 = 0x89,
            ID_074 = 0x8A,
            ID_075 = 0x8B,
            ID_076 = 0x8C,
            ID_077 = 0x8D,
            ID_078 = 0x8E,
            ID_079 = 0x8F,
            ID_080 = 0x90,
            ID_081 = 0x91,
            ID_082 = 0x92,
            ID_083 = 0x93,
            ID_084 = 0x94,
            ID_085 = 0x95,
            ID_086 = 0x96,
            ID_087 = 0x97,
            ID_088 = 0x98,
            ID_089 = 0x99,
            ID_090 = 0x9A,
            ID_091 = 0x9B,
            ID_092 = 0x9C,
            ID_093 = 0x9D,
            ID_094 = 0x9E,
            ID_095 = 0x9F,
            ID_096 = 0xA0,
            ID_097 = 0xA1,
            ID_098 = 0xA2,
            ID_099 = 0xA3,
            ID_100 = 0xA4,
        }

        /// <summary>
        /// Defaults to ID_ALL, so an instance built without an argument, as XmlSerializer builds
        /// one, addresses every display until Destination is set.
        /// </summary>
        public DesticationDef Destination { get; set; } = DesticationDef.ID_ALL;

        /// <summary>
        /// The byte sent in the frame header.
        /// </summary>
        [XmlIgnore]
        public byte Value
        {
            // A plain cast of the enum, so ID_010 gives 0x4A.
            get { return (byte)Destination; }
        }

        /// <summary>
        /// Needed by XmlSerializer, which creates the object before it sets Destination.
        /// </summary>
        public NECBinaryDestination()
        {
        }

        public NECBinaryDestination(DesticationDef dest)
        {
            // Takes the member as given, ID_ALL included.
            Destination = dest;
        }

        /// <summary>
        /// From a monitor ID number as the display reports it (1 gives ID_001).
        /// </summary>
        public NECBinaryDestination(byte id)
        {
            // Adds 0x40 to the ID, so ID 5 gives 0x45, which is ID_005. IDs 1 to 100 map onto
            // ID_001 to ID_100.
            Destination = (DesticationDef)(0x40 + id);
        }

        /// <summary>
        /// "ALL", or the monitor ID number.
        /// </summary>
        public override string ToString()
        {
            // ALL is checked first because subtracting 0x40 from 0x2A would give a negative
            // number.
            if (Destination == DesticationDef.ID_ALL)
            {
                return "ALL";
            }
            // Reverses the byte constructor, so ID_042 (0x6A) gives 106 - 64 = 42.
            return ((int)Destination - 0x40).ToString();
        }
    }
}
