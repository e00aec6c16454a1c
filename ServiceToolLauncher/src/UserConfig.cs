using System;
using System.IO;
using System.Text.Json;

namespace ServiceToolLauncher {
    /// <summary>
    /// The user's connection settings, kept as JSON in UserConfig.json beside the exe.
    /// They are read when the object is made and written by SaveConfig.
    /// </summary>
    public class UserConfig {
        public class ConfigData {
            public bool isSelectLan { get; set; }
            public string ComPort { get; set; } = string.Empty;
            public int baudrate { get; set; }
            public string host { get; set; } = string.Empty;
            public int sockPort { get; set; }
            public string username { get; set; } = string.Empty;
            /// <summary>
            /// The password as Util.encrypt gives it, never plain text.
            /// </summary>
            public string password { get; set; } = string.Empty;
        }

        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserConfig.json");

        public ConfigData Data { get; private set; } = new ConfigData();

        public UserConfig() {
            LoadConfig();
        }

        /// <summary>
        /// A missing or unreadable file leaves the defaults (0 and empty), which HostMethod replaces
        /// with the connection's own defaults.
        /// </summary>
        private void LoadConfig() {
            if (!File.Exists(ConfigPath)) {
                return;
            }
            try {
                Data = JsonSerializer.Deserialize<ConfigData>(File.ReadAllText(ConfigPath)) ?? new ConfigData();
            } catch (JsonException ex) {
                Console.WriteLine("UserConfig: " + ConfigPath + " is not readable, defaults used. " + ex.Message);
            }
        }

        public void SaveConfig() {
            File.WriteAllText(ConfigPath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
