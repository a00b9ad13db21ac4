// Stands in for the embedded browser (CefSharp.Wpf, a Chromium renderer), which can't be had here: a plain
// element that keeps the address it is given and shows it, and raises the browser's initialized and
// load-end events.
using System;
using System.Windows;
using System.Windows.Controls;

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
}

namespace CefSharp.Wpf
{
    /// <summary>
    /// The browser element: Load (or Address) names the page; without a renderer the page is not drawn, the
    /// element shows its address
    /// </summary>
    public class ChromiumWebBrowser : ContentControl
    {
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
            Loaded += (sender, e) => { IsBrowserInitialized = true; };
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
