using Xamarin.Forms;

namespace FastFileEncrypterMobile.Desktop
{
    public static class Program
    {
        // As the Android head's activity does: registers the platform's services, then loads the app onto the screen.
        public static void Main()
        {
            DependencyService.Register<IGetPath, GetPath>();
            DependencyService.Register<IMessageService, MessageService>();
            // Registration must come first: this call runs the input loop and returns only when
            // input ends.
            Screen.LoadApplication(new App());
        }
    }
}
