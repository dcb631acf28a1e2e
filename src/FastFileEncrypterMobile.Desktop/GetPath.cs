using System;
using System.IO;

namespace FastFileEncrypterMobile.Desktop
{
    // On the phone the storage root is /storage/emulated/0/PririRixs/FastFileEncrypter; here it is under the user's home folder.
    public class GetPath : IGetPath
    {
        string IGetPath.GetPath()
        {
            // The root follows the user profile folder, so the tests move it by setting HOME.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PririRixs", "FastFileEncrypter");
        }
    }
}
