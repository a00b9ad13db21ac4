// Stands in for the embedded browser (CefSharp.Wpf, a Chromium renderer), which can't be had here: a plain
// element that keeps the address it is given and shows it, raises the browser's initialized and
// load-end events, and takes the key messages sent to its host as the element's own key events.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp
{
    /// <summary>
    /// A frame has finished loading
    /// </summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    /// <summary>
    /// The browser shown by the element
    /// </summary>
    public interface IBrowser
    {
        IBrowserHost GetHost();
    }

    /// <summary>
    /// The browser's host, which takes the input sent to the page
    /// </summary>
    public interface IBrowserHost
    {
        void SendKeyEvent(int message, int wParam, int lParam);
    }
}

namespace CefSharp.Wpf
{
    /// <summary>
    /// The browser element: Load (or Address) names the page; without a renderer the page is not drawn, the
    /// element shows its address
    /// </summary>
    public class ChromiumWebBrowser : ContentControl, IDisposable
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        private readonly BrowserHost host_;
        private bool isDisposed_;

        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(ChromiumWebBrowser),
                new PropertyMetadata(null, OnAddressChanged));

        public static readonly DependencyProperty IsBrowserInitializedProperty =
            DependencyProperty.Register("IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser),
                new PropertyMetadata(false, OnIsBrowserInitializedChanged));

        /// <summary>
        /// The browser is ready to load (once the element is loaded)
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        /// <summary>
        /// The page named by Address has been loaded
        /// </summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public ChromiumWebBrowser()
        {
            host_ = new BrowserHost(this);
            Loaded += (sender, e) => { IsBrowserInitialized = !isDisposed_; };
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public bool IsBrowserInitialized
        {
            get { return (bool)GetValue(IsBrowserInitializedProperty); }
            private set { SetValue(IsBrowserInitializedProperty, value); }
        }

        /// <summary>
        /// Loads the page at the address
        /// </summary>
        public void Load(string url)
        {
            Address = url;
        }

        public IBrowser GetBrowser()
        {
            return host_;
        }

        /// <summary>
        /// Lets go of the page: the element shows nothing and is no longer initialized
        /// </summary>
        public void Dispose()
        {
            isDisposed_ = true;
            IsBrowserInitialized = false;
            Content = null;
        }

        /// <summary>
        /// A key-down or key-up window message becomes the element's key event (the page's stand-in);
        /// other messages have no page to go to
        /// </summary>
        private void SendKeyEvent(int message, int wParam)
        {
            RoutedEvent routedEvent;
            switch (message)
            {
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:
                    routedEvent = Keyboard.KeyDownEvent;
                    break;
                case WM_KEYUP:
                case WM_SYSKEYUP:
                    routedEvent = Keyboard.KeyUpEvent;
                    break;
                default:
                    return;
            }
            PresentationSource source = PresentationSource.FromVisual(this);
            if (isDisposed_ || source == null)
            {
                return;
            }
            RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, source, Environment.TickCount, KeyInterop.KeyFromVirtualKey(wParam))
            {
                RoutedEvent = routedEvent
            });
        }

        private class BrowserHost : IBrowser, IBrowserHost
        {
            private readonly ChromiumWebBrowser browser_;

            public BrowserHost(ChromiumWebBrowser browser)
            {
                browser_ = browser;
            }

            public IBrowserHost GetHost()
            {
                return this;
            }

            public void SendKeyEvent(int message, int wParam, int lParam)
            {
                browser_.SendKeyEvent(message, wParam);
            }
        }

        private static void OnAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChromiumWebBrowser browser = (ChromiumWebBrowser)d;
            browser.Content = new TextBlock { Text = (string)e.NewValue };
            if (browser.IsBrowserInitialized && e.NewValue != null)
            {
                browser.FrameLoadEnd?.Invoke(browser, new FrameLoadEndEventArgs((string)e.NewValue));
            }
        }

        private static void OnIsBrowserInitializedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChromiumWebBrowser browser = (ChromiumWebBrowser)d;
            browser.IsBrowserInitializedChanged?.Invoke(browser, e);
            if ((bool)e.NewValue && browser.Address != null)
            {
                browser.FrameLoadEnd?.Invoke(browser, new FrameLoadEndEventArgs(browser.Address));
            }
        }
    }
}
