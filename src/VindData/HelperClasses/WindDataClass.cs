/*
 * Holds the data types the app shows: a saved Location, one row of weather and sea readings as
 * display strings, and a table data source that reports how many rows its list holds.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace WindData.DataClasses
{
    /// <summary>
    /// Json.NET writes and reads these public fields in the setup file. ToString returns the name,
    /// so anything that renders a Location as text shows it.
    /// </summary>
    public class Location
    {
        public string LocationName;
        public string Longitude;
        public string Latitude;
        public string Limit;
        public bool ApplyLimit;
        public bool SkipHistoric;
        
        /// <summary>
        /// Name and coordinates are left null here; the placeholder built by the loader sets them
        /// to empty strings.
        /// </summary>
        public Location()
		{
            Limit = string.Empty;
            ApplyLimit = false;
            SkipHistoric = false;
        }

        public override string ToString()
        {
            return LocationName;
        }
    }

    public class WindDataClass {
        /// <summary>
        /// Every value starts as an empty string, so unset columns show nothing rather than null.
        /// </summary>
        public string Datetime { get; set; } = "";
        public string Windspeed { get; set; } = "";
        public string Direction { get; set; } = "";
        public string Waveperiod { get; set; } = "";
        public string Waveheight { get; set; } = "";
        public string Seacurrent { get; set; } = "";
        public string Airtemperature { get; set; } = "";
        public string Seatemperature { get; set; } = "";
        public string Precipitation { get; set; } = "";
                
        public WindDataClass() {}

        public WindDataClass(string datetime, string windspeed, string direction, string waveperiod, string waveheight, string seacurrent, string airtemperature, string seatemperature, string precipitation) 
        {
            Datetime = datetime;
            Windspeed = windspeed;
            Direction = direction;
            Waveperiod = waveperiod;
            Waveheight = waveheight;
            Seacurrent = seacurrent;
            Airtemperature = airtemperature;
            Seatemperature = seatemperature;
            Precipitation = precipitation;
        }
    }


	public class WindDataTableDataSource : NSTableViewDataSource 
	{
		public List<WindDataClass> lstWindData = new List<WindDataClass>();

	    public WindDataTableDataSource() {}

		/// <summary>
		/// Supplies only the row count, taken from lstWindData at the moment the table asks.
		/// </summary>
		public override nint GetRowCount(NSTableView tableView)
		{
			return lstWindData.Count;
		}
	}
}
