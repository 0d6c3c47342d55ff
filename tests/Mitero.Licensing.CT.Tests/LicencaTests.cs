using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Mitero.Licensing.CurvesAndTurns;
using Mitero.LicService.Library;
using Xunit;

namespace Mitero.Licensing.CT.Tests
{
    // Starts the licence service stand-in (stubs/LicService) on a free port of this machine.
    public class LicServiceFixture : IDisposable
    {
        private readonly Process _service;

        public LicServiceFixture()
        {
            // Port 0 lets the system pick a free port, which is released so the service can bind
            // it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = "http://localhost:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();

            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicService.exe");
            _service = Process.Start(new ProcessStartInfo("mono", exe + " " + Url) { UseShellExecute = false });
            // Polls up to 100 times at 100 ms, about 10 s, until Versions answers. If it never
            // does, the tests run anyway and fail.
            for (var i = 0; i < 100 && VersionsModel.GetVersions(Url) == null; i++)
            {
                Thread.Sleep(100);
            }
        }

        public string Url { get; }

        public void Dispose()
        {
            // The service loops forever, so it has to be killed.
            _service.Kill();
        }
    }

    public class LicencaTests : IClassFixture<LicServiceFixture>
    {
        private const int Civil = (int)LicenseEnums.LicenseActivationModuleEnum.CODE_CIVIL;
        private const int Reporting = (int)LicenseEnums.LicenseActivationModuleEnum.CODE_REPORT;
        private const int Swept = (int)LicenseEnums.LicenseActivationModuleEnum.CODE_SWEPT;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _validationKey;
        private readonly Licenca _licenca;

        public LicencaTests(LicServiceFixture service)
        {
            // the library keeps its licence files under the application data folder: on Mono, XDG_CONFIG_HOME
            Directory.CreateDirectory(_folder);
            // Set before any Licenca call, so licence files land in the test folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);

            // a product key whose private half is kept nowhere
            using (var rsa = RSA.Create())
            {
                // Only the public half is kept. No code can be signed for this key, so every
                // activation and demo code fails to verify.
                _validationKey = rsa.ToXmlString(false);
            }

            _licenca = new Licenca { Url = service.Url, Path = Path.Combine(_folder, "license.code") };
        }

        private string WriteLic(string serialLine)
        {
            var file = Path.Combine(_folder, "input.lic");
            // The .lic file is key=value lines; the serial key names the product.
            File.WriteAllText(file, "Name=Jane Doe\nEmail=jane@example.com\nCompany=Roads Ltd\n" + serialLine + "\n");
            return file;
        }

        [Fact]
        public void ModuleTablesNameLicenseFilesAndFeatures()
        {
            Assert.Equal("license_MiteroToolkit.lic", Licenca.TranslateModuleToLicenseName(Civil));
            Assert.Equal("license_MiteroReporting.lic", Licenca.TranslateModuleToLicenseName(Reporting));
            // An unknown module falls back to "license.lic" and feature 2.
            Assert.Equal("license.lic", Licenca.TranslateModuleToLicenseName(3));
            Assert.Equal(1, Licenca.TranslateModuleToFeature(Civil));
            Assert.Equal(5, Licenca.TranslateModuleToFeature(Reporting));
            Assert.Equal(2, Licenca.TranslateModuleToFeature(3));
        }

        [Fact]
        public void TryActivateLicIsRefusedAndKeepsTheLicFile()
        {
            var lic = WriteLic("SerialMiteroReporting=RP-1234");

            Assert.False(_licenca.TryActivateLic(lic, _validationKey, "", Reporting));
            // The .lic file is copied under MiteroLabs with the module's file name, even when
            // activation is refused.
            Assert.Equal(File.ReadAllText(lic), File.ReadAllText(Path.Combine(_folder, "MiteroLabs", "license_MiteroReporting.lic")));
            Assert.False(_licenca.TryActivateLic(lic, _validationKey, "", Swept));
        }

        [Fact]
        public void TryHeartbeatTellsTheServiceAnswer()
        {
            var answer = _licenca.TryHeartbeat(_validationKey, "", Reporting);

            Assert.StartsWith("Refused", answer);
            // The service echoes ActivationId, so this checks that Reporting is sent as 32.
            Assert.Contains("module 32", answer);
            Assert.Contains(Environment.MachineName, answer);
        }

        [Fact]
        public void GetVersionsReadsTheServiceVersionsOrNull()
        {
            var versions = _licenca.GetVersions();

            // Depends on versions.json beside the service holding three entries.
            Assert.Equal(3, versions.Versions.Count);
            Assert.Equal("3.4.2", versions.Versions["Mitero Reporting"]);
            // Nothing listens on port 1, so the call gives null rather than throwing.
            Assert.Null(new Licenca { Url = "http://localhost:1/" }.GetVersions());
        }

        [Fact]
        public void CheckDemoRefusesCodesThatDoNotVerify()
        {
            string signedByAnotherKey;
            using (var other = RSA.Create())
            {
                var period = Encoding.UTF8.GetBytes(DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd") + ";" + DateTime.Today.AddDays(5).ToString("yyyy-MM-dd"));
                // Well formed, with a period covering today, so only the signature check can
                // refuse it.
                signedByAnotherKey = Convert.ToBase64String(period) + "." + Convert.ToBase64String(other.SignData(period, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }

            foreach (var demoKey in new[] { "not a code", signedByAnotherKey })
            {
                int days;
                int served;
                Assert.False(_licenca.CheckDemo(_validationKey, demoKey, "Mitero Reporting", "https://example.com/buy", null, 30));
                Assert.False(_licenca.CheckDemo(_validationKey, demoKey, out days, out served));
                Assert.Equal(0, days);
                Assert.Equal(0, served);
            }
        }

        [Fact]
        public void ShowLicensingDialogIsFilledFromTheLicFile()
        {
            string title = null;
            string[] boxes = null;
            // ShowLicensingDialog blocks. This UI-thread timer reads the open form after 300 ms
            // and closes it.
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                var form = Application.OpenForms[0];
                title = form.Text;
                boxes = form.Controls.OfType<TextBox>().Select(b => b.Text).ToArray();
                form.Close();
            };
            timer.Start();

            _licenca.ShowLicensingDialog(WriteLic("SerialMiteroReporting=RP-1234"), _validationKey, "", Reporting, "https://example.com/buy");

            Assert.Equal("Mitero Reporting", title);
            Assert.Equal(new[] { "Jane Doe", "jane@example.com", "Roads Ltd", "RP-1234" }, boxes);
        }
    }
}
