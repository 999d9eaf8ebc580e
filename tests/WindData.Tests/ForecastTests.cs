/*
 * End-to-end tests of the main window's forecast table. Each test starts the program with a setup
 * file, chooses a location and checks the printed rows, columns, labels and colours. Row counts
 * and the first hour show how the historic-rows setting shapes the table.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace WindData.Tests
{
    public class ForecastTests
    {
        /// <summary>
        /// Same text as the first cell of a row, for example "10/12  13", in local time.
        /// </summary>
        static string Hour (DateTime dt)
        {
            return dt.ToString ("dd/MM  HH");
        }

        [Fact]
        public void ChoosingALocationFillsTheTableAndAppliesItsSettings ()
        {
            using App app = new App (App.TwoLocations);
            string strShow = app.Do ("select LocationCb Klitmøller", "show");
            string[][] aastrKlitmoller = App.Rows (strShow);
            Assert.Contains ("columns: Dato - Tid | Vindhastighed  (m/s) | Vindretning  (degrees)", strShow);
            // Klitmøller keeps historic rows and Hvide Sande skips them, so 52 against 49 means
            // three historic rows come first.
            Assert.Equal (52, aastrKlitmoller.Length);
            // Historic rows have no direction and show ID, the "Ingen data" mark explained by
            // NoDataLbl.
            Assert.All (aastrKlitmoller.Take (3), x => Assert.Equal ("ID", x[2]));
            // From the first current row on, the direction is up to three digits padded on the
            // left, four spaces, then a Danish compass point (Ø east, V west).
            Assert.Matches (new Regex (@"^ *\d{1,3}    (N|NNØ|NØ|ØNØ|Ø|ØSØ|SØ|SSØ|S|SSV|SV|VSV|V|VNV|NV|NNV)$"), aastrKlitmoller[3][2]);
            Assert.Equal ("NoDataLbl: text \"ID = Ingen data\"", App.Line (strShow, "NoDataLbl"));
            Assert.Equal ("SrvResponsLbl: text \"Server svar :   OK\"", App.Line (strShow, "SrvResponsLbl"));
            Assert.Equal ("ColorLimitCb: checkbox \"Farv vindgrænse (m/s)\" on", App.Line (strShow, "ColorLimitCb"));
            Assert.Equal ("WindLimitTb: text \"9\"", App.Line (strShow, "WindLimitTb"));
            Assert.EndsWith ("off", App.Line (strShow, "SkipHistoricCb"));

            strShow = app.Do ("select LocationCb Hvide Sande", "show");
            string[][] aastrHvideSande = App.Rows (strShow);
            Assert.EndsWith ("on", App.Line (strShow, "SkipHistoricCb"));
            Assert.EndsWith ("off", App.Line (strShow, "ColorLimitCb"));
            Assert.Equal ("LonLbl: text \"8.13\"", App.Line (strShow, "LonLbl"));
            Assert.Equal (49, aastrHvideSande.Length);
            // Klitmøller's row 3 and Hvide Sande's row 0 are the same current hour, so a different
            // wind speed shows the data came from the other location.
            Assert.NotEqual (aastrKlitmoller[3][1], aastrHvideSande[0][1]);
        }

        [Fact]
        public void SelectAllAndDeselectAllDecideTheColumnsOnReload ()
        {
            using App app = new App (App.TwoLocations);
            app.Do ("select LocationCb Klitmøller");
            string strShow = app.Do ("click SelectBtn", "click ReloadBtn", "show");
            Assert.Contains ("columns: Dato - Tid | Vindhastighed  (m/s) | Vindretning  (degrees) | Bølgeperiode  (s) | Bølgehøjde  (m) | Strøm  (m/s) | Lufttemperatur  (°C) | Havtemperatur  (°C) | Nedbør  (mm)", strShow);
            // Row 3 is the first row that is not historic, where every selected column has a
            // value.
            Assert.All (App.Rows (strShow)[3], x => Assert.NotEqual (string.Empty, x));

            strShow = app.Do ("click DeselectBtn", "click ReloadBtn", "show");
            // The newline proves that no further column follows wind speed.
            Assert.Contains ("columns: Dato - Tid | Vindhastighed  (m/s)\n", strShow);

            strShow = app.Do ("click WindSpeedCb", "click WaveHeightCb", "click ReloadBtn", "show");
            Assert.Contains ("columns: Dato - Tid | Vindhastighed  (m/s) | Bølgehøjde  (m)\n", strShow);
            string[][] aastrRows = App.Rows (strShow);
            Assert.NotEmpty (aastrRows);
            // The wind speed heading stays, but its cells are empty in every row, while wave
            // height cells are filled.
            Assert.All (aastrRows, x => Assert.True (x[1] == string.Empty && x[2] != string.Empty));
        }

        [Fact]
        public void SkipHistoricFetchesAgainFromTheCurrentHour ()
        {
            using App app = new App (App.TwoLocations);
            // With historic rows kept, the table starts three hours before the current hour.
            Assert.Equal (Hour (DateTime.Now.AddHours (-3)), App.Rows (app.Do ("select LocationCb Klitmøller", "show"))[0][0]);
            DateTime dtBefore = DateTime.Now;
            string[][] aastrRows = App.Rows (app.Do ("click SkipHistoricCb", "show"));
            // Either hour is accepted in case the clock passes an hour boundary while the click is
            // handled.
            Assert.Contains (aastrRows[0][0], new[] { Hour (dtBefore), Hour (DateTime.Now) });
        }

        [Fact]
        public void RowsAtOrOverTheWindLimitTurnGreen ()
        {
            using App app = new App (App.TwoLocations);
            Assert.DoesNotContain ("[SystemGreen]", app.Do ("select LocationCb Hvide Sande", "show"));
            string[][] aastrRows = App.Rows (app.Do ("click ColorLimitCb", "type WindLimitTb 8", "show"));
            Assert.Contains (aastrRows, x => x.Last () == "[SystemGreen]");
            Assert.Contains (aastrRows, x => x.Last () != "[SystemGreen]");
            // Each row is checked both ways: green exactly when its wind speed is 8 or more.
            Assert.All (aastrRows, x => Assert.Equal (double.Parse (x[1], CultureInfo.InvariantCulture) >= 8, x.Last () == "[SystemGreen]"));
        }

        [Fact]
        public void ALocationOutsideTheAreaGivesThe404Alert ()
        {
            using App app = new App ("[{\"LocationName\":\"Madrid\",\"Longitude\":\"-3.70\",\"Latitude\":\"40.41\",\"Limit\":\"\"}]");
            // The empty line answers the alert, which waits for a typed line before the program
            // goes on.
            string strOutput = app.Do ("select LocationCb Madrid", "", "show");
            Assert.Contains ("alert (Critical): Fejl : FCOO Danmark\n  Der kan ikke udtrækkes målinger for de specificerede koordinater!", strOutput);
            Assert.Empty (App.Rows (strOutput));
        }
    }
}
