/*
 * Keeps a latitude and longitude as strings and, when the menu action fires, opens a satellite map
 * centred on that point through NSWorkspace. Both values start empty, and the action does nothing
 * until both have been set.
 */
using AppKit;
using Foundation;
using System;

namespace WindData
{
	[Register ("AppDelegate")]
	public partial class AppDelegate : NSApplicationDelegate
	{
        private string strLongitude;
        private string strLatitude;

        public string Longitude
        {
            get { return strLongitude; }
            set { strLongitude = value; }
        }

        public string Latitude
        {
            get { return strLatitude; }
            set { strLatitude = value; }
        }

        public AppDelegate ()
		{
            strLongitude = string.Empty;
            strLatitude = string.Empty;
        }

		public override void DidFinishLaunching (NSNotification notification)
		{

		}

		public override void WillTerminate (NSNotification notification)
		{

		}

        [Action ("VisValgtLokation:")]
        partial void VisValgtLokation (Foundation.NSObject sender)
        {
            if (!strLongitude.Equals (string.Empty) && !strLatitude.Equals (string.Empty))
            {
                string strZoomLevel = "z10";
                string strMapType = "&t=k";
                string strLocationPrefix = "&q=loc:";
                // Commas become dots, so a decimal-comma value such as "55,67" is sent as "55.67".
                // The latitude is written first, then the longitude, matching the loc: query
                // order.
                string strLocationUrl = "http://maps.google.com/maps?" + strZoomLevel + strMapType + strLocationPrefix + strLatitude.Replace (',', '.') + "," + strLongitude.Replace (',', '.');
                NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (strLocationUrl));
            }
        }
	}
}
