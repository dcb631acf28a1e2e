using System;

namespace FastFileEncrypterMobile.Desktop
{
    // The toast of the Android head: here its text is printed.
    public class MessageService : IMessageService
    {
        public void ShortAlert(string message)
        {
            // Printed to the same standard output as the page's views, so it appears among their
            // lines.
            Console.WriteLine(message);
        }
    }
}
