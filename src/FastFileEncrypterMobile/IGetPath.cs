namespace FastFileEncrypterMobile
{
    // The storage root under which the app keeps its Encrypted and Decrypted folders; each platform head implements it.
    public interface IGetPath
    {
        /// <summary>
        /// Each head registers its implementation with DependencyService before the app loads.
        /// </summary>
        string GetPath();
    }
}
