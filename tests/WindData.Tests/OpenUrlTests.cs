/*
 * Checks the web and mail addresses the program opens from the location-on-map menu item and the
 * feedback window. WaitFor is used because an "open:" line may arrive after Do's marker.
 */
using Xunit;

namespace WindData.Tests
{
    public class OpenUrlTests
    {
        [Fact]
        public void VisValgtLokationOpensTheChosenLocationOnAMap ()
        {
            using App app = new App (App.TwoLocations);
            // With no location chosen, the menu item opens nothing.
            Assert.DoesNotContain ("open: ", app.Do ("click VisValgtLokationMenuItem"));
            app.Do ("select LocationCb Klitmøller", "click VisValgtLokationMenuItem");
            // The map query puts latitude before longitude.
            app.WaitFor ("open: http://maps.google.com/maps?z10&t=k&q=loc:57.04,8.49\n");
        }

        [Fact]
        public void FeedbackSendsMailOpensTheDownloadPageAndCloses ()
        {
            using App app = new App ();
            app.Do ("click FeedbackMenuItem", "click SendMailBtn");
            app.WaitFor ("open: mailto:feedback@mail.example?subject=Feedback\n");
            app.Do ("click DownloadBtn");
            app.WaitFor ("open: https://downloads.example/da_dk/windsurfing-download-winddata-applikation\n");
            Assert.Contains ("window: ViewController", app.Do ("click CloseBtn", "show"));
        }
    }
}
