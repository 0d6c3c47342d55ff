using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Mitero.LicService.Library;

namespace Mitero.Licensing.CurvesAndTurns
{
    public partial class Licenca
    {
        private bool _isDemo;

        public Licenca()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        public string Serial { get; set; }
        public string Url { get; set; }
        public string Path { get; set; }
        public bool IsDemoLicense
        {
            get { return false; }
            set { _isDemo = value; }
        }

        public bool CheckDemo(string validationKey, string demoKey, string product, string buyUrl, IWin32Window parent, int testDays)
        {
            int days = 0;
            int served = 0;
            
            var status = CheckDemo(validationKey, demoKey, out days, out served);
            if (status)
            {
                string fycFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\KobiLabs\trial.ini";
                if (!File.Exists(fycFile) && days <= testDays)
                {
                    var d = new LicenseWillExpire();
                    d.SetData(product, buyUrl, days, served);
                    var result = d.ShowDialog(parent);
                    if (result == DialogResult.Yes)
                    {
                        if (!Directory.Exists(System.IO.Path.GetDirectoryName(fycFile)))
                        {
                            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fycFile));
                        }

                        if (Directory.Exists(System.IO.Path.GetDirectoryName(fycFile)))
                        {
                            File.WriteAllText(fycFile, string.Empty);
                            return status;
                        }
                    }
                    else
                    {
                        if (Directory.Exists(System.IO.Path.GetDirectoryName(fycFile)))
                        {
                            File.Delete(fycFile);
                        }
                    }
                }
            }
            return status;
        }

        public void ExpireDialog(string validationKey, string demoKey, string product, string buyUrl, IWin32Window parent, int testDays)
        {
        }

        public bool Status(string validationKey, string demoKey, int moduleId)
        {
            return true;
        }

        public static int TranslateModuleToFeature(int moduleId)
        {
            var result = LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_REVIT);
            if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_CIVIL)
            {
                result = LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_CIVIL);
            }
            if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_ACAD)
            {
                result = LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_ACAD);
            }
            if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_PLANT)
            {
                result = LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_SIGNS);
            }
            if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_REPORT)
            {
                result = LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_REPORT);
            }
            if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_SWEPT)
            {
                result = LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_SWEPT);
            }
            if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_CIVIL_MODELER)
            {
                result = LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_SITE);
            }

            return result;
        }

        internal const string SIGNS_STRIPES_LIC = "_MiteroSignsAndStripes";
        internal const string REPORTING_LIC = "_MiteroReporting";
        internal const string SWEPT_PATH_LIC = "_MiteroSweptPath";
        internal const string CIVIL_MODELER_LIC = "_MiteroCivilModeler";
        internal const string TOOLKIT_LIC = "_MiteroToolkit";

        internal static readonly string[] SERIAL_STRINGS = { "Serial=", "Serial =" };
        internal static readonly string[] SERIAL_SIGNSSTRIPES_STRINGS = { "SerialMiteroSignsAndStripes=", "SerialMiteroSignsAndStripes =", "Serial Mitero Signs And Stripes=", "Serial Mitero Signs And Stripes =" };
        internal static readonly string[] SERIAL_REPORT_STRINGS = { "SerialMiteroReporting=", "SerialMiteroReporting =", "Serial Mitero Reporting=", "Serial Mitero Reporting =" };
        internal static readonly string[] SERIAL_SWEPT_STRINGS = { "SerialMiteroSweptPath=", "SerialMiteroSweptPath =", "Serial Mitero Swept Path=", "Serial Mitero Swept Path =" };
        internal static readonly string[] SERIAL_SITE_STRINGS = { "SerialMiteroCivilModeler=", "SerialMiteroCivilModeler =", "Serial Mitero Civil Modeler=", "Serial Mitero Civil Modeler =" };

        public static string GetLicenseFileName()
        {
            return "license.lic";
        }

        public static string GetDefaultFileType()
        {
            return "lic";
        }
        public void ShowLicensingDialog(string validationKey, string demoKey, int app, string buyUrl)
        {
            var frm = new LicenseForm(app, validationKey, demoKey, Url, Path, buyUrl);
            frm.SetSerial(Serial);

            frm.ShowDialog();
        }

        public void ShowLicensingDialog(string inputFileName, string validationKey, string demoKey, int app, string buyUrl)
        {
            string name;
            string email;
            string company;
            string serial;

            var licFile = SelectOrCopyLicenseFileName(inputFileName, app);
            ExtractLicInfo(licFile, app,out name, out email, out company, out serial);

            var frm = new LicenseForm(app, validationKey, demoKey, Url, Path, buyUrl);
            frm.SetInfo(name, email, company);
            frm.SetSerial(serial);

            frm.ShowDialog();
        }

        public bool TryActivateLic(string inputFileName, string validationKey, string demoKey, int app)
        {
            string name;
            string email;
            string company;
            string serial;

            var licFile = SelectOrCopyLicenseFileName(inputFileName,app);
            ExtractLicInfo(licFile, app, out name, out email, out company, out serial);

            if (!string.IsNullOrEmpty(serial))
            {
                var dt = DateTime.Now;
                var worker = new Worker(validationKey, demoKey, Url, Path, app);
                worker.Name = name;
                worker.Email = email;
                worker.Company = company;
                worker.Serial = serial;
                System.Threading.Tasks.Task.Run(() => { worker.Activate(false); });

                TimeSpan ds;
                do
                {
                    System.Threading.Thread.Sleep(1000);
                    ds = DateTime.Now - dt;
                }
                while (ds.TotalSeconds <= 10 && worker.Working);

                return worker.IsLicenseValid();
            }

            return false;
        }

        static string SelectOrCopyLicenseFileName(string inputFileName, int app)
        {
            var result = inputFileName;
            var oldLicenseFile = GetDefaultGlobalOldLicenseFile(); 
            var globalLicenseFile = GetDefaultGlobalLicenseFile();
            var specificLicenseFile = GetDefaultLicenseFile(app);
            if (File.Exists(globalLicenseFile))
            {
                result = globalLicenseFile;
                return result;
            }
            if (File.Exists(oldLicenseFile))
            {
                result = oldLicenseFile;
                return result;
            }
            if (File.Exists(specificLicenseFile))
            {
                result = specificLicenseFile;
                return result;
            }

            if (File.Exists(inputFileName))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(specificLicenseFile));
                File.Copy(inputFileName, specificLicenseFile, true);
                result = specificLicenseFile;
            }
            return result;
        }

        public string TryHeartbeat(string validationKey, string demoKey, int app)
        {
            var worker = new Worker(validationKey, demoKey, Url, Path, app);
            return worker.Heartbeat();
        }

        internal static void ExtractLicInfo(string licFile, int app, out string name, out string email, out string company, out string serial)
        {
            name = string.Empty;
            email = string.Empty;
            company = string.Empty;
            serial = string.Empty;

            if (!File.Exists(licFile))
            {
                return;
            }

            var signsAndStripesSerial = string.Empty;
            var reportingSerial = string.Empty;
            var sweptSerial = string.Empty;
            var siteSerial = string.Empty;

            foreach (string line in File.ReadLines(licFile))
            {
                //licencee
                ExtractInfo(NAME_FIELD, line, ref name);
                ExtractInfo(EMAIL_FIELD, line, ref email);
                ExtractInfo(COMPANY_FIELD, line, ref company);
                //serial
                ExtractInfo(SERIAL_STRINGS, line, ref serial);
                ExtractInfo(SERIAL_SIGNSSTRIPES_STRINGS, line, ref signsAndStripesSerial);
                ExtractInfo(SERIAL_REPORT_STRINGS, line, ref reportingSerial);
                ExtractInfo(SERIAL_SWEPT_STRINGS, line, ref sweptSerial);
                ExtractInfo(SERIAL_SITE_STRINGS, line, ref siteSerial);
            }
            switch (app)
            {
                case (int)LicenseEnums.LicenseActivationModuleEnum.CODE_SIGNSSTRIPES:
                    serial = signsAndStripesSerial;
                    break;
                case (int)LicenseEnums.LicenseActivationModuleEnum.CODE_REPORT:
                    serial = reportingSerial;
                    break;
                case (int)LicenseEnums.LicenseActivationModuleEnum.CODE_SWEPT:
                    serial = sweptSerial;
                    break;
                case (int)LicenseEnums.LicenseActivationModuleEnum.CODE_CIVIL_MODELER:
                    serial = siteSerial;
                    break;
            }
        }

        private static void ExtractInfo(string[] fieldNames, string line, ref string value)
        {
            foreach (var fieldName in fieldNames)
            {
                if (line.StartsWith(fieldName))
                {
                    value = line.Replace(fieldName, "").Trim();
                    break;
                }
            }
        }

        private static void ExtractInfo(string fieldName, string line, ref string value)
        {
            if (line.StartsWith(fieldName))
            {
                value = line.Replace(fieldName, "").Trim();
            }
        }

        internal const string NAME_FIELD = "Name=";
        internal const string EMAIL_FIELD = "Email=";
        internal const string COMPANY_FIELD = "Company=";

        
        public VersionsModel GetVersions()
        {
            return VersionsModel.GetVersions(Url);
        }

        internal static string TranslateFeatureToProduct(int feature)
        {
            if (feature == LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_CIVIL))
            {
                return Config.NAME_CIVIL3D_TOOLKIT;
            }
            if (feature == LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_REVIT))
            {
                return Config.NAME_REVIT_TOOLKIT;
            }
            if (feature == LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_ACAD))
            {
                return Config.NAME_ACAD_TOOLKIT;
            }
            if (feature == LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_SIGNS))
            {
                return Config.NAME_SIGNS;
            }
            if (feature == LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_REPORT))
            {
                return Config.NAME_REPORTING;
            }
            if (feature == LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_SWEPT))
            {
                return Config.NAME_SWEPT;
            }
            if (feature == LicenseEnums.GetLicenseFeatureValue(LicenseEnums.LicenseFeatureEnum.BA_SITE))
            {
                return Config.NAME_CIVIL_MODELER;
            }
            return string.Empty;
        }

        internal static string GetDefaultGlobalOldLicenseFile()
        {
            return System.IO.Path.Combine(GetDefaultLicenseDirectory(), GetLicenseFileName());
        }
        internal static string GetDefaultGlobalLicenseFile()
        {
            return GetDefaultLicenseFile(0);
        }
        internal static string GetDefaultLicenseFile(int app)
        {
            return System.IO.Path.Combine(GetDefaultLicenseDirectory(), TranslateModuleToLicenseName(app));
        }

        internal static string GetDefaultLicenseDirectory()
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"MiteroLabs");
        }

        public static string TranslateModuleToLicenseName(int moduleId)
        {
            var result = string.Empty;
            if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_SIGNSSTRIPES)
            {
                result = SIGNS_STRIPES_LIC;
            }
            else if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_REPORT)
            {
                result = REPORTING_LIC;
            }
            else if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_SWEPT)
            {
                result = SWEPT_PATH_LIC;
            }
            else if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_CIVIL_MODELER)
            {
                result = CIVIL_MODELER_LIC;
            }
            else if (moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_REVIT ||
                     moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_CIVIL ||
                moduleId == (int)LicenseEnums.LicenseActivationModuleEnum.CODE_ACAD)
            {
                result = TOOLKIT_LIC;
            }
            return "license" + result + ".lic";
        }
    }    
}
