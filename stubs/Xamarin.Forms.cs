// Stand-in for Xamarin.Forms, which the registry does not serve here: only the members that the app calls.
// Views print and take their text through the phone's screen stand-in (Screen.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    public class Application
    {
        public ContentPage MainPage { get; set; }
    }

    public class ContentPage
    {
        internal List<View> Views { get; } = new List<View>();

        public T FindByName<T>(string name) where T : View
        {
            return this.Views.OfType<T>().FirstOrDefault(view => view.Name == name);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // The alert is only printed and the task is already complete, whereas Xamarin.Forms
            // shows a dialog and completes when it is dismissed.
            Console.WriteLine("[" + title + "] " + message + " [" + cancel + "]");
            return Task.CompletedTask;
        }
    }

    public abstract class View
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;
    }

    public class Entry : View
    {
        public bool IsPassword { get; set; }
    }

    public class Button : View
    {
        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (this.IsEnabled) this.Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class DependencyService
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T, new()
        {
            services[typeof(T)] = new TImpl();
        }

        public static T Get<T>() where T : class
        {
            // An unregistered type throws KeyNotFoundException here, whereas Xamarin.Forms returns
            // null.
            return (T)services[typeof(T)];
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2009/xaml";

        // Creates each named view of the page's embedded XAML, sets the properties the view has and hooks its events to the page's handlers.
        public static TPage LoadFromXaml<TPage>(this TPage page, Type callingType) where TPage : ContentPage
        {
            using (var stream = callingType.Assembly.GetManifestResourceStream(callingType.FullName + ".xaml"))
            {
                // Only elements with x:Name become views, in one flat list, whereas Xamarin.Forms
                // builds the whole nested element tree.
                foreach (var element in XDocument.Load(stream).Descendants().Where(e => e.Attribute(x + "Name") != null))
                {
                    var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Xamarin.Forms." + element.Name.LocalName));
                    foreach (var attribute in element.Attributes())
                    {
                        var property = view.GetType().GetProperty(attribute.Name.LocalName);
                        var handler = view.GetType().GetEvent(attribute.Name.LocalName);
                        if (property != null) property.SetValue(view, Convert.ChangeType(attribute.Value, property.PropertyType));
                        else if (handler != null) handler.AddEventHandler(view, Delegate.CreateDelegate(handler.EventHandlerType, page, attribute.Value));
                    }
                    page.Views.Add(view);
                }
            }
            return page;
        }
    }
}
