// Stand-in for the browser control EO.WebBrowser / EO.Wpf, which can't be had here. It renders nothing,
// raises no events and takes no key as a licence.
using System;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.essentialobjects.com/wpf/", "EO.Wpf")]
[assembly: XmlnsDefinition("http://schemas.essentialobjects.com/wpf/", "EO.WebBrowser")]

namespace EO.WebBrowser
{
    public static class Runtime
    {
        public static void AddLicense(string licenseKey) { }
    }

    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);
    public delegate void LoadFailedEventHandler(object sender, LoadFailedEventArgs e);

    public class JSExtInvokeArgs : EventArgs
    {
        public string FunctionName { get; set; }
        public object[] Arguments { get; set; }
    }

    public class LoadFailedEventArgs : EventArgs
    {
        public void UseDefaultMessage() { }
    }

    public class WebView
    {
        public string Url { get; set; }
        public void Reload(bool ignoreCache) { }
#pragma warning disable CS0067
        public event JSExtInvokeHandler JSExtInvoke;
        public event LoadFailedEventHandler LoadFailed;
#pragma warning restore CS0067
    }
}

namespace EO.Wpf
{
    public class WebControl : System.Windows.Controls.Control
    {
        public EO.WebBrowser.WebView WebView { get; set; }
    }
}
