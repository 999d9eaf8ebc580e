using Foundation;

namespace WindData
{
	[Register ("SetupLocationViewController")]
	partial class SetupLocationViewController
	{
		[Outlet]
		AppKit.NSButton DeleteBtn { get; set; }

		[Outlet]
		AppKit.NSTextField LatTb { get; set; }

		[Outlet]
		AppKit.NSPopUpButton LocationCb { get; set; }

		[Outlet]
		AppKit.NSTextField LocationNameTb { get; set; }

		[Outlet]
		AppKit.NSTextField LonTb { get; set; }

		[Outlet]
		AppKit.NSButton SkipHistoricCb { get; set; }

		[Outlet]
		AppKit.NSButton WindLimitCb { get; set; }

		[Outlet]
		AppKit.NSTextField WindLimitTb { get; set; }

		partial void CancelBtnPressed (Foundation.NSObject sender);

		partial void DeleteBtnPressed (Foundation.NSObject sender);

		partial void LocationCb_SelectedIndexChanged (Foundation.NSObject sender);

		partial void SaveBtnPressed (Foundation.NSObject sender);

		partial void StartGoogleMaps (Foundation.NSObject sender);

		partial void WindLimitCbPressed (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (DeleteBtn != null) {
				DeleteBtn.Dispose ();
				DeleteBtn = null;
			}

			if (LatTb != null) {
				LatTb.Dispose ();
				LatTb = null;
			}

			if (LocationCb != null) {
				LocationCb.Dispose ();
				LocationCb = null;
			}

			if (LocationNameTb != null) {
				LocationNameTb.Dispose ();
				LocationNameTb = null;
			}

			if (LonTb != null) {
				LonTb.Dispose ();
				LonTb = null;
			}

			if (SkipHistoricCb != null) {
				SkipHistoricCb.Dispose ();
				SkipHistoricCb = null;
			}

			if (WindLimitCb != null) {
				WindLimitCb.Dispose ();
				WindLimitCb = null;
			}

			if (WindLimitTb != null) {
				WindLimitTb.Dispose ();
				WindLimitTb = null;
			}
		}
	}
}
