/*
 * Backs the About window; its OK button closes the window by having this controller dismiss
 * itself.
 */
using System;
using AppKit;
using Foundation;
using WindData.HelperClasses;
using WindData.DataClasses;

namespace WindData.en.lproj
{
    [Register ("AboutViewController")]
    public class AboutViewController : NSViewController
    {
        public AboutViewController(IntPtr handle) : base(handle)
        {}

        /// <summary>
        /// The selector, colon included, must match the button's action binding or clicks never
        /// reach this method.
        /// </summary>
        [Action("AboutOkBtn_Clicked:")]
        void AboutOkBtn_Clicked(NSObject sender)
        {
            //  This just dismisses the view controller...
            DismissViewController(this);
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
