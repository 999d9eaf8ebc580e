/*
 * Keeps a list of saved locations in a JSON setup file under the user's Documents folder, in a
 * subfolder named after the running process, and offers small conversion and alert helpers for the
 * UI. LoadJsonData creates the folder and file when absent, reads and sorts the locations and puts
 * a blank or new-location placeholder at index 0. SaveJsonData drops index 0 before writing, so a
 * list must keep that placeholder first before it is saved. Failures in either path are shown to
 * the user as modal alerts rather than thrown. The remaining methods turn check-box states, error
 * messages, decimal strings, UTC time strings and compass degrees into values for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using Foundation;
using AppKit;
using Newtonsoft.Json;
using System.Diagnostics;
using WindData.DataClasses;

namespace WindData.HelperClasses
{
	public class HelpersClass
	{
        static readonly string setupfile_name = "/VinddataSetup.json";
        static readonly string doc_dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Documents");
        /// <summary>
        /// The folder name follows the executable's process name, so a renamed app reads and writes
        /// a different setup file.
        /// </summary>
        static readonly string app_name = Process.GetCurrentProcess().ProcessName;
		static readonly string dirSetupFile = Path.Combine(doc_dir, app_name);
        /// <summary>
        /// Set after a successful save; nothing in this class clears it.
        /// </summary>
        public static bool bUpdateLocations = false;
        /// <summary>
        /// Name given to the placeholder entry when LoadJsonData is called with bNewLoc set.
        /// </summary>
        public readonly string NewLocation = "...Opret ny lokation";
        
        public HelpersClass()
        {
            // Writes the setup folder path to the console each time an instance is made.
            System.Console.WriteLine(dirSetupFile);
        }
        
        public List<Location> LoadJsonData(bool bNewLoc = false)
        {   
	        List<Location> RawData = new List<Location>();
	        List<Location> RetData = new List<Location>();
			try
			{
                if (!Directory.Exists(dirSetupFile))
                {
                    Directory.CreateDirectory(dirSetupFile);
                }

				// setupfile_name starts with a slash, so plain concatenation yields a path inside
				// dirSetupFile. An empty file is created so that the read below does not fail on
				// first run.
				if (!File.Exists(dirSetupFile + setupfile_name))
				{
					File.CreateText(dirSetupFile + setupfile_name).Close();
				}

	        	// An empty file deserializes to null, which leaves RetData empty, so only the
	        	// placeholder ends up in the result.
	        	RawData = JsonConvert.DeserializeObject<List<Location>>(File.ReadAllText(dirSetupFile + setupfile_name)); 
                if (RawData != null)
                {
		        	// Sorted by name, so the locations follow the placeholder in alphabetical
		        	// order.
		        	RetData = RawData.OrderBy(x => x.LocationName).ToList();
                }

                // On success the placeholder sits at index 0 with empty coordinates; with bNewLoc
                // its name is NewLocation, otherwise it is empty.
                Location LocNew = new Location();
                if (bNewLoc)
                {
                    LocNew.LocationName = NewLocation;
                }
                else
                {
                    LocNew.LocationName = string.Empty;
                }
                LocNew.Latitude = string.Empty;
                LocNew.Longitude = string.Empty;
                RetData.Insert(0, LocNew);
            }
			catch (Exception ex)
			{
                // Any failure, such as an unreadable file or invalid JSON, is shown as a critical
                // alert. RetData is then returned as it stood, which can be empty or lack the
                // placeholder.
                var WarningAlert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Critical,
                    InformativeText = ex.Message,
                    MessageText = "Setup fil fejl"
                };
                WarningAlert.RunModal();
			}
			return(RetData);
        }

        public void SaveJsonData(List<Location> lstData)
        {
            try
            {
                // Index 0 is taken to be the placeholder from LoadJsonData and is dropped; a list
                // passed without it loses its first real location. An empty list gives an empty
                // result, since Skip accepts it.
                lstData = lstData.Skip(1).ToList();
                // File.CreateText replaces any existing file, so the whole list is rewritten each
                // time.
                using (StreamWriter wr = File.CreateText(dirSetupFile + setupfile_name))
                {
                    JsonSerializer s = new JsonSerializer();
                    s.Formatting = Newtonsoft.Json.Formatting.Indented;
                    s.Serialize(wr, lstData);
                    // Only reached when serialization did not throw.
                    bUpdateLocations = true;
                }
			}
			catch (Exception ex)
			{
                var WarningAlert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Critical,
                    InformativeText = ex.Message,
                    MessageText = "Lagringsfejl"
                };
                WarningAlert.RunModal();
			}
        }
        
        public NSCellStateValue ConvertBoolToStateValue(bool bValue)
        {
            NSCellStateValue CBState = NSCellStateValue.Off;
            if (bValue)
            {
                CBState = NSCellStateValue.On;
            }
            return(CBState);
        }
        
        /// <summary>
        /// Only On gives true; Off and Mixed both give false.
        /// </summary>
        public bool ConvertStateValueToBool(NSCellStateValue nsStateValue)
        {
            bool bState = false;
            if (nsStateValue == NSCellStateValue.On)
            {
                bState = true;
            }
            return(bState);
        }
        
        /// <summary>
        /// i does double duty: equal to 1 it selects the first provider label for the title, and
        /// any other value selects the second. In the 400 branch it selects the measurement name.
        /// The message text is searched for 404, 400 and 503 in that order, and only the first
        /// match shows its alert.
        /// </summary>
        public void TranslateException(int i, Exception ex)
        {
            string strOrg;
            if (i == 1)
            {
                strOrg = "MET Norge (YR)";
            }
            else
            {
                strOrg = "FCOO Danmark";
            }
            
            if(ex.Message.Contains("404"))
            {
                var WarningAlert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Critical,
                    InformativeText = "Der kan ikke udtrækkes målinger for de specificerede koordinater!\n\nData dækker kun området omkring Danmark.\n\nTilladte koordinater:\n   Længdegrad :\t-11.00  -->  26.41\n   Breddegrad :\t 49.00  -->  66.20\n\nTjek venligst de anvendte koordinater...",
                    MessageText = "Fejl : " + strOrg
                };
                WarningAlert.RunModal();
                return;
            }

            if (ex.Message.Contains("400"))
            {
                string strType = string.Empty;
                // An i outside 0 to 7 leaves strType empty, so the alert names no measurement.
                switch (i)
                {
                    case 0:
                        strType = "Vindhastighed";
                        break;
                    case 1:
                        strType = "Vindretning";
                        break;
                    case 2:
                        strType = "Bølgeperiode";
                        break;
                    case 3:
                        strType = "Bølgehøjde";
                        break;
                    case 4:
                        strType = "Strøm";
                        break;
                    case 5:
                        strType = "Lufttemperatur";
                        break;
                    case 6:
                        strType = "Havtemperatur";
                        break;
                    case 7:
                        strType = "Nedbør";
                        break;
                }
                var WarningAlert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Der findes ingen data for " + strType + " !",
                    MessageText = strType
                };
                WarningAlert.RunModal();
                return;
            }

            if (ex.Message.Contains("503"))
            {
                var WarningAlert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Critical,
                    InformativeText = " Et par gange i timen kan der ikke hentes data fra FCOO's database. Det skyldes, at de opdaterer deres prognose data.\n" +
                                      "I de sene aftentimer kan der opstå længere stop perioder.\n" +
                                      "\nPrøv venligst igen om et par minutter...",
                    MessageText = "Fejl : " + strOrg
                };
                WarningAlert.RunModal();
                return;
            }
            
            // Fallback for messages that contain none of the three codes: the raw exception text
            // is shown.
            var ExceptionAlert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Critical,
                InformativeText = ex.Message,
                MessageText = "Fejl : " + strOrg
            };
            ExceptionAlert.RunModal();
        }

        /// <summary>
        /// Truncates rather than rounds to nNoDecimals digits after the first chrSearch. Example:
        /// for "12.3456", 2 and '.', the dot is at index 2, so Substring(0, 5) returns "12.34".
        /// When fewer digits follow, Substring throws and the catch returns the input unchanged; a
        /// null input comes back as null the same way.
        /// </summary>
        public string AdjustDecimals(string strValue, int nNoDecimals, char chrSearch)
        {
            try
            {
                if (strValue.IndexOf(chrSearch) < 0)
                {
                    return(strValue);
                }
                return(strValue.Substring(0, strValue.IndexOf(chrSearch) + (nNoDecimals + 1)));
            }
            catch {}
            return(strValue);
        }
        
        /// <summary>
        /// Returns true only when the time is before now and falls in an earlier clock hour. With
        /// now at 14:40 local, 14:05 gives false and 13:59 gives true. An unparsable string is
        /// logged and gives false.
        /// </summary>
        public bool IsHistoric(string strDateTime)
        {
            CultureInfo provider = CultureInfo.InvariantCulture;
            DateTime dtLocDateTime = DateTime.Now;
            try
            {
                // ParseExact yields an unspecified-kind time, which ToLocalTime treats as UTC, so
                // the input is read as a UTC timestamp.
                DateTime dtSourceDateTime = DateTime.ParseExact(strDateTime, "yyyy-MM-dd HH:mm:ss", provider).ToLocalTime();
                if (dtLocDateTime > dtSourceDateTime)
                {
                    if (dtLocDateTime.Date != dtSourceDateTime.Date || dtLocDateTime.Hour != dtSourceDateTime.Hour)
                    {
                        return true;
                    } 
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Appends one of 16 compass labels, each sector 22.5 degrees wide and centred on its
        /// point. For example, "200" falls in 191.25 to 213.75 and returns "200    SSV". A comma is
        /// accepted as the decimal separator, but the original text is what gets echoed. The parse
        /// styles allow no sign, so negative values, values of 360 and above, and unparsable text
        /// are returned unchanged.
        /// </summary>
        public string DegreesToText(string strDirection)
        {
            try
            {
                double d;
                NumberStyles styles = NumberStyles.AllowDecimalPoint;
                CultureInfo provider = CultureInfo.InvariantCulture;
                if (Double.TryParse(strDirection.Replace(',', '.'), styles, provider, out d))
                {
                    if (d >= 0 && d < 11.25)
                    {
                        // {0,3} right-aligns to width 3, so "5" becomes two spaces followed by 5.
                        return(String.Format("{0,3}", strDirection) + "    N");
                    }
                    if (d >= 11.25 && d < 33.75)
                    {
                        return(String.Format("{0,3}", strDirection) + "    NNØ");
                    }
                    if (d >= 33.75 && d < 56.25)
                    {
                        return(String.Format("{0,3}", strDirection) + "    NØ");
                    }
                    if (d >= 56.25 && d < 78.75)
                    {
                         return(String.Format("{0,3}", strDirection) + "    ØNØ");
                    }
                    // The upper bound is inclusive here, so exactly 101.25 returns Ø.
                    if (d >= 78.75 && d <= 101.25)
                    {
                        return(String.Format("{0,3}", strDirection) + "    Ø");
                    }        
                    if (d >= 101.25 && d < 123.75)
                    {
                        return(String.Format("{0,3}", strDirection) + "    ØSØ");
                    }
                    if (d >= 123.75 && d < 146.25)
                    {
                        return(String.Format("{0,3}", strDirection) + "    SØ");
                    }
                    if (d >= 146.25 && d < 168.75)
                    {
                        return(String.Format("{0,3}", strDirection) + "    SSØ");
                    }
                    if (d >= 168.75 && d < 191.25)
                    {
                        return(String.Format("{0,3}", strDirection) + "    S");
                    }
                    if (d >= 191.25 && d < 213.75)
                    {
                        return(String.Format("{0,3}", strDirection) + "    SSV");
                    }
                    if (d >= 213.75 && d < 236.25)
                    {
                        return(String.Format("{0,3}", strDirection) + "    SV");
                    }
                    if (d >= 236.25 && d < 258.75)
                    {
                        return(String.Format("{0,3}", strDirection) + "    VSV");
                    }
                    if (d >= 258.75 && d < 281.25)
                    {
                        return(String.Format("{0,3}", strDirection) + "    V");
                    }
                    if (d >= 281.25 && d < 303.75)
                    {
                        return(String.Format("{0,3}", strDirection) + "    VNV");
                    }
                    if (d >= 303.75 && d < 326.25)
                    {
                        return(String.Format("{0,3}", strDirection) + "    NV");
                    }
                    if (d >= 326.25 && d < 348.75)
                    {
                        return(String.Format("{0,3}", strDirection) + "    NNV");
                    }
                    // The north sector wraps around 0, so both ends of the scale give N.
                    if (d >= 348.75 && d < 360)
                    {
                        return(String.Format("{0,3}", strDirection) + "    N");
                    }
                }
            }
            catch {}
            return(strDirection);
        }


        /// <summary>
        /// Reads the same UTC format as IsHistoric and returns local time as day-month-year. Text
        /// that does not match is logged and returned as given.
        /// </summary>
        public string FormatDateTime(string strDateTime)
        {
            CultureInfo provider = CultureInfo.InvariantCulture;
            try
            {
                DateTime dtSourceDateTime = DateTime.ParseExact(strDateTime, "yyyy-MM-dd HH:mm:ss", provider).ToLocalTime();
                return(dtSourceDateTime.ToString("dd-MM-yyyy HH:mm:ss"));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return(strDateTime);
        }

	    /// <summary>
	    /// Opens a fixed web map address with the system's default handler.
	    /// </summary>
	    public void StartGoogleMaps() 
	    {
		    NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl("https://maps.google.com"));
	    }
    }
}
