// A plain stand-in for the phone that runs the app: it does what a platform head does for
// Xamarin.Forms (platform services, device info, system resources, one UI thread that it pumps),
// creates the real App, answers its alerts, and shows the screen as text (Screen.cs). None of the
// app's own logic is here.
using System.Collections.Concurrent;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using com.draravo.mobile.gastracker;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>An alert that waits for the user's choice.</summary>
    public class PendingAlert
    {
        public string Title { get; init; }
        public string Message { get; init; }
        public string Accept { get; init; }
        public string Cancel { get; init; }
        internal AlertArguments Arguments { get; init; }

        public override string ToString() =>
            $"ALERT {Title}: {Message}  [{(Accept != null ? Accept + " / " : string.Empty)}{Cancel}]";
    }

    public class PhoneHost
    {
        private readonly UiThread mUi = new UiThread();

        public App App { get; private set; }

        public Screen Screen { get; } = new Screen();

        public PendingAlert Alert { get; private set; }

        /// <summary>Set when the app asks to quit.</summary>
        public bool Quit { get; private set; }

        /// <summary>Sets Xamarin.Forms up as a platform would, creates App on the UI thread and starts it.</summary>
        public static PhoneHost Start()
        {
            var host = new PhoneHost();
            Device.PlatformServices = new PlatformServices(host);
            Device.Info = new ConsoleDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(host, Page.AlertSignalName, (page, args) =>
                host.Alert = new PendingAlert { Title = args.Title, Message = args.Message, Accept = args.Accept, Cancel = args.Cancel, Arguments = args });

            host.Run(() =>
            {
                host.App = new App();
                Application.Current = host.App;
                // A renderer enables each element that it shows; until then a page holds back
                // its alerts.
                host.App.DescendantAdded += (sender, e) => EnablePlatform(e.Element);
                host.App.ModalPushing += (sender, e) => EnablePlatform(e.Modal);
                host.App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        EnablePlatform(host.App.MainPage);
                };
                EnablePlatform(host.App.MainPage);
                host.App.SendStart();
            });
            return host;
        }

        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                EnablePlatform(child);
        }

        /// <summary>Runs the action on the UI thread, then waits until the app falls idle: nothing
        /// queued and no async work under way, or an alert waiting for an answer.</summary>
        public void Run(Action action)
        {
            Exception error = null;
            mUi.Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            mUi.WaitIdle(() => Alert != null || Quit);
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(error);
        }

        /// <summary>Answers the waiting alert with a button's text or its number (1 the first).</summary>
        public void Answer(string choice)
        {
            var alert = Alert ?? throw new InvalidOperationException("No alert is waiting");
            choice = choice.Trim();
            bool accept = alert.Accept != null &&
                (choice == "1" || string.Equals(choice, alert.Accept, StringComparison.OrdinalIgnoreCase));
            Alert = null;
            Run(() => alert.Arguments.SetResult(accept));
        }

        /// <summary>Carries out one typed command; see Screen for the commands.</summary>
        public void Command(string line)
        {
            if (Alert != null)
            {
                Answer(line);
                return;
            }
            Run(() => Screen.Execute(line, this));
        }

        /// <summary>The screen the user sees now, as text lines.</summary>
        public string Show()
        {
            string text = null;
            // Showing rows can raise ItemAppearing, and what that starts shows once it is done.
            for (int i = 0; i < 5; i++)
            {
                long posted = mUi.Posted;
                text = null;
                mUi.Post(() => text = Alert != null ? Alert.ToString() : Screen.Render(Application.Current));
                mUi.WaitIdle(() => Alert != null);
                if (mUi.Posted == posted + 1)
                    break;
            }
            return text;
        }

        internal void RequestQuit() => Quit = true;

        private class UiThread : SynchronizationContext
        {
            private readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
            private readonly Thread mThread;
            private int mBusy;
            private int mOperations;
            private long mPosted;

            public long Posted => Interlocked.Read(ref mPosted);

            public UiThread()
            {
                mThread = new Thread(Pump) { IsBackground = true, Name = "UI" };
                mThread.Start();
            }

            public bool IsCurrent => Thread.CurrentThread == mThread;

            public void Post(Action action)
            {
                Interlocked.Increment(ref mBusy);
                Interlocked.Increment(ref mPosted);
                mQueue.Add(action);
            }

            public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsCurrent)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }

            // async void methods (the app's commands, OnStart) count themselves here.
            public override void OperationStarted() => Interlocked.Increment(ref mOperations);

            public override void OperationCompleted() => Interlocked.Decrement(ref mOperations);

            public void WaitIdle(Func<bool> stop)
            {
                var deadline = DateTime.UtcNow.AddSeconds(60);
                while (DateTime.UtcNow < deadline)
                {
                    if (Volatile.Read(ref mBusy) == 0 && (Volatile.Read(ref mOperations) == 0 || stop()))
                    {
                        // Settle briefly: timers and I/O may still post their continuations.
                        Thread.Sleep(30);
                        if (Volatile.Read(ref mBusy) == 0 && (Volatile.Read(ref mOperations) == 0 || stop()))
                            return;
                    }
                    Thread.Sleep(10);
                }
                throw new TimeoutException("The app did not fall idle within 60 seconds");
            }

            private void Pump()
            {
                SetSynchronizationContext(this);
                foreach (var action in mQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"[phone] unhandled exception on the UI thread: {ex}");
                    }
                    finally
                    {
                        Interlocked.Decrement(ref mBusy);
                    }
                }
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }
        }

        private class PlatformServices : IPlatformServices
        {
            private readonly PhoneHost mHost;

            public PlatformServices(PhoneHost host) => mHost = host;

            public bool IsInvokeRequired => !mHost.mUi.IsCurrent;

            /// <summary>
            /// A real platform head reports a name such as "Android" here, so with "Console" any
            /// check of Device.RuntimePlatform or DeviceInfo.Platform against Android is false.
            /// </summary>
            public string RuntimePlatform => "Console";

            /// <summary>
            /// This is always Light, unlike a real platform, which reports the theme set on the
            /// device.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => mHost.mUi.Post(action);

            public Ticker CreateTicker() => new TimerTicker(mHost.mUi);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public Color GetNamedColor(string name) => Color.Default;

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Medium => 16,
                NamedSize.Large => 20,
                NamedSize.Title => 24,
                _ => 14
            };

            /// <summary>
            /// Every native view measures 20 high and at most 320 wide, whatever its text or
            /// content, unlike a renderer, which measures the real control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 320), 20));

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using var client = new HttpClient();
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this stand-in");

            /// <summary>
            /// The URI is only printed, not opened in a browser or other app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[phone] open {uri}");

            /// <summary>
            /// Only Quit is set; the process and UI thread keep running, unlike Android, where the
            /// activity is finished.
            /// </summary>
            public void QuitApplication() => mHost.RequestQuit();

            public void StartTimer(TimeSpan interval, Func<bool> callback) => mHost.mUi.StartTimer(interval, callback);
        }

        private class TimerTicker : Ticker
        {
            private readonly UiThread mUi;
            private Timer mTimer;

            public TimerTicker(UiThread ui) => mUi = ui;

            /// <summary>
            /// Frames tick on a fixed 16 ms timer rather than on the display's refresh.
            /// </summary>
            protected override void EnableTimer() =>
                mTimer = new Timer(_ => mUi.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => mTimer?.Dispose();
        }

        private class ConsoleDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary, so none of the device styles that a platform head supplies can
            /// be found.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
