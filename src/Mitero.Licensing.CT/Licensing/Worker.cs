using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Mitero.Licensing.CurvesAndTurns
{
    /// <summary>
    /// Talks to the licence service and keeps a verified licence code at the path.
    /// </summary>
    internal class Worker
    {
        private readonly string _validationKey;
        private readonly string _url;
        private readonly string _path;
        private readonly int _app;

        public Worker(string validationKey, string demoKey, string url, string path, int app)
        {
            _validationKey = validationKey;
            _url = url;
            _path = path;
            _app = app;
        }

        public string Name { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// True only while Activate runs.
        /// </summary>
        public bool Working { get; private set; }

        public void Activate(bool showMessage)
        {
            Working = true;
            string message;
            try
            {
                // The service answers with a licence code or with text. Text is shown as the
                // message.
                var code = Send(Config.GetActivationUrl());
                message = code;
                // Only a code signed for this key is written, so an error answer never replaces a
                // stored licence.
                if (Verify(_validationKey, code) != null)
                {
                    File.WriteAllText(_path, code);
                    message = "The licence is activated.";
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether network or file, becomes the message. Working is still
                // reset below.
                message = ex.Message;
            }
            Working = false;

            if (showMessage)
            {
                MessageBox.Show(message);
            }
        }

        public bool IsLicenseValid()
        {
            if (!File.Exists(_path))
            {
                return false;
            }

            var payload = Verify(_validationKey, File.ReadAllText(_path));
            if (payload == null)
            {
                return false;
            }

            var model = LicModel.FromJson(payload);
            // A licence holds only for this machine name and this module.
            return model.MachineCode == Environment.MachineName && model.ActivationId == _app;
        }

        public string Heartbeat()
        {
            try
            {
                return Send(Config.GetHeartbeatUrl());
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private string Send(string service)
        {
            // UserData is joined with ';', so a ';' inside a field shifts the fields that follow.
            var model = new LicModel
            {
                Serial = Serial,
                UserData = string.Join(";", Name, Email, Company),
                MachineCode = Environment.MachineName,
                ActivationId = _app
            };

            using (var client = new WebClient())
            {
                return client.DownloadString(_url + service + Uri.EscapeDataString(model.ToJson()));
            }
        }

        // A licence code is "payload.signature", both Base64, signed with RSA PKCS#1 and SHA-256 over the payload.
        internal static string Verify(string validationKey, string code)
        {
            try
            {
                // Trim drops a trailing newline from the file. A code with other than two parts,
                // bad Base64 or a bad key gives null through the catch.
                var parts = code.Trim().Split('.');
                var payload = Convert.FromBase64String(parts[0]);
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(validationKey);
                    if (parts.Length == 2 && rsa.VerifyData(payload, Convert.FromBase64String(parts[1]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    {
                        return Encoding.UTF8.GetString(payload);
                    }
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
