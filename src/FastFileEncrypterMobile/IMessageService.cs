namespace FastFileEncrypterMobile
{
    // A short message (a toast on the phone); each platform head implements it.
    public interface IMessageService
    {
        /// <summary>
        /// The desktop head prints the message to standard output.
        /// </summary>
        void ShortAlert(string message);
    }
}
