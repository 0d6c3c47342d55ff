using System;
using System.Globalization;

namespace Mitero.Licensing.CurvesAndTurns
{
    public partial class Licenca
    {
        /// <summary>
        /// True only when today falls within the signed period. On any failure, days and served
        /// stay 0.
        /// </summary>
        public bool CheckDemo(string validationKey, string demoKey, out int days, out int served)
        {
            days = 0;
            served = 0;

            // the demo code's payload is the trial's first and last day: "yyyy-MM-dd;yyyy-MM-dd"
            var period = (Worker.Verify(validationKey, demoKey) ?? string.Empty).Split(';');
            DateTime first;
            DateTime last;
            // Both bounds are inclusive. A null payload becomes empty and splits into one part, so
            // it fails here.
            if (period.Length != 2 ||
                !DateTime.TryParseExact(period[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out first) ||
                !DateTime.TryParseExact(period[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out last) ||
                DateTime.Today < first || DateTime.Today > last)
            {
                return false;
            }

            // For a period from 5 days ago to 5 days ahead, days is 5 and served is 5.
            days = (last - DateTime.Today).Days;
            served = (DateTime.Today - first).Days;
            return true;
        }
    }
}
