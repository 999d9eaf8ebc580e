/*
 * Backs a feedback view. The close button dismisses it, and two buttons hand a web page and a mail
 * link to the system shell.
 */
using System;
using AppKit;
using Foundation;
using System.Diagnostics;

namespace WindData.en.lproj
{
    [Register ("FbViewController")]
    public class FbViewController : NSViewController
    {
        /// <summary>
        /// Used when the view controller is created from the interface file that names it through
        /// Register.
        /// </summary>
        public FbViewController(IntPtr handle) : base(handle)
        {}
        
        
        [Action("CloseBtn_Clicked:")]
        void CloseBtn_Clicked(NSObject sender)
        {
            DismissViewController(this);
        }

        [Action("OpenDownloadWebsite:")]
        void OpenDownloadWebsite(NSObject sender)
        {
            string strDownloadUrl = "https://downloads.example/da_dk/windsurfing-download-winddata-applikation";
            try
            {  
                // A failure to open the page is ignored silently, and the same holds for the mail
                // link below.
                Process.Start(new ProcessStartInfo(strDownloadUrl) { UseShellExecute = true });
            }
            catch {}
        }
        
        [Action("SendMail:")]
        void SendMail(NSObject sender)
        {
            string strSendMail = "mailto:feedback@mail.example?subject=Feedback";
            try
            {  
                Process.Start(new ProcessStartInfo(strSendMail) { UseShellExecute = true });
            }
            catch {}
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
