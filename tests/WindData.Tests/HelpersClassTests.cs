/*
 * Unit tests that call HelpersClass directly in the test process. They cover compass text for
 * degrees, cutting decimals, turning UTC text into local time, the check for past hours, and the
 * alerts printed for server errors.
 */
using System;
using System.IO;
using WindData.HelperClasses;
using Xunit;

namespace WindData.Tests
{
    public class HelpersClassTests
    {
        readonly HelpersClass clsHc = new HelpersClass ();

        static string Utc (DateTime dt)
        {
            // UTC text rounded down to the whole hour, in the form IsHistoric is given.
            return dt.ToString ("yyyy-MM-dd HH:00:00");
        }

        /// <summary>
        /// Sectors are 22.5 degrees wide and centred on each point: 11.25 starts NNØ and 348.75
        /// starts N again. A comma also counts as the decimal mark, text that is not a number comes
        /// back unchanged, and short numbers are padded to three characters.
        /// </summary>
        [Theory]
        [InlineData ("5", "  5    N")]
        [InlineData ("11.25", "11.25    NNØ")]
        [InlineData ("101,25", "101,25    Ø")]
        [InlineData ("225", "225    SV")]
        [InlineData ("348.7", "348.7    NNV")]
        [InlineData ("348.75", "348.75    N")]
        [InlineData ("abc", "abc")]
        public void DegreesToTextNamesTheCompassSector (string strDegrees, string strExpected)
        {
            Assert.Equal (strExpected, clsHc.DegreesToText (strDegrees));
        }

        [Fact]
        public void AdjustDecimalsCutsToTheGivenDecimals ()
        {
            // Extra digits are cut, not rounded, so 5.678 gives 5.6. Values with no or fewer
            // decimals stay as they are.
            Assert.Equal ("5.6", clsHc.AdjustDecimals ("5.678", 1, '.'));
            Assert.Equal ("12", clsHc.AdjustDecimals ("12", 2, '.'));
            Assert.Equal ("0.5", clsHc.AdjustDecimals ("0.5", 2, '.'));
        }

        [Fact]
        public void FormatDateTimeGivesLocalTimeAndLeavesOtherTextAsItWas ()
        {
            DateTime dt = new DateTime (2026, 12, 10, 13, 0, 0, DateTimeKind.Utc);
            // The input is read as UTC and printed in local time.
            Assert.Equal (dt.ToLocalTime ().ToString ("dd-MM-yyyy HH:mm:ss"), clsHc.FormatDateTime ("2026-12-10 13:00:00"));
            Assert.Equal ("10/12 13", clsHc.FormatDateTime ("10/12 13"));
        }

        [Fact]
        public void IsHistoricMeansBeforeTheCurrentHour ()
        {
            Assert.True (clsHc.IsHistoric (Utc (DateTime.UtcNow.AddHours (-2))));
            Assert.False (clsHc.IsHistoric (Utc (DateTime.UtcNow)));
            Assert.False (clsHc.IsHistoric (Utc (DateTime.UtcNow.AddHours (1))));
            Assert.False (clsHc.IsHistoric ("no date"));
        }

        [Theory]
        [InlineData (0, "(404) Not Found", "alert (Critical): Fejl : FCOO Danmark\n  Der kan ikke udtrækkes målinger")]
        [InlineData (1, "(404) Not Found", "alert (Critical): Fejl : MET Norge (YR)\n")]
        [InlineData (3, "(400) Bad Request", "alert (Informational): Bølgehøjde\n  Der findes ingen data for Bølgehøjde !")]
        [InlineData (0, "(503) Server Unavailable", "alert (Critical): Fejl : FCOO Danmark\n   Et par gange i timen kan der ikke hentes data")]
        [InlineData (2, "Connection refused", "alert (Critical): Fejl : FCOO Danmark\n  Connection refused\n")]
        public void TranslateExceptionExplainsTheServersAnswer (int i, string strMessage, string strExpected)
        {
            TextWriter output = Console.Out;
            StringWriter writer = new StringWriter ();
            Console.SetOut (writer);
            // An empty input ends at once the alert's wait for a typed answer.
            Console.SetIn (new StringReader (string.Empty));
            try
            {
                clsHc.TranslateException (i, new Exception (strMessage));
            }
            finally
            {
                Console.SetOut (output);
            }
            // Carriage returns are removed so the expected text matches on any platform.
            Assert.Contains (strExpected, writer.ToString ().Replace ("\r", string.Empty));
        }
    }
}
