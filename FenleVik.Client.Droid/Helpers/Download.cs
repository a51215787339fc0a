/*
 * Queues an invoice PDF download with Android's DownloadManager, but only if storage permission is
 * already granted. The request sends the stored auth token as a header. The file name is built
 * from the app name, the invoice label, the order number and the current date.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Net;
using Android.OS;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using FenleVik.Core.Helpers;

namespace FenleVik.Client.Droid.Helpers
{
    public static class Download
    {
        public static async void Invoice(DownloadManager downloadManager, string url, int orderId, string appName, string invoiceText)
        {
            // Permissions
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage).ConfigureAwait(false);
            // The status is only checked, never requested, so without a grant the method returns
            // without downloading.
            if (status != PermissionStatus.Granted)
            {
                return;
            }

            // Download
            var request = new DownloadManager.Request(Android.Net.Uri.Parse(url));
            Java.IO.File downloadsDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            // Order 42 becomes N000042 and the date is written as yy-MM-dd; all spaces are then
            // replaced by %20.
            var fileName = $"{appName} - {invoiceText} N{orderId:000000} ({System.DateTime.Now:yy-MM-dd}).pdf".Replace(" ", "%20");
            // Only the Downloads folder's name is passed, as the public directory type.
            request.SetDestinationInExternalPublicDir(downloadsDir.Name, fileName);
            request.AddRequestHeader("X-Auth-Token", AppSettings.AuthToken);
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            // The system carries out the download after this method returns and shows a
            // notification when it completes.
            downloadManager.Enqueue(request);
        }
    }
}
