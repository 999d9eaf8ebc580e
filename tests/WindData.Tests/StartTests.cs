/*
 * Checks the state right after start: an empty setup file and pop-up on the first run, saved
 * locations listed, and the About window opening and closing.
 */
using System.IO;
using Xunit;

namespace WindData.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartCreatesEmptySetupFileAndEmptyPopUp ()
        {
            using App app = new App ();
            string strShow = app.Do ("show");
            Assert.Equal ("LocationCb: pop-up *\"\"", App.Line (strShow, "LocationCb"));
            Assert.Equal (string.Empty, File.ReadAllText (app.SetupFile));
        }

        [Fact]
        public void SavedLocationsAreListedSortedAfterABlankItem ()
        {
            using App app = new App (App.TwoLocations);
            // The file lists Klitmøller first, yet the pop-up sorts by name after its blank item.
            Assert.Equal ("LocationCb: pop-up *\"\" | \"Hvide Sande\" | \"Klitmøller\"", App.Line (app.Do ("show"), "LocationCb"));
        }

        [Fact]
        public void AboutOpensFromItsMenuItemAndOkClosesIt ()
        {
            using App app = new App ();
            Assert.Contains ("window: AboutViewController", app.Do ("click AboutMenuItem", "show"));
            Assert.Contains ("window: ViewController", app.Do ("click AboutOkBtn", "show"));
        }
    }
}
