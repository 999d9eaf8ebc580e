/*
 * Lets the user pick, edit, create or delete a stored location in a presented view. The view keeps
 * the locations in lstLocations and reads and writes them as JSON through HelpersClass. The list
 * is loaded when the view loads and fills the pop-up. Choosing an entry copies its fields into the
 * text fields and checkboxes. Save compares the form with the selected entry, asks for
 * confirmation, validates, merges the form into the list and writes it. Delete removes the
 * selected entry after confirmation, writes the list and resets the form. An entry named
 * clsHc.NewLocation is the placeholder used to enter a new location.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using WindData.DataClasses;
using WindData.HelperClasses;

namespace WindData
{
	public partial class SetupLocationViewController : NSViewController
	{
        /// <summary>
        /// Loads and saves the location list and converts between checkbox states and bools for
        /// every handler below.
        /// </summary>
        HelpersClass clsHc = new HelpersClass();

        /// <summary>
        /// In-memory copy of the stored locations. Every handler finds the current entry by
        /// comparing LocationName with LocationCb.SelectedItem.Title, so the pop-up titles must
        /// stay in step with this list.
        /// </summary>
        List<Location> lstLocations = new List<Location>();

        public SetupLocationViewController (IntPtr handle) : base (handle)
		{
            
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            // The window's close and full-screen title-bar buttons are disabled, so this view is
            // dismissed through the Cancel or Save handlers.
            NSWindow window = View.Window;
            NSButtonCell closeButtonCell = (NSButtonCell)window.AccessibilityCloseButton;
            NSButtonCell maximiseButtonCell = (NSButtonCell)window.AccessibilityFullScreenButton;
            closeButtonCell.Enabled = false;
            maximiseButtonCell.Enabled = false;
        }


        public override void ViewDidLoad()
		{
			base.ViewDidLoad ();
            // Do any additional setup after loading the view.
            Title = "Opret / Editér lokation";

            lstLocations = clsHc.LoadJsonData (true);

            // The pop-up is cleared before it is filled, so its items appear in the same order as
            // lstLocations.
            LocationCb.RemoveAllItems();
            foreach (Location location in lstLocations)
            {
                LocationCb.AddItem (location.LocationName);
            }
		}

        /// <summary>
        /// Empties the form for a new location and hides Delete, since there is no stored entry to
        /// delete. Focus then moves to the name field.
        /// </summary>
        private void InitViewFields()
        {
            LocationNameTb.StringValue = string.Empty;
            LonTb.StringValue = string.Empty;
            LatTb.StringValue = string.Empty;
            SkipHistoricCb.State = NSCellStateValue.Off;
            WindLimitCb.State = NSCellStateValue.Off;
            WindLimitTb.StringValue = string.Empty;
            DeleteBtn.Hidden = true;
            LocationNameTb.BecomeFirstResponder();
        }

        /// <summary>
        /// Returns false only when the user chose to save but validation failed, which keeps the
        /// view open. It returns true in every other case: no matching entry, no changes, the user
        /// answered "Nej", or the save succeeded. SaveBtnPressed dismisses the view on true.
        /// </summary>
        private bool UpdateChanges()
        {
            bool bchanges = false;

            Location loc = lstLocations.Find(x => x.LocationName.Equals(LocationCb.SelectedItem.Title));

            if (loc != null)
            {
                if (AnyChanges())
                {
                    NSAlert alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Ønsker du at gemme dine ændringer for " + LocationNameTb.StringValue + " ?",
                        MessageText = "Gem ændringer: " + LocationNameTb.StringValue
                    };
                    alert.AddButton("Ja");
                    alert.AddButton("Nej");
                    nint result = alert.RunModal();

                    // RunModal returns 1000 for the first button added, which is "Ja" here.
                    if (result == 1000)
                    {
                        if (ValidateAllData())
                        {
                            UpdateLocationList();
                            bchanges = true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (bchanges)
                    {
                        clsHc.SaveJsonData(lstLocations);

                        // When the saved entry was the placeholder, the list is reloaded from
                        // storage and the pop-up rebuilt, so the newly added name appears. The
                        // placeholder is then reselected.
                        if (loc.LocationName.Equals(clsHc.NewLocation))
                        {
                            lstLocations = clsHc.LoadJsonData(true);

                            LocationCb.RemoveAllItems();
                            foreach (Location location in lstLocations)
                            {
                                LocationCb.AddItem(location.LocationName);
                            }

                            LocationCb.SelectItem(clsHc.NewLocation);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares each form field with the selected entry and returns true at the first
        /// difference. A different name is ignored for the placeholder entry. Strings are compared
        /// as typed, so "8,5" against a stored "8.5" counts as a change. The caller checks that an
        /// entry exists before calling.
        /// </summary>
        private bool AnyChanges()
        {
            Location loc = lstLocations.Find(x => x.LocationName.Equals(LocationCb.SelectedItem.Title));

            if (!loc.LocationName.Equals(LocationNameTb.StringValue) && !loc.LocationName.Equals(clsHc.NewLocation))
            {
                return true;
            }
            else if (!loc.Longitude.Equals(LonTb.StringValue))
            {
                return true;
            }
            else if (!loc.Latitude.Equals(LatTb.StringValue))
            {
                return true;
            }
            else if (!loc.SkipHistoric.Equals(clsHc.ConvertStateValueToBool(SkipHistoricCb.State)))
            {
                return true;
            }
            else if (!loc.ApplyLimit.Equals(clsHc.ConvertStateValueToBool(WindLimitCb.State)))
            {
                return true;
            }
            else if (!loc.Limit.Equals(WindLimitTb.StringValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the fields in this order: name, longitude, latitude, wind limit. The first
        /// failing field gets an alert and focus, and the method returns false.
        /// </summary>
        private bool ValidateAllData()
        {
            double dblvalue;
            bool bok;

            if (LocationNameTb.StringValue.Trim().Equals(string.Empty))
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Indtast venligst et navn for denne lokation !",
                    MessageText = "Navn på lokation mangler"
                };
                alert.RunModal();
                LocationNameTb.BecomeFirstResponder();
                return false;
            }
            else if (LonTb.StringValue.Trim().Equals(string.Empty))
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Indtast venligst en længdegrad for denne lokation !",
                    MessageText = "Længdegrad mangler"
                };
                alert.RunModal();
                LonTb.BecomeFirstResponder();
                return false;
            }

            // The comma is turned into a dot before parsing. A value that does not parse, or that
            // parses as 0, is rejected.
            bok = double.TryParse(LonTb.StringValue.Replace(',', '.'), out dblvalue);

            if (!bok || dblvalue == 0)
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Den indtastede længdegrad har forkert tal format !",
                    MessageText = "Format fejl"
                };
                alert.RunModal();
                LonTb.BecomeFirstResponder();
                return false;
            }

            if (LatTb.StringValue.Trim().Equals(string.Empty))
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Indtast venligst en breddegrad for denne lokation !",
                    MessageText = "Breddegrad mangler"
                };
                alert.RunModal();
                LatTb.BecomeFirstResponder();
                return false;
            }

            bok = double.TryParse(LatTb.StringValue.Replace(',', '.'), out dblvalue);

            if (!bok || dblvalue == 0)
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Den indtastede breddegrad har forkert tal format !",
                    MessageText = "Format fejl"
                };
                alert.RunModal();
                LatTb.BecomeFirstResponder();
                return false;
            }

            // An empty wind limit is accepted; any other text must parse as a number.
            if (!WindLimitTb.StringValue.Trim().Equals(string.Empty))
            {
                bok = double.TryParse(WindLimitTb.StringValue.Replace(',', '.'), out dblvalue);

                if (!bok)
                {
                    NSAlert alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Den indtastede vindgrænse værdi har forkert tal format !",
                        MessageText = "Format fejl"
                    };
                    alert.RunModal();

                    // WindLimitCbPressed enables this field only while the limit checkbox is on,
                    // so focus moves here only in that case.
                    if (WindLimitTb.Enabled)
                    {
                        WindLimitTb.BecomeFirstResponder();
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a Location from the form, then overwrites the entry with the same name or appends
        /// it. If the parsed longitude is larger than the latitude, the two are stored swapped. For
        /// example, lon 56.1 and lat 8.2 give 56.1 &gt; 8.2, so the entry gets Longitude "8.2" and
        /// Latitude "56.1".
        /// </summary>
        private void UpdateLocationList()
        {
            bool bswapcoordinates = false;

            double londbl;
            double.TryParse(LonTb.StringValue, out londbl);
            double latdbl;
            double.TryParse(LatTb.StringValue, out latdbl);

            if (londbl > latdbl)
            {
                bswapcoordinates = true;
            }

            Location loc = new Location();
            loc.LocationName = LocationNameTb.StringValue;

            if (!bswapcoordinates)
            {
                loc.Longitude = LonTb.StringValue.Replace(',', '.');
                loc.Latitude = LatTb.StringValue.Replace(',', '.');
            }
            else
            {
                loc.Longitude = LatTb.StringValue.Replace(',', '.');
                loc.Latitude = LonTb.StringValue.Replace(',', '.');
            }

            loc.SkipHistoric = clsHc.ConvertStateValueToBool(SkipHistoricCb.State);
            loc.ApplyLimit = clsHc.ConvertStateValueToBool(WindLimitCb.State);
            loc.Limit = WindLimitTb.StringValue.Replace(',', '.');

            // An empty list is left unchanged; a location is merged only when the list already
            // holds at least one entry.
            if (lstLocations.Count > 0)
            {
                // Finder lokationen som der findes
                int i = lstLocations.FindIndex(x => x.LocationName.Equals(loc.LocationName));

                // The match is by the name in the form, so renaming an existing location appends a
                // new entry and leaves the old one in place.
                if (i >= 0)
                {
                    lstLocations[i].LocationName = loc.LocationName;
                    lstLocations[i].Longitude = loc.Longitude;
                    lstLocations[i].Latitude = loc.Latitude;
                    lstLocations[i].SkipHistoric = loc.SkipHistoric;
                    lstLocations[i].ApplyLimit = loc.ApplyLimit;
                    lstLocations[i].Limit = loc.Limit;
                }
                else
                {
                    lstLocations.Add(loc);
                }
            }
        }

        [Action("CancelBtnPressed:")]
        partial void CancelBtnPressed (Foundation.NSObject sender)
        {
            DismissViewController (this);
        }

        [Action ("DeleteBtnPressed:")]
        partial void DeleteBtnPressed (Foundation.NSObject sender)
        {
            // Returns quietly when the pop-up title matches no stored entry.
            Location location = lstLocations.Find (x => x.LocationName.Equals (LocationCb.SelectedItem.Title));

            if (location == null)
            {
                return;
            }

            string itemSelected = location.LocationName;

            NSAlert alert = new NSAlert ()
            {
                AlertStyle = NSAlertStyle.Critical,
                InformativeText = "Ønsker du at slette " + itemSelected + " fra listen ?",
                MessageText = "Slet " + itemSelected
            };
            // "Nej" is added first, so "Ja" is the second button and RunModal returns 1001 for it.
            alert.AddButton ("Nej");
            alert.AddButton ("Ja");
            nint result = alert.RunModal ();

            if (result == 1001)
            {

                int i = lstLocations.FindIndex (x => x.LocationName.Equals (itemSelected));

                if (i >= 0)
                {
                    // After removal the pop-up is rebuilt and the placeholder selected. The list
                    // is then written and the form cleared to match the placeholder selection.
                    lstLocations.RemoveAt (i);
                    LocationCb.RemoveAllItems();

                    foreach (Location loc in lstLocations)
                    {
                        LocationCb.AddItem (loc.LocationName);
                    }

                    LocationCb.SelectItem (clsHc.NewLocation);

                    clsHc.SaveJsonData (lstLocations);
                    InitViewFields();
                }
            }
        }

        [Action("LocationCb_SelectedIndexChanged:")]
        partial void LocationCb_SelectedIndexChanged (Foundation.NSObject sender)
        {
            // Copies the chosen entry into the form. The placeholder gives an empty form with
            // Delete hidden; any other entry shows Delete.
            Location loc = lstLocations.Find(x => x.LocationName.Equals(LocationCb.SelectedItem.Title));

            if (loc != null)
            {
                if (loc.LocationName.Equals(clsHc.NewLocation))
                {
                    // Init viewfields for "new" location
                    InitViewFields();
                }
                else
                {
                    LocationNameTb.StringValue = loc.LocationName;
                    LonTb.StringValue = loc.Longitude;
                    LatTb.StringValue = loc.Latitude;
                    SkipHistoricCb.State = clsHc.ConvertBoolToStateValue(loc.SkipHistoric);
                    WindLimitCb.State = clsHc.ConvertBoolToStateValue(loc.ApplyLimit);
                    WindLimitTb.StringValue = loc.Limit;
                    DeleteBtn.Hidden = false;
                }
            }
        }

        [Action ("SaveBtnPressed:")]
        partial void SaveBtnPressed (Foundation.NSObject sender)
        {
            // Exceptions from validation, merging or saving are shown in an alert, and the view
            // stays open.
            try
            {
                if (UpdateChanges())
                {
                    DismissViewController(this);
                }
            }
            catch (Exception ex)
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Critical,
                    InformativeText = ex.Message,
                    MessageText = "Exception fejl"
                };
                alert.RunModal();
            }
        }

        [Action("StartGoogleMaps:")]
        partial void StartGoogleMaps (Foundation.NSObject sender)
        {
            clsHc.StartGoogleMaps();
        }

        [Action("WindLimitCbPressed:")]
        partial void WindLimitCbPressed (Foundation.NSObject sender)
        {
            // The limit field is editable only while its checkbox is on. Turning the checkbox on
            // also puts focus in the field.
            if (WindLimitCb.State == NSCellStateValue.On)
            {
                WindLimitTb.Enabled = true;
                WindLimitTb.BecomeFirstResponder();
            }
            else
            {
                WindLimitTb.Enabled = false;
            }
        }
    }
}
