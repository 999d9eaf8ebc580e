/*
 * Supplies cell views for a wind-data table. Each cell is a read-only, borderless text field,
 * reused by identifier, and filled from the row's entry in the data source's lstWindData. The
 * column title picks which field is shown. When a wind limit is active, rows whose wind speed is
 * at or above the limit get a green row background.
 */
using System;
using AppKit;
using Foundation;
using WindData.DataClasses;

namespace WindData
{
	public class WindDataTableDelegate : NSTableViewDelegate
	{
		private const string CellIdentifier = "WinddataCell";
		private WindDataTableDataSource DataSource;

		readonly bool bUseWindLimit;
		double dblValueLimit;

		public WindDataTableDelegate (WindDataTableDataSource datasource, bool busewindlimit, string strlimitvalue)
		{
			DataSource = datasource;
            bUseWindLimit = busewindlimit;
            
            // The limit is used only when the flag is set and the text parses after commas become
            // dots. Otherwise highlighting is turned off.
            if (!busewindlimit || !double.TryParse(strlimitvalue.Replace(',', '.'), out dblValueLimit))
            {
                bUseWindLimit = false;
            }
        }

		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			// This pattern allows you reuse existing views when they are no-longer in use.
			// If the returned view is null, you instance up a new view
			// If a non-null view is returned, you modify it enough to reflect the new data
			NSTextField view = (NSTextField)tableView.MakeView (CellIdentifier, this);
			if (view == null)
			{
				view = new NSTextField ();
				view.Identifier = CellIdentifier;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = false;
			}

			string strDateTime;
			double dvalue;

			// Setup view based on the column selected
			string title = tableColumn.Title;
			// Columns are matched by substring in the title, and the first branch that matches
			// wins. A title that matches no branch returns the cell with whatever text it already
			// holds.
			if (title != null)
			{
				if (title.Contains ("Dato - Tid"))
				{
					strDateTime = DataSource.lstWindData[(int)row].Datetime;
					strDateTime = strDateTime.Replace ('-', '/');
                    // The first five characters are kept, the next five removed, a space inserted
                    // and the last six characters dropped. For example, "abcdefghijklmnopqrst"
                    // becomes "abcde klmn". Strings shorter than 10 characters make Remove throw.
                    strDateTime = strDateTime.Remove(5, 5);
                    strDateTime = strDateTime.Insert(5, " ");
                    strDateTime = strDateTime.Remove(strDateTime.Length - 6, 6);
                    view.StringValue = strDateTime;
				}
                else if (title.Contains ("Vindhastighed"))
                {
                    view.StringValue = DataSource.lstWindData[(int)row].Windspeed;

                    if (bUseWindLimit && double.TryParse(view.StringValue.Replace(',', '.'), out dvalue))
                    {
                        // The comparison is >=, so a speed equal to the limit also colours the
                        // row. The whole row view is coloured, not just this cell.
                        if (dvalue >= dblValueLimit)
                        {
                            NSTableRowView rowview = tableView.GetRowView(row, false);
                            rowview.BackgroundColor = NSColor.SystemGreen;
                        }
                    }
                }
                else if (title.Contains ("Vindretning"))
                {
                    view.StringValue = DataSource.lstWindData[(int)row].Direction;
                }
                else if (title.Contains ("Bølgeperiode"))
                {
                    view.StringValue = DataSource.lstWindData[(int)row].Waveperiod;
                }
                else if (title.Contains ("Bølgehøjde"))
                {
                    view.StringValue = DataSource.lstWindData[(int)row].Waveheight;
                }
                else if (title.Contains ("Strøm"))
                {
					view.StringValue = DataSource.lstWindData[(int)row].Seacurrent;
                }
                else if (title.Contains ("Lufttemperatur"))
                {
                    view.StringValue = DataSource.lstWindData[(int)row].Airtemperature;
                }
                else if (title.Contains ("Havtemperatur"))
                {
					view.StringValue = DataSource.lstWindData[(int)row].Seatemperature;
                }
                else if (title.Contains ("Nedbør"))
                {
					view.StringValue = DataSource.lstWindData[(int)row].Precipitation;
                }
			}

			return view;
		}
	}
}
