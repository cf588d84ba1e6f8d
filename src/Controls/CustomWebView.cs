using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Controls
{
    /// <summary>
    /// A web view that loads Uri with AccessToken as its bearer header; the platform's renderer
    /// does the loading.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView), default(string));

        public static readonly BindableProperty AccessTokenProperty = BindableProperty.Create(nameof(AccessToken), typeof(string), typeof(CustomWebView), default(string));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public string AccessToken
        {
            get => (string)GetValue(AccessTokenProperty);
            set => SetValue(AccessTokenProperty, value);
        }
    }
}
