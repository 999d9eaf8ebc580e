/*
 * Tests of the location dialog. They cover create, edit, delete and cancel, confirmations answered
 * by typing Ja or Nej, and what ends up in the setup file under HOME. AssertMainPopUpBecomes polls
 * the main window's pop-up, which may be refreshed only after the command's marker has been
 * answered.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WindData.Tests
{
    public class SetupLocationTests
    {
        static void AssertMainPopUpBecomes (App app, string strExpected)
        {
            string strLine = null;
            // Shows the window up to 50 times until the pop-up line matches, then asserts on the
            // last one.
            for (int i = 0; i < 50 && strLine != strExpected; i++)
            {
                strLine = App.Line (app.Do ("show"), "LocationCb");
            }
            Assert.Equal (strExpected, strLine);
        }

        [Fact]
        public void CreateAfterADeleteInTheSameDialogIsSavedAndListed ()
        {
            using App app = new App (App.TwoLocations);
            app.Do ("click SetupMenuItem", "select SetupLocationCb Hvide Sande", "click DeleteBtn", "Ja");
            // Numbers typed with a comma are saved with a dot, as the assertions below expect.
            string strShow = app.Do ("type LocationNameTb Løkken", "type LonTb 57,37", "type LatTb 9,71", "click WindLimitCb", "type SetupWindLimitTb 8,5",
                                     "click SetupSkipHistoricCb", "click SaveBtn", "Ja", "show");
            Assert.Contains ("alert (Informational): Gem ændringer: Løkken", strShow);
            Assert.Contains ("window: ViewController", strShow);
            JArray locations = JArray.Parse (File.ReadAllText (app.SetupFile));
            // The new location goes after the remaining one in file order; the main pop-up sorts
            // its items instead.
            Assert.Equal (new[] { "Klitmøller", "Løkken" }, locations.Select (x => (string) x["LocationName"]));
            Assert.Equal ("9.71", (string) locations[1]["Longitude"]);
            Assert.Equal ("57.37", (string) locations[1]["Latitude"]);
            Assert.Equal ("8.5", (string) locations[1]["Limit"]);
            Assert.True ((bool) locations[1]["ApplyLimit"] && (bool) locations[1]["SkipHistoric"]);
            AssertMainPopUpBecomes (app, "LocationCb: pop-up *\"\" | \"Klitmøller\" | \"Løkken\"");
        }

        [Fact]
        public void AMissingNameOrAWrongLongitudeKeepsTheDialogOpenAndSavesNothing ()
        {
            using App app = new App ();
            // Ja confirms the save, and the empty line then dismisses the validation alert that
            // follows.
            string strOutput = app.Do ("click SetupMenuItem", "type LonTb 8.1", "type LatTb 56.0", "click SaveBtn", "Ja", "", "show");
            Assert.Contains ("alert (Informational): Navn på lokation mangler", strOutput);
            Assert.Contains ("window: Opret / Editér lokation", strOutput);
            strOutput = app.Do ("type LocationNameTb Ringkøbing", "type LonTb abc", "click SaveBtn", "Ja", "", "show");
            Assert.Contains ("alert (Informational): Format fejl\n  Den indtastede længdegrad har forkert tal format !", strOutput);
            Assert.Contains ("window: Opret / Editér lokation", strOutput);
            // The file stays as empty as on first start.
            Assert.Equal (string.Empty, File.ReadAllText (app.SetupFile));
        }

        [Fact]
        public void EditSavesOnYesAndNotOnNo ()
        {
            using App app = new App (App.TwoLocations);
            app.Do ("click SetupMenuItem", "select SetupLocationCb Klitmøller", "type LonTb 8.50", "click SaveBtn", "Ja");
            // The edited location is expected at index 1, after Hvide Sande, so saving an edit
            // puts the location last.
            Assert.Equal ("8.50", (string) JArray.Parse (File.ReadAllText (app.SetupFile))[1]["Longitude"]);
            string strShow = app.Do ("click SetupMenuItem", "select SetupLocationCb Klitmøller", "type LatTb 57.10", "click SaveBtn", "Nej", "show");
            Assert.Contains ("window: ViewController", strShow);
            // Nej leaves the file as the first edit saved it.
            Assert.Equal ("57.04", (string) JArray.Parse (File.ReadAllText (app.SetupFile))[1]["Latitude"]);
        }

        [Fact]
        public void DeleteAsksFirstAndRemovesTheLocationEverywhere ()
        {
            using App app = new App (App.TwoLocations);
            app.Do ("click SetupMenuItem", "select SetupLocationCb Klitmøller");
            Assert.Contains ("alert (Critical): Slet Klitmøller", app.Do ("click DeleteBtn", "Nej"));
            Assert.Contains ("Klitmøller", File.ReadAllText (app.SetupFile));
            string strShow = app.Do ("click DeleteBtn", "Ja", "show");
            // After the delete, the dialog goes back to the new-location item, which has no Slet
            // button.
            Assert.Equal ("SetupLocationCb: pop-up *\"...Opret ny lokation\" | \"Hvide Sande\"", App.Line (strShow, "SetupLocationCb"));
            Assert.Equal ("DeleteBtn: button \"Slet\" (hidden)", App.Line (strShow, "DeleteBtn"));
            Assert.DoesNotContain ("Klitmøller", File.ReadAllText (app.SetupFile));
            app.Do ("click CancelBtn");
            AssertMainPopUpBecomes (app, "LocationCb: pop-up *\"\" | \"Hvide Sande\"");
        }

        [Fact]
        public void CancelWindLimitCheckboxAndGoogleMaps ()
        {
            using App app = new App (App.TwoLocations);
            // The first click enables the limit field and the second disables it again.
            Assert.DoesNotContain ("SetupWindLimitTb: text \"\" (disabled)", app.Do ("click SetupMenuItem", "click WindLimitCb", "show"));
            Assert.Contains ("SetupWindLimitTb: text \"\" (disabled)", app.Do ("click WindLimitCb", "show"));
            Assert.Contains ("open: https://maps.google.com\n", app.Do ("click GoogleMapsBtn"));
            Assert.Contains ("window: ViewController", app.Do ("type LonTb 9.0", "click CancelBtn", "show"));
            // Cancel leaves the file exactly as it was written.
            Assert.Equal (App.TwoLocations, File.ReadAllText (app.SetupFile));
        }
    }
}
