using System.Collections.Generic;
using System.IO.Ports;

namespace InfoDispConnector
{
    /// <summary>
    /// COMポート情報
    /// </summary>
    public class ComPortData
    {
        /// <summary>
        /// ポート名
        /// </summary>
        public string PortName { get; set; } = string.Empty;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor.
        /// </summary>
        public ComPortData()
        {
        }

        public ComPortData(string portName)
        {
            PortName = portName;
        }

        /// <summary>
        /// システムのCOMポート一覧を取得する
        /// </summary>
        public static List<ComPortData> GetPortList()
        {
            List<ComPortData> lst = new List<ComPortData>();
            foreach (string name in SerialPort.GetPortNames())
            {
                lst.Add(new ComPortData(name));
            }
            return lst;
        }

        public override string ToString()
        {
            return PortName;
        }
    }
}
