/*
 * Hosts a web browser in a WPF window that loads the customer's web application and waits for the
 * page to call back through a JavaScript extension. An "InsertProduct" call stores its first
 * argument in BrinevanOutput and ends the dialog with a true result; any other call, or a failure
 * while handling one, just closes the window.
 */
using EO.WebBrowser;
using System;
using System.Windows;

namespace BelviLix.Plugins.QuavaRio.ConnectionModule
{
    /// <summary>
    /// Interaction logic for BrinevanView.xaml
    /// </summary>
    public partial class BrinevanView : Window
    {
        private const string BrinevanJSObject = "eoWebBrowser";

        public string BrinevanURL { get; private set; }
        public string BrinevanOutput { get; private set; }

        /// <summary>
        /// The title shows Major.Minor.Build, and the URL pads each version part to two digits:
        /// version 3.1.12 with id MCACA gives "?Plugin=MCACA&amp;plugin_ver=030112". A part of 100
        /// or more is not cut, so 1.2.105 gives "0102105".
        /// </summary>
        public BrinevanView(string platformId, Version pluginVersion_, string applicationName_, Models.CustomerData customerData)
        {
            //establish your runtime license first.
            EO.WebBrowser.Runtime.AddLicense("YOUR_EO_WEBBROWSER_LICENSE_KEY");

            InitializeComponent();
            //Set Title
            Title = applicationName_ + " " + string.Format("{0}.{1}.{2}", pluginVersion_.Major, pluginVersion_.Minor, pluginVersion_.Build);
            BrinevanOutput = string.Empty;

            //Load URL
            BrinevanURL = customerData.WebApplicationUrl +
              "?Plugin=" + platformId +
              "&plugin_ver=" + string.Format("{0}{1}{2}",
              pluginVersion_.Major.ToString().PadLeft(2, '0'),
              pluginVersion_.Minor.ToString().PadLeft(2, '0'),
              pluginVersion_.Build.ToString().PadLeft(2, '0'));


            // Both handlers are attached before the URL is set, so events from the first load are
            // handled.
            EOControl.WebView.JSExtInvoke += new JSExtInvokeHandler(WebView_JSExtInvokeHandler);
            EOControl.WebView.LoadFailed += new LoadFailedEventHandler(WebView_LoadFailedEventHandler);
            OpenURL(BrinevanURL);
        }

        private void OpenURL(string url_)
        {
            EOControl.WebView.Url = url_;
        }

        private void ReloadURL()
        {
            EOControl.WebView.Reload(true);
        }

        private void WebView_JSExtInvokeHandler(object sender, JSExtInvokeArgs e)
        {
            try
            {
                if (e.FunctionName == "InsertProduct")
                {
                  // A missing or non-string first argument fails here or leaves BrinevanOutput
                  // null, and the caller then gets that null.
                  BrinevanOutput = e.Arguments[0] as string;
                  // A true DialogResult makes the caller's ShowDialog return true so that it reads
                  // BrinevanOutput; closing on the other paths leaves ShowDialog returning false.
                  DialogResult = true;
                  Close();
                }
                else
                {
                    // Any other function name counts as a failure and goes to the catch below.
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                Close();
            }
        }
        private void WebView_LoadFailedEventHandler(object sender, LoadFailedEventArgs e)
        {
            //display the default load failed message.
            e.UseDefaultMessage();
        }
    }
}
