/*
 * Drives a macOS window that shows a weather time-series table for a chosen location. Choosing a
 * location, pressing reload or toggling the historic-data checkbox runs up to eight HTTP requests
 * in turn, one per quantity. Wind speed is always fetched, and its timestamps become the table
 * rows. Each other quantity is fetched only when its checkbox is on, and its values are stored in
 * a dictionary keyed by the same normalized time text so PresentValues can look them up row by
 * row. The quantity index 0 to 7 is shared by the fetch loop, both parsers, lstUnit and the row
 * builder, so their order must stay aligned. A fetch counter drops responses from superseded
 * requests, one timer hides the progress bar after the last step, and another polls a static flag
 * to reload the location list.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using WindData.DataClasses;
using WindData.HelperClasses;

namespace WindData
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name so the storyboard can
    /// create it; the Outlet and Action attributes below bind by the same names.
    /// </summary>
    [Register("ViewController")]
    public class ViewController : NSViewController
    {

        /// <summary>
        /// Receives the selected location's longitude and latitude so other parts of the app can
        /// read them; it is cleared when the chosen location has an empty name.
        /// </summary>
        private AppDelegate appDelegate;
        /// <summary>
        /// Helper used for loading locations, state conversions, value formatting and error
        /// translation; its static bUpdateLocations flag is polled by timerUpdateLocations.
        /// </summary>
        private HelpersClass clsHc;
        /// <summary>
        /// Replaced with a new instance on every PresentValues call; ReloadTableData hands the
        /// current instance to a fresh table delegate.
        /// </summary>
        private WindDataTableDataSource DataSource;
        /// <summary>
        /// Locations loaded by HelpersClass.LoadJsonData; entries are matched to the popup by
        /// LocationName.
        /// </summary>
        private List<Location> lstLocations;
        private List<string> lstNoValue;
        /// <summary>
        /// Holds one unit string per quantity index 0 to 7, written by the parsers and read by
        /// AdjustColumnTitles.
        /// </summary>
        private List<string> lstUnit;
        /// <summary>
        /// Scratch list that IterateProps_FCOO reassigns on every call, so it only holds the most
        /// recently parsed series.
        /// </summary>
        private List<string> lstData;
        /// <summary>
        /// Reassigned by IterateProps_FCOO but appended to by IterateProps_YR, so its contents
        /// depend on which parser ran last.
        /// </summary>
        private List<string> lstDateTime;
        /// <summary>
        /// The keys of this dictionary define the table rows, and its values are the raw wind speed
        /// text.
        /// </summary>
        private Dictionary<string, string> dictWind;
        /// <summary>
        /// The remaining series share dictWind's key format, normalized time text, so a row's time
        /// can be looked up directly in each one; a key that is absent becomes ID in the table.
        /// </summary>
        private Dictionary<string, string> dictWindDirection;
        private Dictionary<string, string> dictWavePeriod;
        private Dictionary<string, string> dictWaveHeight;
        private Dictionary<string, string> dictSeaCurrent;
        private Dictionary<string, string> dictAirTemperature;
        private Dictionary<string, string> dictSeaTemperature;
        private Dictionary<string, string> dictPrecipitation;

        /// <summary>
        /// Set by the reload and historic-checkbox handlers so that the selection handler keeps the
        /// user's current checkbox and limit settings instead of copying them from the Location
        /// record.
        /// </summary>
        private bool bReloadPressed;
        /// <summary>
        /// Incremented by each selection-handler call; a call whose captured number no longer
        /// matches drops its own response and stops.
        /// </summary>
        private int nFetchCount;

        /// <summary>
        /// Hides the progress bar after the last fetch step and then stops itself.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Keeps running for the life of the view and checks every 2000 ms whether the location
        /// list must be reloaded.
        /// </summary>
        private System.Timers.Timer timerUpdateLocations;

        /// <summary>
        /// Builds only plain collections, because the storyboard outlets are not connected until
        /// the view loads.
        /// </summary>
        public ViewController(IntPtr handle) : base(handle)
        {
            appDelegate = (AppDelegate)NSApplication.SharedApplication.Delegate;
            clsHc = new HelpersClass();
            lstLocations = new List<Location>();
            lstNoValue = new List<string>();
            lstNoValue.Add("-9999");
            lstNoValue.Add("-9999");
            lstNoValue.Add("-9999");
            lstNoValue.Add("-9999");

            lstNoValue.Add("-9999");
            lstNoValue.Add("-9999");
            lstNoValue.Add("-9999");
            lstNoValue.Add("-9999");

            // Eight empty slots, so lstUnit[i] assignments for i from 0 to 7 hit existing entries;
            // a shorter list would throw ArgumentOutOfRangeException, and titles show empty
            // parentheses until a unit has been parsed.
            lstUnit = new List<string>();
            lstUnit.Add("");
            lstUnit.Add("");
            lstUnit.Add("");
            lstUnit.Add("");

            lstUnit.Add("");
            lstUnit.Add("");
            lstUnit.Add("");
            lstUnit.Add("");

            lstData = new List<string>();
            lstDateTime = new List<string>();
            dictWind = new Dictionary<string, string>();
            dictWindDirection = new Dictionary<string, string>();
            dictWavePeriod = new Dictionary<string, string>();
            dictWaveHeight = new Dictionary<string, string>();
            dictSeaCurrent = new Dictionary<string, string>();
            dictAirTemperature = new Dictionary<string, string>();
            dictSeaTemperature = new Dictionary<string, string>();
            dictPrecipitation = new Dictionary<string, string>();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Outlets are usable from here on, so the popup and labels are filled now instead of
            // in the constructor.
            lstLocations = clsHc.LoadJsonData(false);

            // The popup is rebuilt from scratch, and its item order follows lstLocations.
            LocationCb.RemoveAllItems();
            foreach (var item in lstLocations)
            {
                LocationCb.AddItem(item.LocationName); 
            }
            LocationLbl.StringValue = string.Empty;
            LonLbl.StringValue = string.Empty;
            LatLbl.StringValue = string.Empty;
            SrvResponsLbl.StringValue = string.Empty;
            progressBar.Hidden = true;

            // Wind direction starts checked, while the other optional checkboxes keep whatever
            // state the storyboard gives them.
            WindDirectionCb.State = NSCellStateValue.On;

            // The columns at indices 2 to 8, seven in all, start hidden; AdjustColumnsVisibility
            // shows the checked ones after the first fetch.
            for (int i = 2; i <= 8; i++)
            {
                WindDataTable.TableColumns()[i].Hidden = true;
            }

            // Setting Enabled and then calling Stop leaves this timer stopped; only ShowProgress
            // starts it, on the final step.
            timer = new System.Timers.Timer();
            timer.Interval = 4000;
            timer.Enabled = true;
            timer.Elapsed += Timer_Elapsed;
            timer.Stop();

            // Started here and left running, so the location popup can refresh without any user
            // action.
            timerUpdateLocations = new System.Timers.Timer();
            timerUpdateLocations.Interval = 2000;
            timerUpdateLocations.Enabled = true;
            timerUpdateLocations.Elapsed += TimerUpdateLocations_Elapsed;
            timerUpdateLocations.Start();
        }

        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }


        /// <summary>
        /// Timer events arrive on a thread-pool thread, so the UI changes are marshalled to the
        /// main thread. Stopping the timer here makes each Start in ShowProgress fire once, 4000 ms
        /// after the last step.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            InvokeOnMainThread(delegate
            {
                progressBar.DoubleValue = 0;
                progressBar.Hidden = true;
            });
            timer.Stop();
        }

        /// <summary>
        /// Polls a static flag that is set elsewhere when the stored locations change.
        /// </summary>
        private void TimerUpdateLocations_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (HelpersClass.bUpdateLocations)
            {
                Console.WriteLine("TimerUpdateLocations_Elapsed aktiv !");
                // The flag is cleared before the reload, so a change flagged during the reload is
                // picked up on a later tick.
                timerUpdateLocations.Enabled = false;
                HelpersClass.bUpdateLocations = false;

                // BeginInvokeOnMainThread queues the work without waiting, so the timer is
                // re-enabled before the popup has been rebuilt.
                BeginInvokeOnMainThread(delegate
                {
                    lstLocations = clsHc.LoadJsonData(false);
                    LocationCb.RemoveAllItems();
                    foreach (var item in lstLocations)
                    {
                        LocationCb.AddItem(item.LocationName);
                    }
                });
                timerUpdateLocations.Enabled = true;
            }
        }



        /// <summary>
        /// Resets per-fetch state before a new round of requests. It stops a pending hide so the
        /// bar is not hidden mid-fetch, and it empties every series so unfetched quantities show as
        /// ID. It also shows the bar at zero and hides NoDataLbl, which PresentValues shows again
        /// if any cell lacks data. lstUnit is left unchanged, so units from earlier fetches
        /// persist.
        /// </summary>
        private void InitGui()
        {
            timer.Stop();
            LocationLbl.StringValue = string.Empty;
            lstData.Clear();
            lstDateTime.Clear();
            dictWind.Clear();
            dictWindDirection.Clear();
            dictWavePeriod.Clear();
            dictWaveHeight.Clear();
            dictSeaCurrent.Clear();
            dictAirTemperature.Clear();
            dictSeaTemperature.Clear();
            dictPrecipitation.Clear();
            progressBar.Hidden = false;
            progressBar.DoubleValue = 0;
            NoDataLbl.Hidden = true;
        }

        /// <summary>
        /// Each optional column is visible exactly when its checkbox is on; the time and wind speed
        /// columns are not touched here.
        /// </summary>
        private void AdjustColumnsVisibility()
        {
            WindDirectionColumn.Hidden = !clsHc.ConvertStateValueToBool(WindDirectionCb.State);
            WavePeriodColumn.Hidden = !clsHc.ConvertStateValueToBool(WavePeriodCb.State);
            WaveHeightColumn.Hidden = !clsHc.ConvertStateValueToBool(WaveHeightCb.State);
            SeaCurrentColumn.Hidden = !clsHc.ConvertStateValueToBool(SeaCurrentCb.State);
            AirTemperatureColumn.Hidden = !clsHc.ConvertStateValueToBool(AirTemperatureCb.State);
            SeaTemperatureColumn.Hidden = !clsHc.ConvertStateValueToBool(SeaTemperatureCb.State);
            PrecipitationColumn.Hidden = !clsHc.ConvertStateValueToBool(PrecipitationCb.State);
        }

        /// <summary>
        /// Retitles the wind speed column every time and each other column only when its checkbox
        /// is on, appending the unit stored at the matching index. For example, a unit of m/s at
        /// index 0 gives the title "Vindhastighed  (m/s) ".
        /// </summary>
        private void AdjustColumnTitles()
        {
            DateTimeColumn.Width = 80;
            WindSpeedColumn.Title = "Vindhastighed  (" + lstUnit.ElementAt(0) + ") ";
            // SizeToFit widens the column to fit the new title, so a longer unit string changes
            // the column width.
            WindSpeedColumn.SizeToFit();
            if (WindDirectionCb.State == NSCellStateValue.On)
            {
                WindDirectionColumn.Title = "Vindretning  (" + lstUnit.ElementAt(1) + ") ";
                WindDirectionColumn.SizeToFit();
            }
            if (WavePeriodCb.State == NSCellStateValue.On)
            {
                WavePeriodColumn.Title = "Bølgeperiode  (" + lstUnit.ElementAt(2) + ") ";
                WavePeriodColumn.SizeToFit();
            }
            if (WaveHeightCb.State == NSCellStateValue.On)
            {
                WaveHeightColumn.Title = "Bølgehøjde  (" + lstUnit.ElementAt(3) + ") ";
                WaveHeightColumn.SizeToFit();
            }
            if (SeaCurrentCb.State == NSCellStateValue.On)
            {
                SeaCurrentColumn.Title = "Strøm  (" + lstUnit.ElementAt(4) + ") ";
                SeaCurrentColumn.SizeToFit();
            }
            if (AirTemperatureCb.State == NSCellStateValue.On)
            {
                AirTemperatureColumn.Title = "Lufttemperatur  (" + lstUnit.ElementAt(5) + ") ";
                AirTemperatureColumn.SizeToFit();
            }
            if (SeaTemperatureCb.State == NSCellStateValue.On)
            {
                SeaTemperatureColumn.Title = "Havtemperatur  (" + lstUnit.ElementAt(6) + ") ";
                SeaTemperatureColumn.SizeToFit();
            }
            if (PrecipitationCb.State == NSCellStateValue.On)
            {
                PrecipitationColumn.Title = "Nedbør  (" + lstUnit.ElementAt(7) + ") ";
                PrecipitationColumn.SizeToFit();
            }
        }

        /// <summary>
        /// Replaces only the delegate, built from the current colour-limit flag and limit text,
        /// while keeping the existing DataSource. This is used when only the highlighting settings
        /// change, so no refetch happens.
        /// </summary>
        private void ReloadTableData()
        {
            WindDataTable.Delegate = new WindDataTableDelegate(DataSource, clsHc.ConvertStateValueToBool(ColorLimitCb.State), WindLimitTb.StringValue);
            WindDataTable.ReloadData();
        }

        /// <summary>
        /// Parses one response for quantity index i, which is 0 or 2 to 7; index 1 never comes
        /// here. It picks fixed dotted JSON paths for units, data and time, flattens the data and
        /// time arrays into comma-separated text, and zips the two lists into that quantity's
        /// dictionary keyed by time.
        /// </summary>
        private void IterateProps_FCOO(Newtonsoft.Json.Linq.JObject jo, int i)
        {
            string strLat = string.Empty;
            string strLon = string.Empty;
            string strUnits = string.Empty;
            string strMissing = string.Empty;
            string strData = string.Empty;
            string strTime = string.Empty;

            switch (i)
            {
                case 0:
                    strLat = "WindSpeed.windspeed.lat";
                    strLon = "WindSpeed.windspeed.lon";
                    strUnits = "WindSpeed.windspeed.attributes.units";
                    strMissing = "WindSpeed.windspeed.attributes.missing_value";
                    strData = "WindSpeed.windspeed.data";
                    strTime = "WindSpeed.windspeed.time";
                    break;
                case 2:
                    strLat = "WavePeriod.TMN.lat";
                    strLon = "WavePeriod.TMN.lon";
                    strUnits = "WavePeriod.TMN.attributes.units";
                    strMissing = string.Empty;
                    strData = "WavePeriod.TMN.data";
                    strTime = "WavePeriod.TMN.time";
                    break;
                case 3:
                    strLat = "WaveHeight.u_v.lat";
                    strLon = "WaveHeight.u_v.lon";
                    strUnits = "WaveHeight.u_v.attributes.units";
                    strMissing = string.Empty;
                    strData = "WaveHeight.u_v.data";
                    strTime = "WaveHeight.u_v.time";
                    break;
                case 4:
                    strLat = "SeaSurfaceCurrent.uu.lat";
                    strLon = "SeaSurfaceCurrent.uu.lon";
                    strUnits = "SeaSurfaceCurrent.uu.attributes.units";
                    strMissing = "SeaSurfaceCurrent.uu.attributes.missing_value";
                    strData = "SeaSurfaceCurrent.uu.data";
                    strTime = "SeaSurfaceCurrent.uu.time";
                    break;
                case 5:
                    strLat = "AirTemperature.TMP.lat";
                    strLon = "AirTemperature.TMP.lon";
                    strUnits = "AirTemperature.TMP.attributes.units";
                    strMissing = "AirTemperature.TMP.attributes.missing_value";
                    strData = "AirTemperature.TMP.data";
                    strTime = "AirTemperature.TMP.time";
                    break;
                case 6:
                    strLat = "SeaSurfaceTemperature.temp.lat";
                    strLon = "SeaSurfaceTemperature.temp.lon";
                    strUnits = "SeaSurfaceTemperature.temp.attributes.units";
                    strMissing = "SeaSurfaceTemperature.temp.attributes.missing_value";
                    strData = "SeaSurfaceTemperature.temp.data";
                    strTime = "SeaSurfaceTemperature.temp.time";
                    break;
                case 7:
                    strLat = "Precipitation.precip.lat";
                    strLon = "Precipitation.precip.lon";
                    strUnits = "Precipitation.precip.attributes.units";
                    strMissing = "Precipitation.precip.attributes.missing_value";
                    strData = "Precipitation.precip.data";
                    strTime = "Precipitation.precip.time";
                    break;
            }
            // If a path is absent, SelectToken returns null and ToString throws; the caller's
            // catch then reports the error and this quantity's dictionary stays empty.
            lstUnit[i] = jo.SelectToken(strUnits).ToString();
            // Flattens the array text: brackets become spaces, then all newlines and spaces are
            // removed. For example, an array of 1.5 and 2.25 printed over several lines ends as
            // "1.5,2.25" and splits into two entries.
            string strSelectData = jo.SelectToken(strData).ToString();
            strSelectData = strSelectData.Replace('[', ' ');
            strSelectData = strSelectData.Replace(']', ' ');
            strSelectData = strSelectData.Replace("\r\n", string.Empty);
            strSelectData = strSelectData.Replace("\n", string.Empty);
            strSelectData = strSelectData.Replace(" ", string.Empty);
            strSelectData = strSelectData.Trim();
            lstData = strSelectData.Split(',').ToList();

            // Time values print as quoted strings, so quotes are stripped here as well as brackets
            // and newlines.
            string strSelectTime = jo.SelectToken(strTime).ToString();
            strSelectTime = strSelectTime.Replace('[', ' ');
            strSelectTime = strSelectTime.Replace(']', ' ');
            strSelectTime = strSelectTime.Replace("\r\n", string.Empty);
            strSelectTime = strSelectTime.Replace("\n", string.Empty);
            // The order matters here: Z and the quotes become spaces, every space is removed, and
            // only then does T turn into the one space that is kept. For example,
            // "YYYY-MM-DDThh:mm:ssZ" becomes YYYY-MM-DD hh:mm:ss; replacing T earlier would lose
            // that space too.
            strSelectTime = strSelectTime.Replace('Z', ' ');
            strSelectTime = strSelectTime.Replace('\"', ' ');
            strSelectTime = strSelectTime.Replace(" ", string.Empty);
            strSelectTime = strSelectTime.Replace('T', ' ');
            strSelectTime = strSelectTime.Trim();
            lstDateTime = strSelectTime.Split(',').ToList();

            // Zip pairs times with values by position and stops at the shorter list; ToDictionary
            // throws ArgumentException if a time appears twice.
            switch (i)
            {
                case 0:
                    dictWind = lstDateTime.Zip(lstData, (k, v) => new { k, v })
                                      .ToDictionary(x => x.k, x => x.v);
                    // Fjern gamle datoer, hvis denne mulighed er valgt :
                    if (SkipHistoricCb.State == NSCellStateValue.On)
                    {
                        // Counting down by index allows entries to be removed during the walk
                        // without disturbing the positions still to be checked; rows removed here
                        // never reach the table.
                        for (int k = dictWind.Count - 1; k >= 0; k--)
                        {
                            if (clsHc.IsHistoric(dictWind.ElementAt(k).Key))
                                dictWind.Remove(dictWind.ElementAt(k).Key);
                        }
                    }
                    break;
                case 2:
                    dictWavePeriod = lstDateTime.Zip(lstData, (k, v) => new { k, v })
                                                .ToDictionary(x => x.k, x => x.v);
                    break;
                case 3:
                    dictWaveHeight = lstDateTime.Zip(lstData, (k, v) => new { k, v })
                                                .ToDictionary(x => x.k, x => x.v);
                    break;
                case 4:
                    dictSeaCurrent = lstDateTime.Zip(lstData, (k, v) => new { k, v })
                                                .ToDictionary(x => x.k, x => x.v);
                    break;
                case 5:
                    dictAirTemperature = lstDateTime.Zip(lstData, (k, v) => new { k, v })
                                                    .ToDictionary(x => x.k, x => x.v);
                    break;
                case 6:
                    dictSeaTemperature = lstDateTime.Zip(lstData, (k, v) => new { k, v })
                                                    .ToDictionary(x => x.k, x => x.v);
                    break;
                case 7:
                    dictPrecipitation = lstDateTime.Zip(lstData, (k, v) => new { k, v })
                                                   .ToDictionary(x => x.k, x => x.v);
                    break;
            }


        }

        /// <summary>
        /// Walks a response recursively, descending into every nested object and logging each
        /// property name. A non-object property named wind_from_direction sets the unit for index
        /// i. A timeseries array adds each entry's normalized time to lstDateTime and its instant
        /// wind direction to dictWindDirection under that time. All other properties, coordinates
        /// included, are ignored.
        /// </summary>
        private void IterateProps_YR(Newtonsoft.Json.Linq.JObject o, int i)
        {
            foreach (Newtonsoft.Json.Linq.JProperty p in o.Properties())
            {
                Console.WriteLine(p.Name);

                if (p.Value is Newtonsoft.Json.Linq.JObject)
                {
                   IterateProps_YR((Newtonsoft.Json.Linq.JObject)p.Value, i);
                }
                else
                {
                    switch (p.Name)
                    {
                        case "coordinates":
                            break;
                        case "wind_from_direction":
                            lstUnit[i] = p.Value.ToString();
                            break;
                        case "timeseries":
                            // Each array element must be an object; the time and direction are
                            // read from fixed paths inside it.
                            foreach (Newtonsoft.Json.Linq.JObject x in p.Value)
                            {
                                // Formatting.None yields the time as quoted JSON text; the same
                                // steps as in IterateProps_FCOO strip the quotes and Z and put a
                                // space in place of T, so these keys match dictWind's only when
                                // both services print times alike.
                                string strTime = x.SelectToken("time").ToString(Newtonsoft.Json.Formatting.None);
                                strTime = strTime.Replace('Z', ' ');
                                strTime = strTime.Replace('\"', ' ');
                                strTime = strTime.Replace(" ", string.Empty);
                                strTime = strTime.Replace('T', ' ');
                                strTime = strTime.Trim();
                                lstDateTime.Add(strTime);

                                string strData = x.SelectToken("data.instant.details.wind_from_direction").ToString();
                                // Dictionary.Add throws ArgumentException on a repeated time,
                                // which ends this parse through the caller's catch and keeps the
                                // entries added before it.
                                dictWindDirection.Add(strTime, strData);

                                Console.WriteLine("YR time: " + strTime + "  ,  " + strData);
                            }
                            break;
                    }
                }
            }
        }

        private void PresentDateTime()
        {
            if (dictWind.Count > 0)
            {
                foreach (var item in dictWind)
                {
                }
            }
        }

        /// <summary>
        /// Builds table rows from dictWind: each time key becomes one WindDataClass, and each
        /// checked quantity is looked up in its own dictionary under the same raw key. A missing
        /// key or the text -10000 puts ID in the cell and shows NoDataLbl; other values go through
        /// AdjustDecimals, or through DegreesToText for direction. Times found only in other series
        /// never become rows.
        /// </summary>
        private void PresentValues()
        {
            DataSource = new WindDataTableDataSource();

            foreach (var item in dictWind)
            {
                // Dont present historic data if that option is 'on'
                if (!(SkipHistoricCb.State == NSCellStateValue.On && clsHc.IsHistoric(item.Key)))
                {
                    WindDataClass o = new WindDataClass();
                    o.Datetime = item.Key;

                    // The index follows the same 0 to 7 order as the fetch loop and lstUnit, and
                    // each case fills one property of the row.
                    for (int i = 0; i <= 7; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                // Wind speed is always fetched but shown only when its checkbox is
                                // on; Select_All(false) leaves that checkbox on.
                                if (WindSpeedCb.State == NSCellStateValue.On)
                                {
                                    o.Windspeed = item.Value;
                                }
                                break;
                            case 1:
                                if (WindDirectionCb.State == NSCellStateValue.On)
                                {
                                    if (dictWindDirection.ContainsKey(item.Key))
                                    {
                                        if (dictWindDirection[item.Key].Equals("-10000"))
                                        {
                                            o.Direction = "ID";
                                            NoDataLbl.Hidden = false;
                                        }
                                        else
                                        {
                                            // Only the text before the first '.' goes to
                                            // DegreesToText: "247.3" passes "247", and a value
                                            // without a dot passes whole.
                                            char cDecSep = '.';
                                            string[] strTemp = dictWindDirection[item.Key].Split(cDecSep);
                                            strTemp[0] = clsHc.DegreesToText(strTemp[0]);
                                            o.Direction = strTemp[0];
                                        }
                                    }
                                    else
                                    {
                                        o.Direction = "ID";
                                        NoDataLbl.Hidden = false;
                                    }
                                }
                                break;
                            case 2:
                                if (WavePeriodCb.State == NSCellStateValue.On)
                                {
                                    if (dictWavePeriod.ContainsKey(item.Key))
                                    {
                                        if (dictWavePeriod[item.Key].Equals("-10000"))
                                        {
                                            o.Waveperiod = "ID";
                                            NoDataLbl.Hidden = false;
                                        }
                                        else
                                        {
                                            // Wave period, air temperature, sea temperature and
                                            // precipitation pass 1 to AdjustDecimals, while wave
                                            // height and current pass 2; '.' is given as the
                                            // separator of the raw text.
                                            o.Waveperiod = clsHc.AdjustDecimals(dictWavePeriod[item.Key], 1, '.');
                                        }
                                    }
                                    else
                                    {
                                        o.Waveperiod = "ID";
                                        NoDataLbl.Hidden = false;
                                    }
                                }
                                break;
                            case 3:
                                if (WaveHeightCb.State == NSCellStateValue.On)
                                {
                                    if (dictWaveHeight.ContainsKey(item.Key))
                                    {
                                        if (dictWaveHeight[item.Key].Equals("-10000"))
                                        {
                                            o.Waveheight = "ID";
                                            NoDataLbl.Hidden = false;
                                        }
                                        else
                                        {
                                            o.Waveheight = clsHc.AdjustDecimals(dictWaveHeight[item.Key], 2, '.');
                                        }
                                    }
                                    else
                                    {
                                        o.Waveheight = "ID";
                                        NoDataLbl.Hidden = false;
                                    }
                                }
                                break;
                            case 4:
                                if (SeaCurrentCb.State == NSCellStateValue.On)
                                {
                                    if (dictSeaCurrent.ContainsKey(item.Key))
                                    {
                                        if (dictSeaCurrent[item.Key].Equals("-10000"))
                                        {
                                            o.Seacurrent = "ID";
                                            NoDataLbl.Hidden = false;
                                        }
                                        else
                                        {
                                            o.Seacurrent = clsHc.AdjustDecimals(dictSeaCurrent[item.Key], 2, '.');
                                        }
                                    }
                                    else
                                    {
                                        o.Seacurrent = "ID";
                                        NoDataLbl.Hidden = false;
                                    }
                                }
                                break;
                            case 5:
                                if (AirTemperatureCb.State == NSCellStateValue.On)
                                {
                                    if (dictAirTemperature.ContainsKey(item.Key))
                                    {
                                        if (dictAirTemperature[item.Key].Equals("-10000"))
                                        {
                                            o.Airtemperature = "ID";
                                            NoDataLbl.Hidden = false;
                                        }
                                        else
                                        {
                                            o.Airtemperature = clsHc.AdjustDecimals(dictAirTemperature[item.Key], 1, '.');
                                        }
                                    }
                                    else
                                    {
                                        o.Airtemperature = "ID";
                                        NoDataLbl.Hidden = false;
                                    }
                                }
                                break;
                            case 6:
                                if (SeaTemperatureCb.State == NSCellStateValue.On)
                                {
                                    if (dictSeaTemperature.ContainsKey(item.Key))
                                    {
                                        if (dictSeaTemperature[item.Key].Equals("-10000"))
                                        {
                                            o.Seatemperature = "ID";
                                            NoDataLbl.Hidden = false;
                                        }
                                        else
                                        {
                                            o.Seatemperature = clsHc.AdjustDecimals(dictSeaTemperature[item.Key], 1, '.');
                                        }
                                    }
                                    else
                                    {
                                        o.Seatemperature = "ID";
                                        NoDataLbl.Hidden = false;
                                    }
                                }
                                break;
                            case 7:
                                if (PrecipitationCb.State == NSCellStateValue.On)
                                {
                                    if (dictPrecipitation.ContainsKey(item.Key))
                                    {
                                        if (dictPrecipitation[item.Key].Equals("-10000"))
                                        {
                                            o.Precipitation = "ID";
                                            NoDataLbl.Hidden = false;
                                        }
                                        else
                                        {
                                            o.Precipitation = clsHc.AdjustDecimals(dictPrecipitation[item.Key], 1, '.');
                                        }
                                    }
                                    else
                                    {
                                        o.Precipitation = "ID";
                                        NoDataLbl.Hidden = false;
                                    }
                                }
                                break;
                        }
                    }
                    // Rows are appended in dictWind's enumeration order, which becomes the table's
                    // row order.
                    DataSource.lstWindData.Add(o);
                }
            }

            // Times are reformatted only after all lookups are done, because the lookups need the
            // raw keys that match the series dictionaries.
            foreach (var item in DataSource.lstWindData)
            {
                item.Datetime = clsHc.FormatDateTime(item.Datetime);
            }

            // The source and a fresh delegate are installed together so the delegate sees this
            // round's rows; column visibility and titles are then updated so the units parsed this
            // round appear.
            WindDataTable.DataSource = DataSource;
            WindDataTable.Delegate = new WindDataTableDelegate(DataSource, clsHc.ConvertStateValueToBool(ColorLimitCb.State), WindLimitTb.StringValue);
            AdjustColumnsVisibility();
            AdjustColumnTitles();
        }

        /// <summary>
        /// Maps step i to a bar value: i from 0 to 5 gives 14 × (i + 1), so 14 up to 84, and i of 6
        /// or 7 gives 100 and starts the timer that hides the bar 4000 ms later. Skipped and
        /// successful steps advance the bar, but a failed step does not.
        /// </summary>
        private void ShowProgress(int i)
        {
            if (i < 6)
            {
                progressBar.DoubleValue = 14 * (i + 1);
            }
            else
            {
                progressBar.DoubleValue = 100;
                timer.Start();
            }
        }

        /// <summary>
        /// Passing true checks all eight quantity checkboxes, and passing false clears all of them
        /// except wind speed. Only the checkbox states change here; nothing is fetched or redrawn
        /// until the next fetch.
        /// </summary>
        public void Select_All(bool bValue)
        {
            if (bValue)
            {
                WindSpeedCb.State = NSCellStateValue.On;
                WindDirectionCb.State = NSCellStateValue.On;
                WavePeriodCb.State = NSCellStateValue.On;
                WaveHeightCb.State = NSCellStateValue.On;
                SeaCurrentCb.State = NSCellStateValue.On;
                AirTemperatureCb.State = NSCellStateValue.On;
                SeaTemperatureCb.State = NSCellStateValue.On;
                PrecipitationCb.State = NSCellStateValue.On;
            }
            else
            {
                WindDirectionCb.State = NSCellStateValue.Off;
                WavePeriodCb.State = NSCellStateValue.Off;
                WaveHeightCb.State = NSCellStateValue.Off;
                SeaCurrentCb.State = NSCellStateValue.Off;
                AirTemperatureCb.State = NSCellStateValue.Off;
                SeaTemperatureCb.State = NSCellStateValue.Off;
                PrecipitationCb.State = NSCellStateValue.Off;
            }
        }


        #region -- Outlets ---

        /// <summary>
        /// Outlet properties are filled from the storyboard by name when the view loads, and
        /// ReleaseDesignerOutlets releases each of them.
        /// </summary>
        [Outlet]
        private NSButtonCell AirTemperatureCb { get; set; }

        [Outlet]
        private NSTableColumn AirTemperatureColumn { get; set; }

        [Outlet]
        private NSButton ColorLimitCb { get; set; }

        [Outlet]
        private NSTableColumn DateTimeColumn { get; set; }

        [Outlet]
        private NSButton DeselectBtn { get; set; }

        [Outlet]
        private NSTextField labelinfo { get; set; }

        [Outlet]
        private NSTextField LatLbl { get; set; }

        /// <summary>
        /// The selected item's title is the key that is matched against Location.LocationName.
        /// </summary>
        [Outlet]
        private NSPopUpButton LocationCb { get; set; }

        [Outlet]
        private NSTextField LocationLbl { get; set; }

        [Outlet]
        private NSTextField LonLbl { get; set; }

        /// <summary>
        /// Hidden by InitGui and shown by PresentValues whenever any displayed cell is ID.
        /// </summary>
        [Outlet]
        private NSTextField NoDataLbl { get; set; }

        [Outlet]
        private NSButton PrecipitationCb { get; set; }

        [Outlet]
        private NSTableColumn PrecipitationColumn { get; set; }

        [Outlet]
        private NSProgressIndicator progressBar { get; set; }

        [Outlet]
        private NSButton ReloadBtn { get; set; }

        [Outlet]
        private NSButton SeaCurrentCb { get; set; }

        [Outlet]
        private NSTableColumn SeaCurrentColumn { get; set; }

        [Outlet]
        private NSButton SeaTemperatureCb { get; set; }

        [Outlet]
        private NSTableColumn SeaTemperatureColumn { get; set; }

        [Outlet]
        private NSButton SelectBtn { get; set; }

        [Outlet]
        private NSButton SkipHistoricCb { get; set; }

        /// <summary>
        /// Shows the last HTTP status in blue after a success, or the exception message in red
        /// after a failure.
        /// </summary>
        [Outlet]
        private NSTextField SrvResponsLbl { get; set; }

        [Outlet]
        private NSButton WaveHeightCb { get; set; }

        [Outlet]
        private NSTableColumn WaveHeightColumn { get; set; }

        [Outlet]
        private NSButton WavePeriodCb { get; set; }

        [Outlet]
        private NSTableColumn WavePeriodColumn { get; set; }

        [Outlet]
        private NSTableView WindDataTable { get; set; }

        [Outlet]
        private NSButton WindDirectionCb { get; set; }

        [Outlet]
        private NSTableColumn WindDirectionColumn { get; set; }

        /// <summary>
        /// Its text is passed unchanged to every new WindDataTableDelegate as the highlight limit.
        /// </summary>
        [Outlet]
        private NSTextField WindLimitTb { get; set; }

        [Outlet]
        private NSButton WindSpeedCb { get; set; }

        [Outlet]
        private NSTableColumn WindSpeedColumn { get; set; }

        #endregion


        #region -- Events ---

        /// <summary>
        /// Turning highlighting on enables the limit field and focuses it. In either case, a table
        /// that already has rows gets a new delegate so highlighting follows at once, without a
        /// refetch.
        /// </summary>
        [Action("ColorLimitCbPressed:")]
        void ColorLimitCbPressed(Foundation.NSObject sender)
        {
            if (ColorLimitCb.State == NSCellStateValue.On)
            {
                WindLimitTb.Enabled = true;
                WindLimitTb.BecomeFirstResponder();
            }
            else
            {
                WindLimitTb.Enabled = false;
            }
            if (0 < WindDataTable.RowCount)
            {
                ReloadTableData();
            }
        }

        [Action("DeselectBtn_Click:")]
        void DeselectBtn_Click(Foundation.NSObject sender)
        {
            Select_All(false);
        }

        /// <summary>
        /// Runs the whole fetch for the selected location. Each call takes a new number from
        /// nFetchCount, and if an awaited response arrives after a newer call has started, this
        /// call returns without parsing or updating anything. Because the method is async void,
        /// callers get control back at its first await and cannot wait for it to finish.
        /// </summary>
        [Action("LocationCb_SelectedIndexChanged:")]
        async void LocationCb_SelectedIndexChanged(Foundation.NSObject sender)
        {
            bool bFirstTimeThrough = true;
            int nFetch = ++nFetchCount;
            // The title must equal LocationName exactly; when nothing matches, the window is left
            // unchanged.
            Location l = lstLocations.Find(x => x.LocationName.Equals(LocationCb.SelectedItem.Title));
            if (l != null)
            {
                string strLocationName = l.LocationName;
                if (!strLocationName.Equals(string.Empty))
                {
                    // Every series is cleared before any request is made, so quantities that are
                    // skipped or fail this round show ID instead of keeping older values.
                    InitGui();

                    // On a fresh selection, the location record drives the coordinates, labels and
                    // historic and limit settings; on a reload, these stay as the user left them.
                    if (!bReloadPressed)
                    {
                        LonLbl.StringValue = l.Longitude;
                        LatLbl.StringValue = l.Latitude;
                        appDelegate.Longitude = l.Longitude;
                        appDelegate.Latitude = l.Latitude;

                        LocationLbl.StringValue = strLocationName;
                        SkipHistoricCb.State = clsHc.ConvertBoolToStateValue(l.SkipHistoric);
                        ColorLimitCb.State = clsHc.ConvertBoolToStateValue(l.ApplyLimit);
                        WindLimitTb.Enabled = true;
                        WindLimitTb.StringValue = l.Limit;

                    }

                    // Cleared here so the next popup selection again loads its settings from the
                    // record.
                    bReloadPressed = false;


                    // Requests run one at a time in index order: wind speed, direction, wave
                    // period, wave height, current, air temperature, sea temperature,
                    // precipitation. This order must match the parser switches, lstUnit and
                    // PresentValues.
                    for (int i = 0; i <= 7; i++)
                    {
                        // The base is read from the environment variable when it is set and
                        // otherwise falls back to a built-in default. It is rebuilt on every pass
                        // so each variable name is appended to a fresh base.
                        string strUrl = Environment.GetEnvironmentVariable("FCOO_URL") ?? "https://app.fcoo.dk/metoc/v2/data/timeseries?variables=";
                        switch (i)
                        {
                            case 0:
                                // Vindhastighedens tidspunkter er tabellens rækker, så den hentes altid
                                strUrl = strUrl + "WindSpeed";
                                break;
                            case 1:
                                if (WindDirectionCb.State == NSCellStateValue.On)
                                {
                                    // Direction uses its own base, read from YR_URL, and its
                                    // response is parsed by IterateProps_YR instead of
                                    // IterateProps_FCOO.
                                    strUrl = Environment.GetEnvironmentVariable("YR_URL") ?? "https://api.met.no/weatherapi/locationforecast/2.0/compact";
                                }
                                else
                                {
                                    // An unchecked quantity still advances the progress bar, so
                                    // skipping counts as a completed step.
                                    ShowProgress(i);
                                    continue;
                                }
                                break;
                            case 2:
                                if (WavePeriodCb.State == NSCellStateValue.On)
                                {
                                    strUrl = strUrl + "WavePeriod";
                                }
                                else
                                {
                                    ShowProgress(i);
                                    continue;
                                }
                                break;
                            case 3:
                                if (WaveHeightCb.State == NSCellStateValue.On)
                                {
                                    strUrl = strUrl + "WaveHeight";
                                }
                                else
                                {
                                    ShowProgress(i);
                                    continue;
                                }
                                break;
                            case 4:
                                if (SeaCurrentCb.State == NSCellStateValue.On)
                                {
                                    strUrl = strUrl + "SeaSurfaceCurrent";
                                }
                                else
                                {
                                    ShowProgress(i);
                                    continue;
                                }
                                break;
                            case 5:
                                if (AirTemperatureCb.State == NSCellStateValue.On)
                                {
                                    strUrl = strUrl + "AirTemperature";
                                }
                                else
                                {
                                    ShowProgress(i);
                                    continue;
                                }
                                break;
                            case 6:
                                if (SeaTemperatureCb.State == NSCellStateValue.On)
                                {
                                    strUrl = strUrl + "SeaSurfaceTemperature";
                                }
                                else
                                {
                                    ShowProgress(i);
                                    continue;
                                }
                                break;
                            case 7:
                                if (PrecipitationCb.State == NSCellStateValue.On)
                                {
                                    strUrl = strUrl + "Precipitation";
                                }
                                else
                                {
                                    ShowProgress(i);
                                    continue;
                                }
                                break;
                        }
                        // The FCOO base ends in an open query parameter, so the variable name and
                        // then "&lat=" continue it; the direction base has no query yet, so
                        // "?lat=" starts one.
                        if (i != 1)
                        {
                            strUrl = strUrl + "&lat=" + l.Latitude;
                        }
                        else
                        {
                            strUrl = strUrl + "?lat=" + l.Latitude;
                        }
                        strUrl = strUrl + "&lon=" + l.Longitude;

                        // A new request is created on every pass; a body that is not a JSON object
                        // fails in JObject.Parse and is handled by the catch.
                        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                        httpWebRequest.Accept = "application/json";
                        httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:106.0) Gecko/20100101 Firefox/106.0";

                        try
                        {
                            // Control returns to the caller here; by the time the response
                            // arrives, another selection may have started a newer fetch.
                            HttpWebResponse httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                            // Er en nyere hentning startet, mens denne ventede, gælder kun dens data og fejl
                            if (nFetch != nFetchCount)
                            {
                                return;
                            }
                            // The reader is disposed after parsing; the response's status code is
                            // still read afterwards for the label.
                            using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                            {
                                string strResult = streamReader.ReadToEnd();
                                Newtonsoft.Json.Linq.JObject jO = Newtonsoft.Json.Linq.JObject.Parse(strResult);

                                // Index 1 follows the direction service's layout, while every
                                // other index uses the fixed paths in IterateProps_FCOO.
                                if (i != 1)
                                {
                                    // FCOO
                                    IterateProps_FCOO(jO, i);
                                }
                                else
                                {
                                    // YR
                                    IterateProps_YR(jO, i);
                                }
                            }
                            // The label shows only the latest step's status, so an earlier failure
                            // message is overwritten by a later success.
                            SrvResponsLbl.TextColor = NSColor.SystemBlue;
                            SrvResponsLbl.StringValue = "Server svar :   " + httpResponse.StatusCode.ToString();
                            ShowProgress(i);
                        }
                        catch (Exception ex)
                        {
                            // A failure in a superseded call is dropped the same way. Otherwise,
                            // the message is shown in red and handed to TranslateException with
                            // the index, and the loop moves on to the next quantity.
                            if (nFetch != nFetchCount)
                            {
                                return;
                            }
                            SrvResponsLbl.TextColor = NSColor.SystemRed;
                            SrvResponsLbl.StringValue = "Server svar :   " + ex.Message;
                            clsHc.TranslateException(i, ex);
                        }
                        // Runs once, after the first pass, which is index 0 and is never skipped,
                        // whether or not that request succeeded.
                        if (bFirstTimeThrough)
                        {
                            LocationLbl.StringValue = strLocationName;
                            PresentDateTime();
                            bFirstTimeThrough = false;
                        }
                    }
                    // Rows are built only after all eight passes; a superseded call has already
                    // returned and never reaches this point.
                    PresentValues();
                }
                else
                {
                    // A location whose name is empty clears both the coordinates shown on screen
                    // and those held by the app delegate.
                    LonLbl.StringValue = string.Empty;
                    LatLbl.StringValue = string.Empty;
                    appDelegate.Longitude = string.Empty;
                    appDelegate.Latitude = string.Empty;
                    LocationLbl.StringValue = string.Empty;
                }
            }
        }

        /// <summary>
        /// Refetches the current location with the window's present settings; an empty title does
        /// nothing. The handler is not awaited, so this method returns at the handler's first
        /// request.
        /// </summary>
        [Action("ReloadBtnPressed:")]
        void ReloadBtnPressed(Foundation.NSObject sender)
        {
            if (!LocationCb.SelectedItem.Title.Equals(""))
            {
                bReloadPressed = true;
                LocationCb_SelectedIndexChanged(LocationCb);
            }
        }

        [Action("SelectBtn_Click:")]
        void SelectBtn_Click(Foundation.NSObject sender)
        {
            Select_All(true);
        }

        /// <summary>
        /// Historic filtering is applied while parsing and while building rows, so toggling it
        /// triggers a refetch instead of a plain redraw.
        /// </summary>
        [Action("SkipHistoricCbPressed:")]
        void SkipHistoricCbPressed(Foundation.NSObject sender)
        {
            if (!LocationCb.SelectedItem.Title.Equals(""))
            {
                bReloadPressed = true;
                LocationCb_SelectedIndexChanged(LocationCb);
            }
        }

        /// <summary>
        /// An empty limit field leaves the current highlighting unchanged; otherwise a table that
        /// has rows is redrawn with the new limit.
        /// </summary>
        [Action("WindLimitTb_Leave:")]
        void WindLimitTb_Leave(Foundation.NSObject sender)
        {
            if (!WindLimitTb.StringValue.Equals(string.Empty))
            {
                if (0 < WindDataTable.RowCount)
                {
                    ReloadTableData();
                }
            }
        }


        #endregion


        /// <summary>
        /// Disposes each outlet's managed wrapper and clears its reference. The null checks let it
        /// skip outlets that were never connected or were already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (AirTemperatureCb != null)
            {
                AirTemperatureCb.Dispose();
                AirTemperatureCb = null;
            }
            if (AirTemperatureColumn != null)
            {
                AirTemperatureColumn.Dispose();
                AirTemperatureColumn = null;
            }
            if (ColorLimitCb != null)
            {
                ColorLimitCb.Dispose();
                ColorLimitCb = null;
            }
            if (DateTimeColumn != null)
            {
                DateTimeColumn.Dispose();
                DateTimeColumn = null;
            }
            if (DeselectBtn != null)
            {
                DeselectBtn.Dispose();
                DeselectBtn = null;
            }
            if (labelinfo != null)
            {
                labelinfo.Dispose();
                labelinfo = null;
            }
            if (LatLbl != null)
            {
                LatLbl.Dispose();
                LatLbl = null;
            }
            if (LocationCb != null)
            {
                LocationCb.Dispose();
                LocationCb = null;
            }
            if (LocationLbl != null)
            {
                LocationLbl.Dispose();
                LocationLbl = null;
            }
            if (LonLbl != null)
            {
                LonLbl.Dispose();
                LonLbl = null;
            }
            if (NoDataLbl != null)
            {
                NoDataLbl.Dispose();
                NoDataLbl = null;
            }
            if (PrecipitationCb != null)
            {
                PrecipitationCb.Dispose();
                PrecipitationCb = null;
            }
            if (PrecipitationColumn != null)
            {
                PrecipitationColumn.Dispose();
                PrecipitationColumn = null;
            }
            if (progressBar != null)
            {
                progressBar.Dispose();
                progressBar = null;
            }
            if (ReloadBtn != null)
            {
                ReloadBtn.Dispose();
                ReloadBtn = null;
            }
            if (SeaCurrentCb != null)
            {
                SeaCurrentCb.Dispose();
                SeaCurrentCb = null;
            }
            if (SeaCurrentColumn != null)
            {
                SeaCurrentColumn.Dispose();
                SeaCurrentColumn = null;
            }
            if (SeaTemperatureCb != null)
            {
                SeaTemperatureCb.Dispose();
                SeaTemperatureCb = null;
            }
            if (SeaTemperatureColumn != null)
            {
                SeaTemperatureColumn.Dispose();
                SeaTemperatureColumn = null;
            }
            if (SelectBtn != null)
            {
                SelectBtn.Dispose();
                SelectBtn = null;
            }
            if (SkipHistoricCb != null)
            {
                SkipHistoricCb.Dispose();
                SkipHistoricCb = null;
            }
            if (SrvResponsLbl != null)
            {
                SrvResponsLbl.Dispose();
                SrvResponsLbl = null;
            }
            if (WaveHeightCb != null)
            {
                WaveHeightCb.Dispose();
                WaveHeightCb = null;
            }
            if (WaveHeightColumn != null)
            {
                WaveHeightColumn.Dispose();
                WaveHeightColumn = null;
            }
            if (WavePeriodCb != null)
            {
                WavePeriodCb.Dispose();
                WavePeriodCb = null;
            }
            if (WavePeriodColumn != null)
            {
                WavePeriodColumn.Dispose();
                WavePeriodColumn = null;
            }
            if (WindDataTable != null)
            {
                WindDataTable.Dispose();
                WindDataTable = null;
            }
            if (WindDirectionCb != null)
            {
                WindDirectionCb.Dispose();
                WindDirectionCb = null;
            }
            if (WindDirectionColumn != null)
            {
                WindDirectionColumn.Dispose();
                WindDirectionColumn = null;
            }
            if (WindLimitTb != null)
            {
                WindLimitTb.Dispose();
                WindLimitTb = null;
            }
            if (WindSpeedCb != null)
            {
                WindSpeedCb.Dispose();
                WindSpeedCb = null;
            }
            if (WindSpeedColumn != null)
            {
                WindSpeedColumn.Dispose();
                WindSpeedColumn = null;
            }
        }

    }
}
