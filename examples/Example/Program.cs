// A caller's part: what an add-in does with the licensing library.
// Usage: mono Example.exe <licence service url> <file.lic>
using System;
using System.IO;
using Mitero.Licensing.CurvesAndTurns;
using Mitero.LicService.Library;

namespace Example
{
    internal static class Program
    {
        // The product's public key; its private half was thrown away when it was made.
        private const string ValidationKey = "<RSAKeyValue><Modulus>u/kJ19+mvvhJwjkYskcItj5vxZDPxj6M9FbLhuep6Du9r6ddkSJfTgxocxmRSXr/GnkdRygaSgbxvWoZfDwmTMlhFjHyaLezusyyM7/1gtjQdofuutrEzXil1fxwz0NlYQ03khyOyxI0s+i6/9SEw1t2nXq2XgzKpcesrDuBdeJsTvTQpOVAApCaHZt2TvEZo5wlGwAD2ulRvObZaMHBlBbmbrJI9CydNBzBIpsCEJ9GXpCroe2zCPcaQoO9YCk+WTljTrxJasCk89CKdtVXFQypZssp7tnH+m5UB00NwvRa+Kh7B/o69fU+sD7cjC1uNJ+INJiMRVqGBvtGtvujIw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// Not a signed code: '-' is not Base64, so Verify yields null for it and no trial period
        /// can be read from it.
        /// </summary>
        private const string DemoKey = "not-a-signed-demo-code";
        private const string BuyUrl = "https://example.com/buy";

        /// <summary>
        /// The licensing dialog shown at the end is a Windows Forms form, which expects a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var app = (int)LicenseEnums.LicenseActivationModuleEnum.CODE_CIVIL;
            // The first argument is the service base URL; the licence code is kept in the temp
            // folder.
            var licenca = new Licenca { Url = args[0], Path = Path.Combine(Path.GetTempPath(), "mitero-example.code") };

            Console.WriteLine("CheckDemo: " + licenca.CheckDemo(ValidationKey, DemoKey, "Mitero Toolkit for Civil 3D", BuyUrl, null, 14));
            Console.WriteLine("TryActivateLic: " + licenca.TryActivateLic(args[1], ValidationKey, DemoKey, app));
            Console.WriteLine("TryHeartbeat: " + licenca.TryHeartbeat(ValidationKey, DemoKey, app));
            var versions = licenca.GetVersions();
            Console.WriteLine("GetVersions: " + (versions == null ? "null" : versions.Serialize()));

            // The dialog's fields are filled from the .lic file given as the second argument.
            licenca.ShowLicensingDialog(args[1], ValidationKey, DemoKey, app, BuyUrl);
        }
    }
}
