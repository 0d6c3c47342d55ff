/*
 * Models a license activation record and converts it to and from JSON with
 * DataContractJsonSerializer. The constructor fills Ip with the machine's first IPv4 address. Only
 * members marked as data members are written to JSON. GetData flattens those same members into a
 * string dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Mitero.Licensing.CurvesAndTurns
{

    [System.Runtime.Serialization.DataContractAttribute()]
    internal class LicModel
    {
        internal LicModel()
        {
            // LocalIPAddress returns null when no network is available, so the null-conditional
            // leaves Ip null instead of throwing.
            Ip = LocalIPAddress()?.ToString();
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Version { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Serial { get; set; }
        /// <summary>
        /// Without a data member attribute, Id is neither written by ToJson nor filled by FromJson.
        /// </summary>
        public string Id { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Ip { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserData { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MachineCode { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ActivationId { get; set; }


        public string ToJson()
        {
            MemoryStream stream1 = new MemoryStream();
            var ser = new DataContractJsonSerializer(typeof(LicModel));
            ser.WriteObject(stream1, this);
            var array = stream1.ToArray();
            stream1.Close();
            // The serializer writes UTF-8, so the same encoding turns the buffered bytes back into
            // text.
            return Encoding.UTF8.GetString(array, 0, array.Length);
        }

        public static LicModel FromJson(string json)
        {
            // This instance only supplies the type. The deserializer builds its own object, so Ip
            // comes from the JSON rather than from this constructor.
            var acc = new LicModel();

            var stream1 = new MemoryStream(Encoding.UTF8.GetBytes(json));
            var ser = new DataContractJsonSerializer(acc.GetType());

            var obj = ser.ReadObject(stream1) as LicModel;
            stream1.Close();
            return obj;
        }

        private System.Net.IPAddress LocalIPAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }

            // Takes the first InterNetwork (IPv4) entry; a host with only IPv6 addresses yields
            // null.
            return System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        }

        internal Dictionary<string, string> GetData()
        {
            // Serial, Ip, UserData and MachineCode must be non-null here, since ToString is called
            // on each.
            return new Dictionary<string, string>()
            {
                {"Version",  this.Version.ToString()},
                {"Serial",  this.Serial.ToString()},
                {"Ip", this.Ip.ToString()},
                {"UserData",  this.UserData.ToString()},
                {"MachineCode", this.MachineCode.ToString()},
                {"ActivationId",  this.ActivationId.ToString()}
            };
        }
    }
}
