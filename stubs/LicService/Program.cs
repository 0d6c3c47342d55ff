// Stand-in for Mitero's licence service (activate/service2000.asmx), the maker's web service, which can't be had.
// It never activates: Activate and Heartbeat always refuse, naming what they were sent;
// Versions answers with versions.json beside this program, read on each request.
// Usage: mono LicService.exe http://localhost:8731/
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Mitero.LicService.Stub
{
    [DataContract]
    internal class LicRequest
    {
        [DataMember]
        public string Serial { get; set; }
        [DataMember]
        public string MachineCode { get; set; }
        [DataMember]
        public int ActivationId { get; set; }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Licence service stand-in on " + args[0]);
            while (true)
            {
                var context = listener.GetContext();
                var service = context.Request.Url.AbsolutePath;
                var answer = "Unknown service " + service;
                try
                {
                    if (service.EndsWith("/Versions"))
                    {
                        answer = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "versions.json"));
                    }
                    else if (service.EndsWith("/Activate") || service.EndsWith("/Heartbeat"))
                    {
                        var input = new MemoryStream(Encoding.UTF8.GetBytes(context.Request.QueryString["input"]));
                        var request = (LicRequest)new DataContractJsonSerializer(typeof(LicRequest)).ReadObject(input);
                        answer = string.Format("Refused: serial '{0}' for module {1} on machine {2} is not licensed by this stand-in.", request.Serial, request.ActivationId, request.MachineCode);
                    }
                }
                catch (Exception ex)
                {
                    answer = "Refused: " + ex.Message;
                }

                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
