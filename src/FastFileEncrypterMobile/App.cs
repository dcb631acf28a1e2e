/*
 * Sets MainPage as the page the platform head loads and shows.
 */
using Xamarin.Forms;

namespace FastFileEncrypterMobile
{
    public class App : Application
    {
        public App()
        {
            this.MainPage = new MainPage();
        }
    }
}
