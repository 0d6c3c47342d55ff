namespace Mitero.Licensing.CurvesAndTurns
{
    internal class Config
    {
        public static string GetActivationUrl()
        {
            return "activate/service2000.asmx/Activate?input=";
        }
        public static string GetHeartbeatUrl()
        {
            return "activate/service2000.asmx/Heartbeat?input=";
        }
        public static string GetVersionsUrl()
        {
            return "activate/service2000.asmx/Versions";
        }
        internal const string NAME_CIVIL3D_TOOLKIT = "Mitero Toolkit for Civil 3D";
        internal const string NAME_REVIT_TOOLKIT = "Mitero Toolkit for Revit";
        internal const string NAME_ACAD_TOOLKIT = "Mitero Toolkit for AutoCAD";
        internal const string NAME_SIGNS = "Mitero Signs and Stripes";
        internal const string NAME_REPORTING = "Mitero Reporting";
        internal const string NAME_SWEPT = "Mitero Swept Path";
        internal const string NAME_CIVIL_MODELER = "Mitero Civil Modeler";
    }
}
