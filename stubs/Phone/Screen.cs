// The phone's display and touch, as text: renders the page the user sees into numbered lines,
// and carries out the typed commands on what those numbers name.
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using com.draravo.mobile.gastracker.Controls;
using com.draravo.mobile.gastracker.Util;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Phone
{
    public class Screen
    {
        public const string Help = "Commands: tap N | type N TEXT | pick N INDEX | date N yyyy-MM-dd | scroll N | menu | back | quit";

        private const int RowsPerScroll = 5;

        private static readonly Dictionary<string, string> sGlyphs = typeof(FontAwesome)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .GroupBy(f => (string)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        private readonly List<object> mTargets = new List<object>();
        private readonly ConditionalWeakTable<ListView, ListState> mLists = new ConditionalWeakTable<ListView, ListState>();
        private readonly Dictionary<string, string> mLoaded = new Dictionary<string, string>();
        private StringBuilder mText;

        private class ListState
        {
            public int Shown = RowsPerScroll;
            public readonly HashSet<object> Appeared = new HashSet<object>();
        }

        private record Row(ListView List, int Index, Cell Cell);

        /// <summary>The page the user sees: the top modal page, else the menu when it is open, else the shell's current detail page.</summary>
        public static Page CurrentPage(Application app)
        {
            var main = app?.MainPage;
            if (main == null)
                return null;
            Page page = main.Navigation.ModalStack.LastOrDefault()
                ?? (main is MasterDetailPage shell ? (shell.IsPresented ? shell.Master : shell.Detail) : main);
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
                page = navigation.CurrentPage;
            return page;
        }

        public string Render(Application app)
        {
            mTargets.Clear();
            mText = new StringBuilder();
            var page = CurrentPage(app);
            if (page == null)
                return "(no page)";
            // Xamarin.Forms sets IsPlatformEnabled when a platform renderer attaches to an
            // element. Here it is set on the page and on each visible element as it is turned into
            // text, and an invisible element is never set.
            page.IsPlatformEnabled = true;
            mText.AppendLine($"=== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ===");
            foreach (var line in Lines(page))
                mText.AppendLine(line);
            return mText.ToString();
        }

        private int Target(object target)
        {
            mTargets.Add(target);
            return mTargets.Count;
        }

        private static IEnumerable<Element> Children(Element element) =>
            ((IElementController)element).LogicalChildren;

        private List<string> Lines(Element element)
        {
            var lines = new List<string>();
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                    return lines;
                visual.IsPlatformEnabled = true;
            }

            switch (element)
            {
                case Label label:
                    string text = label.FormattedText?.ToString() ?? label.Text;
                    if (string.IsNullOrEmpty(text))
                        break;
                    if (sGlyphs.TryGetValue(text, out var glyph))
                        text = label.TextColor == Color.Default ? $"<{glyph}>" : $"<{glyph} {label.TextColor.ToHex()}>";
                    lines.Add(label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? $"[{Target(label)}] {text}" : text);
                    break;
                case Entry entry:
                    string value = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    lines.Add($"[{Target(entry)}] {entry.Placeholder}: {value}_");
                    break;
                case Button button:
                    lines.Add($"[{Target(button)}] ( {button.Text} )");
                    break;
                case Picker picker:
                    var items = picker.Items.Select((item, i) => $"{i} {item}");
                    lines.Add($"[{Target(picker)}] {picker.Title}: {picker.SelectedItem} (pick from: {string.Join(", ", items)})");
                    break;
                case DatePicker datePicker:
                    lines.Add($"[{Target(datePicker)}] date: {datePicker.Date:yyyy-MM-dd}");
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        lines.Add("(busy)");
                    break;
                case CustomWebView webView:
                    lines.Add($"web view: {webView.Uri}");
                    if (!string.IsNullOrEmpty(webView.Uri))
                        lines.Add("  " + Load(webView.Uri, webView.AccessToken));
                    break;
                case Map map:
                    var region = map.VisibleRegion;
                    lines.Add(region == null ? "map: no region" : $"map: centre {region.Center}, radius {region.Radius.Miles:F1} mi");
                    foreach (var pin in map.Pins)
                        lines.Add($"  pin {(pin as MapMarkerPin)?.MarkerType}: {pin.Label} at {pin.Position} {pin.Address?.Replace(Environment.NewLine, " ")}");
                    break;
                case ListView list:
                    lines.AddRange(ListLines(list));
                    break;
                case Image:
                    break;
                case Layout<View> layout when layout is Grid || (layout is StackLayout stack && stack.Orientation == StackOrientation.Horizontal):
                    var parts = layout.Children.Select(Lines).Where(l => l.Count > 0).ToList();
                    if (parts.All(p => p.Count == 1))
                        lines.Add(string.Join("  ", parts.Select(p => p[0].Trim())));
                    else
                        lines.AddRange(parts.SelectMany(p => p));
                    break;
                default:
                    foreach (var child in Children(element))
                        lines.AddRange(Lines(child));
                    break;
            }
            return lines;
        }

        private IEnumerable<string> ListLines(ListView list)
        {
            var state = mLists.GetOrCreateValue(list);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int count = cells.Count;
            int shown = Math.Min(state.Shown, count);
            var lines = new List<string>();
            for (int i = 0; i < shown; i++)
            {
                var cell = cells[i];
                // A row that comes into view raises ItemAppearing, as on a phone.
                if (cell.BindingContext != null && state.Appeared.Add(cell.BindingContext))
                    list.SendCellAppearing(cell);
                int number = Target(new Row(list, i, cell));
                var rowLines = cell is ViewCell viewCell ? Lines(viewCell.View) : new List<string> { cell.ToString() };
                lines.Add($"[{number}] row {i + 1}: {rowLines.FirstOrDefault()}");
                lines.AddRange(rowLines.Skip(1).Select(l => "      " + l));
            }
            if (count > shown)
                lines.Add($"[{Target(list)}] ... {count - shown} more rows (scroll)");
            return lines;
        }

        /// <summary>Loads the address as the phone's web view would, with the bearer header.</summary>
        private string Load(string uri, string accessToken)
        {
            string key = uri + "|" + accessToken;
            if (!mLoaded.TryGetValue(key, out var result))
            {
                try
                {
                    using var client = new HttpClient();
                    if (!string.IsNullOrEmpty(accessToken))
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    using var response = client.GetAsync(uri).GetAwaiter().GetResult();
                    var body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    result = $"loaded: {(int)response.StatusCode} {response.StatusCode}, {response.Content.Headers.ContentType}, {body.Length} bytes";
                }
                catch (Exception ex)
                {
                    result = $"not loaded: {ex.Message}";
                }
                mLoaded[key] = result;
            }
            return result;
        }

        /// <summary>Carries out one command on the targets of the last render.</summary>
        public void Execute(string line, PhoneHost host)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            string command = words[0].ToLowerInvariant();
            var shell = Application.Current.MainPage as MasterDetailPage;
            switch (command)
            {
                case "menu":
                    if (shell != null)
                        shell.IsPresented = !shell.IsPresented;
                    return;
                case "back":
                    Back(host);
                    return;
                case "quit":
                    host.RequestQuit();
                    return;
            }

            if (words.Length < 2 || !int.TryParse(words[1], out int n) || n < 1 || n > mTargets.Count)
                throw new ArgumentException($"No such number. {Help}");
            object target = mTargets[n - 1];
            string argument = words.Length > 2 ? words[2] : string.Empty;
            switch (command, target)
            {
                case ("tap", Button button):
                    ((IButtonController)button).SendClicked();
                    break;
                case ("tap", Label label):
                    // Every TapGestureRecognizer on the label fires on one tap, whatever its
                    // NumberOfTapsRequired. On a device, a recognizer that needs two taps waits
                    // for a double tap.
                    foreach (var tap in label.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(label);
                    break;
                case ("tap", Row row):
                    row.List.NotifyRowTapped(row.Index, row.Cell);
                    break;
                case ("type", Entry entry):
                    // The whole text replaces the entry's text in one assignment, so TextChanged
                    // is raised once with the final value. Typing on a device raises it once per
                    // keystroke.
                    entry.Text = argument;
                    break;
                case ("pick", Picker picker):
                    picker.SelectedIndex = int.Parse(argument);
                    break;
                case ("date", DatePicker datePicker):
                    datePicker.Date = DateTime.ParseExact(argument, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case ("scroll", ListView list):
                    mLists.GetOrCreateValue(list).Shown += RowsPerScroll;
                    break;
                case ("scroll", Row row):
                    mLists.GetOrCreateValue(row.List).Shown += RowsPerScroll;
                    break;
                default:
                    throw new ArgumentException($"Cannot {command} [{n}]. {Help}");
            }
        }

        /// <summary>The phone's back button: the top modal page first, then the shell.</summary>
        private static async void Back(PhoneHost host)
        {
            var main = Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    await main.Navigation.PopModalAsync();
            }
            else if (!main.SendBackButtonPressed())
            {
                host.RequestQuit();
            }
        }
    }
}
