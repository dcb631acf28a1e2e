// Stand-in for the phone's screen and touch: shows the page's named views on standard output and reads
// standard input a line at a time, `NAME=TEXT` types TEXT into entry NAME and a bare `NAME` taps button NAME.
// Work that the app hands back to its UI thread (a BackgroundWorker's completion) runs before the next line.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Xamarin.Forms
{
    public static class Screen
    {
        public static void LoadApplication(Application application)
        {
            var uiThread = new UiThread();
            SynchronizationContext.SetSynchronizationContext(uiThread);
            var page = application.MainPage;
            Show(page);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split(new[] { '=' }, 2);
                var view = page.FindByName<View>(parts[0].Trim());
                if (parts.Length == 2 && view is Entry entry) entry.Text = parts[1];
                else if (parts.Length == 1 && view is Button button) button.SendClicked();
                uiThread.RunUntilIdle();
                Show(page);
            }
        }

        private static void Show(ContentPage page)
        {
            foreach (var view in page.Views)
            {
                string text = view is Entry entry && entry.IsPassword ? new string('*', (view.Text ?? "").Length) : view.Text;
                Console.WriteLine(view.Name.PadRight(16) + view.GetType().Name.PadRight(8) + text + (view.IsEnabled ? "" : " (disabled)"));
            }
        }

        private class UiThread : SynchronizationContext
        {
            private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

            private int pending;

            public override void Post(SendOrPostCallback d, object state) => this.queue.Add(() => d(state));

            public override void OperationStarted() => Interlocked.Increment(ref this.pending);

            // Wakes the loop too, which may be waiting for this operation after running what it posted.
            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref this.pending);
                this.queue.Add(() => { });
            }

            public void RunUntilIdle()
            {
                while (Volatile.Read(ref this.pending) > 0 || this.queue.Count > 0) this.queue.Take()();
            }
        }
    }
}
