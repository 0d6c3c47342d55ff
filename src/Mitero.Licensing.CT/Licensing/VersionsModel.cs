using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;

namespace Mitero.Licensing.CurvesAndTurns
{
    [DataContract]
    public class VersionsModel
    {
        // a product's name (Config.NAME_*) to its latest version
        [DataMember]
        public Dictionary<string, string> Versions { get; set; }

        /// <summary>
        /// Null when the service cannot be reached. Only WebException is caught; other exceptions
        /// reach the caller.
        /// </summary>
        public static VersionsModel GetVersions(string url)
        {
            VersionsModel result = null;
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadString(url + Config.GetVersionsUrl()).Deserialize(ref result);
                }
            }
            catch (WebException)
            {
            }

            return result;
        }
    }
}
