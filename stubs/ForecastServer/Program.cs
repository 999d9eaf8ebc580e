// Stand-in for the FCOO timeseries service and MET Norway's locationforecast, on this machine:
// hourly values computed from the coordinates and the hour, in the JSON shape VindData reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace ForecastServer
{
	static class Program
	{
		static readonly Dictionary<string, (string strParam, string strUnit, int nDecimals, Func<double, double, double, double> value)> dictVariables = new ()
		{
			["WindSpeed"] = ("windspeed", "m/s", 2, (lat, lon, h) => 7 + 5 * Math.Sin (h / 4 + lat) + Math.Abs (lon) % 2),
			["WavePeriod"] = ("TMN", "s", 2, (lat, lon, h) => 4 + 2 * Math.Sin (h / 6 + lon)),
			["WaveHeight"] = ("u_v", "m", 3, (lat, lon, h) => 0.8 + 0.6 * Math.Sin (h / 5 + lat)),
			["SeaSurfaceCurrent"] = ("uu", "m/s", 3, (lat, lon, h) => 0.3 * Math.Abs (Math.Sin (h / 3 + lon))),
			["AirTemperature"] = ("TMP", "°C", 2, (lat, lon, h) => 6 + 4 * Math.Sin (h * Math.PI / 12) - (lat - 55) / 2),
			["SeaSurfaceTemperature"] = ("temp", "°C", 2, (lat, lon, h) => 8 + Math.Sin (h / 24) - (lat - 55) / 3),
			["Precipitation"] = ("precip", "mm", 2, (lat, lon, h) => Math.Max (0, 2 * Math.Sin (h / 7 + lon)))
		};

		static void Main (string[] args)
		{
			HttpListener listener = new HttpListener ();
			listener.Prefixes.Add ("http://127.0.0.1:" + args[0] + "/");
			listener.Start ();
			while (true)
			{
				HttpListenerContext context = listener.GetContext ();
				int nStatus = Answer (context.Request, out object answer);
				context.Response.StatusCode = nStatus;
				byte[] abBody = Encoding.UTF8.GetBytes (nStatus == 200 ? JsonSerializer.Serialize (answer) : "{\"error\": " + nStatus + "}");
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write (abBody);
				context.Response.Close ();
			}
		}

		static int Answer (HttpListenerRequest request, out object answer)
		{
			answer = null;
			bool bCoordinates = double.TryParse (request.QueryString["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out double dblLat);
			bCoordinates &= double.TryParse (request.QueryString["lon"], NumberStyles.Float, CultureInfo.InvariantCulture, out double dblLon);
			DateTime dtNow = DateTime.UtcNow;
			DateTime dtHour = new DateTime (dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour, 0, 0, DateTimeKind.Utc);
			double dblHour = (dtHour - DateTime.UnixEpoch).TotalHours;
			if (request.Url.AbsolutePath == "/weatherapi/locationforecast/2.0/compact")
			{
				if (!bCoordinates)
				{
					return 400;
				}
				// Unlike MET Norway's compact forecast, this gives only wind_from_direction for 48
				// hourly steps and does not require a User-Agent header.
				answer = new
				{
					type = "Feature",
					geometry = new { type = "Point", coordinates = new[] { dblLon, dblLat } },
					properties = new
					{
						meta = new { units = new { wind_from_direction = "degrees" } },
						timeseries = Enumerable.Range (0, 48).Select (h => new
						{
							time = Time (dtHour, h),
							data = new { instant = new { details = new { wind_from_direction = Math.Round ((decimal) ((dblLat * 37 + dblLon * 11 + (dblHour + h) * 7.5) % 360), 1) } } }
						})
					}
				};
				return 200;
			}
			string strName = request.QueryString["variables"] ?? string.Empty;
			if (request.Url.AbsolutePath != "/metoc/v2/data/timeseries")
			{
				return 404;
			}
			if (!dictVariables.ContainsKey (strName) || !bCoordinates)
			{
				return 400;
			}
			if (dblLat < 49.00 || dblLat > 66.20 || dblLon < -11.00 || dblLon > 26.41)
			{
				return 404;
			}
			var variable = dictVariables[strName];
			IEnumerable<int> hours = Enumerable.Range (-3, 52);
			answer = new Dictionary<string, object>
			{
				[strName] = new Dictionary<string, object>
				{
					[variable.strParam] = new
					{
						attributes = new { units = variable.strUnit },
						time = hours.Select (h => Time (dtHour, h)),
						data = hours.Select (h => Math.Round ((decimal) variable.value (dblLat, dblLon, dblHour + h), variable.nDecimals))
					}
				}
			};
			return 200;
		}

		static string Time (DateTime dtHour, int h)
		{
			return dtHour.AddHours (h).ToString ("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
		}
	}
}
