using System.Diagnostics;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

namespace Mitero.Licensing.CurvesAndTurns
{
    public static class Extensions
    {
        public static void ProcessStartEx(this string path)
        {
            var si = new ProcessStartInfo(path){ UseShellExecute = true, Verb = "open" };
            Process.Start(si);
        }

        public static string Serialize<T>(this T obj)
        {
            MemoryStream ms = new MemoryStream();
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            serializer.WriteObject(ms, obj);
            byte[] arr = ms.ToArray();
            ms.Close();
            return Encoding.UTF8.GetString(arr, 0, arr.Length);
        }

        public static bool Deserialize<T>(this string json, ref T dto)
        {
            dto = default(T);

            try
            {
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json));

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                dto = (T)serializer.ReadObject(ms);

                ms.Close();
                return (true);
            }
            catch
            {
            }

            return (false);
        }

    }
}
