using Foundation;

namespace WindData
{
	partial class AppDelegate
	{
		partial void VisValgtLokation (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
