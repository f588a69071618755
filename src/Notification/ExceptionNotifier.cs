/*
 * Shows an exception, together with its inner exceptions, in a message box on the main thread,
 * with the app name and exception type as the caption.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using Torritix.Common.Exceptions;
using Torritix.Common.Threading;
using Torritix.Toad.SSMSAddin.Utils;

namespace Torritix.Toad.SSMSAddin.Notification
{
    public static class ExceptionNotifier
    {
        public static void ShowMessage(Exception exception)
        {
            MainThreadHelper.BeginInvokeOrDirectly<Exception>(new Action<Exception>(ShowMessageImpl), DispatcherPriority.Normal, exception);
        }

        private static void ShowMessageImpl(Exception exception)
        {
            String sMessage = exception.ToStringWithInners();

            String sCaption = exception.GetType().Name;
            sCaption = String.Join(Constants.TextDelimiter_Blank, Constants.AppName_ToadEdition + ":", sCaption);

            // Captions over 200 characters are cut so that, with the ellipsis added, the result is
            // exactly 200: a 250-character caption keeps its first 197 characters plus "...".
            Int32 nCaptionLenghtMax = 200;
            if (sCaption.Length > nCaptionLenghtMax)
            {
                sCaption = sCaption.Substring(0, nCaptionLenghtMax - "...".Length) + "...";
            }
            MessageBox.Show(sMessage, sCaption);
        }

    }
}
