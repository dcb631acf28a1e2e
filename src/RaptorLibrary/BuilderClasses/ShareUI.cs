/*
 * Hands one file path and a title to the Xamarin.Essentials share sheet and returns its request
 * task.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RaptorLibrary.BuilderClasses
{
    public class ShareUI
    {
        public Task ShareFile(string file, string title)
        {
            return Share.RequestAsync(new ShareFileRequest
            {
                Title = title,
                File = new ShareFile(file)
            });
        }
    }
}
