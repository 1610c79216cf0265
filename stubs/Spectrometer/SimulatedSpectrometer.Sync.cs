// Stands in for the instrument's side of the desktop sync (the instrument is not to be had here): the device keeps
// its own audit trail, the samples it took and the suitability tests it ran until a sync takes them, holds the
// users, models, libraries and procedures the desktop puts on it, lists each kind with its versions, and reports the
// users it disabled after wrong passwords typed on its own screen.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torratra.Instruments.Simulation
{
    public partial class SimulatedSpectrometer
    {
        private const string SyncRoot = "/torratra/sync/";
        private const string Users = SyncRoot + "disable/user.json";
        private readonly Dictionary<string, int> _failedLogins = new Dictionary<string, int>();
        private readonly HashSet<string> _disabledUsers = new HashSet<string>();

        /// <summary>The user logged in on the device's own screen: its samples and audit events carry the name.</summary>
        public string DeviceUser { get; set; }

        /// <summary>
        /// A wrong password typed on the device for that user: at the attempts the desktop allowed at the last sync, the
        /// device disables the user. Tells whether the user is disabled on the device.
        /// </summary>
        public bool FailLogin(string userName)
        {
            lock (_lock)
            {
                int failed;
                _failedLogins[userName] = (_failedLogins.TryGetValue(userName, out failed) ? failed : 0) + 1;
                var maxAttempt = (int?)SyncedUsers()?["MaxAttempt"] ?? 0;
                if (maxAttempt > 0 && _failedLogins[userName] >= maxAttempt && _disabledUsers.Add(userName))
                {
                    Audit("UserAccount", "UserDisabled", "User disabled: " + userName, userName);
                }

                return _disabledUsers.Contains(userName);
            }
        }

        private JObject SyncedUsers()
        {
            var data = FileOrNull(Users);
            return data == null ? null : JObject.Parse(Encoding.UTF8.GetString(data));
        }

        /// <summary>
        /// An event of the device's audit trail, kept until a sync takes it.
        /// </summary>
        private void Audit(string type, string action, string details, string userName = null)
        {
            var id = Guid.NewGuid();
            var auditEvent = new JObject
            {
                ["EventId"] = id,
                ["EventType"] = type,
                ["Action"] = action,
                ["Created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["UserId"] = userName ?? DeviceUser ?? string.Empty,
                ["DeviceSerialNum"] = SerialNumber,
                ["Details"] = details
            };
            PutFile(SyncRoot + "audittrail/" + id.ToString("N") + ".json", Encoding.UTF8.GetBytes(auditEvent.ToString(Formatting.None)));
        }

        /// <summary>
        /// What the device holds of a kind: each file's name, version and name inside; for the users, whether the device
        /// disabled them (version 1).
        /// </summary>
        private JArray SyncNames(string type, string folder)
        {
            if (type == "disable")
            {
                var users = (JArray)SyncedUsers()?["Users"] ?? new JArray();
                return new JArray(users.Select(u => (string)u["UserName"]).Select(name => new JObject
                {
                    ["Name"] = name,
                    ["Version"] = _disabledUsers.Contains(name) ? "1" : "0",
                    ["Description"] = string.Empty
                }));
            }

            return new JArray(Tree(folder).Select(f =>
            {
                var header = Header(_files[f]);
                return new JObject
                {
                    ["Name"] = System.IO.Path.GetFileNameWithoutExtension(f),
                    ["Version"] = ((int?)header?["Version"] ?? 0).ToString(Invariant),
                    ["Description"] = (string)header?["Name"] ?? string.Empty
                };
            }));
        }

        /// <summary>
        /// The JSON of a sync file, or the JSON header of a library built for the instrument (its id, hash and length
        /// come first).
        /// </summary>
        private static JObject Header(byte[] data)
        {
            var text = Encoding.UTF8.GetString(data);
            if (data.Length > 8 && BitConverter.ToUInt32(data, 0) == 1 && BitConverter.ToUInt32(data, 4) == 1)
            {
                var hash = Array.IndexOf(data, (byte)0, 8) + 1;
                var start = Array.IndexOf(data, (byte)0, hash) + 1 + 5;
                text = Encoding.UTF8.GetString(data, start, Array.IndexOf(data, (byte)0, start) - start);
            }

            try
            {
                return JObject.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
