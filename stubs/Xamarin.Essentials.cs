// Stand-in for Xamarin.Essentials' Share and the phone's share sheet: prints the title, and the path and size of the file it was handed.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine("[Share sheet] " + request.Title + ": " + request.File.FullPath + " (" + new FileInfo(request.File.FullPath).Length + " bytes)");
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            this.FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}
