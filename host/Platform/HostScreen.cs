// Stand-in for Android's screen and the user's finger on it: the renderers mark each page and popup shown as on screen
// (IsPlatformEnabled), the screen shows the current page or the top popup (here as numbered lines of text, `screen`), a
// finger taps and types on its views (`tap N`, `type N TEXT`), the device's back button (`back`, as MainActivity hands it
// to the popups first), and the app's alerts and action sheets are shown (printed) and answered (the next line typed: a
// button's text). HostGestures.cs holds what the left-out renderers deliver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using BatMobile.SDK.Controls.Buttons;
using BatMobile.Skeleton.Framework;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace BatMobile.Host.Platform
{
    /// <summary>One line of the screen: a view that shows a text or takes a tap or typing.</summary>
    public sealed class ScreenLine
    {
        public int Number { get; internal set; }
        public int Depth { get; internal set; }
        public string Kind { get; internal set; }
        public string Text { get; internal set; }
        /// <summary>The view (or toolbar item, list cell) the line shows.</summary>
        public object View { get; internal set; }
        /// <summary>What the view shows besides its text: a placeholder, a state (checked, disabled).</summary>
        public string Note { get; internal set; }
        internal Action Tap;

        public override string ToString() => $"{Number}. {new string(' ', 2 * Depth)}{Kind}{(Text == null ? "" : $" \"{Text}\"")}{Note}";
    }

    public static partial class HostScreen
    {
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private static readonly List<Question> Questions = new List<Question>();
        private static TextWriter _output = TextWriter.Null;
        private static Application _app;

        /// <summary>Raised when the app asks the user (an AlertArguments, an ActionSheetArguments, or a pick's kind), once printed.</summary>
        public static event Action<object> Asked;

        /// <summary>Whether the app waits for the user's answer.</summary>
        public static bool IsAsking => Questions.Count > 0;

        /// <summary>
        /// Shows the app on this screen: the pages and popups that appear are marked on screen, so that their alerts are
        /// sent, and each alert or action sheet is printed on <paramref name="output"/> and waits for its answer.
        /// </summary>
        public static void Show(Application app, TextWriter output)
        {
            _app = app;
            _output = output;
            app.PageAppearing += (s, page) =>
            {
                page.IsPlatformEnabled = true;
                HookScrolls(page);
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(app, Page.AlertSignalName, (p, a) => Ask(a,
                $"alert: \"{a.Title}\" \"{a.Message}\"" + string.Concat(new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => $" [{b}]")),
                line =>
                {
                    bool accepted = line != "" && Same(line, a.Accept);
                    if (line != "" && !accepted && !Same(line, a.Cancel))
                        return false;
                    a.SetResult(accepted);
                    return true;
                }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(app, Page.ActionSheetSignalName, (p, a) =>
            {
                var buttons = new[] { a.Cancel, a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
                Ask(a, $"sheet: \"{a.Title}\"" + string.Concat(buttons.Select(b => $" [{b}]")), line =>
                {
                    string button = line == "" ? null : buttons.FirstOrDefault(b => Same(line, b));
                    if (line != "" && button == null)
                        return false;
                    a.SetResult(button);
                    return true;
                });
            });
        }

        private static bool Same(string line, string button) => button != null && string.Equals(line.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase);

        private sealed class Question
        {
            public string Prompt;
            public bool Printed;
            public Func<string, bool> Answer;
        }

        /// <summary>Prints what the app asks (once the questions before it are answered) and keeps it until the user answers (<see cref="Answer"/>).</summary>
        internal static void Ask(object arguments, string prompt, Func<string, bool> answer)
        {
            Questions.Add(new Question { Prompt = prompt, Answer = answer });
            PrintNext();
            Asked?.Invoke(arguments);
        }

        private static void PrintNext()
        {
            var next = Questions.FirstOrDefault();
            if (next != null && !next.Printed)
            {
                next.Printed = true;
                _output.WriteLine(next.Prompt);
            }
        }

        /// <summary>
        /// Answers what the app asks with the text of a button (an empty line dismisses an alert or sheet); an answer that
        /// is no button's prints the question again. False when nothing was answered.
        /// </summary>
        public static bool Answer(string line)
        {
            var question = Questions.FirstOrDefault();
            if (question == null)
                return false;
            // Taken off before the app goes on with the answer, which may ask again.
            Questions.RemoveAt(0);
            if (!question.Answer(line ?? ""))
            {
                Questions.Insert(0, question);
                _output.WriteLine(question.Prompt);
                return false;
            }
            PrintNext();
            return true;
        }

        /// <summary>
        /// Runs one line that the user typed: the answer to what the app asks, or a command (screen, tap N or tap TEXT,
        /// type N TEXT, back, and the gestures of HostGestures.cs).
        /// </summary>
        public static void Execute(string line)
        {
            try
            {
                if (IsAsking)
                {
                    Answer(line);
                    return;
                }
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int N(int i) => int.Parse(words[i], CultureInfo.InvariantCulture);
                double D(int i) => double.Parse(words[i], CultureInfo.InvariantCulture);
                switch (words.FirstOrDefault())
                {
                    case null:
                        return;
                    case "screen":
                        Print();
                        return;
                    case "tap" when words.Length == 2 && int.TryParse(words[1], out _):
                        Tap(N(1));
                        return;
                    case "tap" when words.Length >= 2 && !int.TryParse(words[1], out _):
                        Tap(Find(line.Trim().Substring(4).Trim(), tappable: true));
                        return;
                    case "tap" when words.Length == 4:
                        TapAt(N(1), D(2), D(3));
                        return;
                    case "hold" when words.Length == 2 || words.Length == 4:
                        Hold(N(1), words.Length == 4 ? D(2) : (double?)null, words.Length == 4 ? D(3) : (double?)null);
                        return;
                    case "type" when words.Length >= 2:
                        Type(N(1), line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? "");
                        return;
                    case "back" when words.Length == 1:
                        Back();
                        return;
                    case "drag" when words.Length == 3 || words.Length == 5:
                        Drag(N(1), N(2), words.Length == 5 ? D(3) : 0, words.Length == 5 ? D(4) : 0);
                        return;
                    case "draw" when words.Length >= 4:
                        Draw(N(1), Points(words.Skip(2).ToArray()));
                        return;
                    case "swipe" when words.Length == 3:
                        Swipe(N(1), words[2]);
                        return;
                    case "web" when words.Length >= 3:
                        Web(N(1), line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)[2]);
                        return;
                    case "scan" when words.Length >= 2:
                        Scan(line.Trim().Substring(5).Trim());
                        return;
                    default:
                        _output.WriteLine("commands: screen | tap N [X Y] | tap TEXT | hold N [X Y] | type N TEXT | back | drag N M [X Y] | draw N X Y [X Y ...] | swipe N left|right|up|down | scan TEXT | web N DATA");
                        return;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                _output.WriteLine($"error: {e.Message}");
            }
        }

        /// <summary>
        /// The device's back button, as MainActivity.OnBackPressed hands it on: to the top popup, else to what Forms'
        /// activity does (the top modal page's or the main page's back button; unhandled, Android closes the activity).
        /// </summary>
        public static void Back() => Rg.Plugins.Popup.Popup.SendBackPressed(() =>
        {
            var root = _app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? _app?.MainPage;
            if (root?.SendBackButtonPressed() != true)
                _output.WriteLine("back: nothing to go back to (Android closes the app's screen)");
        });

        /// <summary>Prints the current page's (or top popup's) lines.</summary>
        public static void Print()
        {
            var page = CurrentPage();
            _output.WriteLine($"screen: {page?.GetType().Name} \"{page?.Title}\"");
            foreach (var line in Lines())
                _output.WriteLine(line);
        }

        /// <summary>The page on screen: the top popup, else the top modal page, else the main page's current page.</summary>
        public static Page CurrentPage()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
                return popup;
            Page page = _app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? _app?.MainPage;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage nav when nav.CurrentPage != null:
                        page = nav.CurrentPage;
                        continue;
                    case TabbedPage tabs when tabs.CurrentPage != null:
                        page = tabs.CurrentPage;
                        continue;
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        continue;
                    default:
                        return page;
                }
            }
        }

        /// <summary>
        /// The lines of the current page or top popup, numbered from 1: its toolbar items (PageSkeleton's primary and
        /// secondary items, the page's ToolbarItems), then each visible view that shows a text or takes a tap or typing, in
        /// the visual tree's order; a list's rows and a tappable view show the texts of what they hold.
        /// </summary>
        public static IReadOnlyList<ScreenLine> Lines()
        {
            var lines = new List<ScreenLine>();
            var page = CurrentPage();
            if (page is PageSkeleton skeleton)
            {
                // The bar's items, as lines of their own (the bar's glyph buttons are not listed again), and its overflow's.
                foreach (var item in (skeleton.StandaloneItemsVisible ? skeleton.ToolbarStandaloneItems : skeleton.ToolBarItemsPrimary).Where(i => i.IsVisible))
                    Add(lines, 0, "tool", ItemText(item), item, () => Run(item.IsEnabled, item.Command, item.CommandParameter), Disabled(item));
                foreach (var item in skeleton.ToolBarItemsSecondary.Where(i => i.IsVisible && !skeleton.StandaloneItemsVisible))
                    Add(lines, 0, "menu", ItemText(item), item, () => Run(item.IsEnabled, item.Command, item.CommandParameter), Disabled(item));
            }
            if (page != null)
            {
                foreach (var item in page.ToolbarItems)
                    Add(lines, 0, "tool", item.Text, item, () => ((IMenuItemController)item).Activate());
                Walk(lines, page, 0, false);
            }
            for (int i = 0; i < lines.Count; i++)
                lines[i].Number = i + 1;
            return lines;
        }

        /// <summary>
        /// The number of the first line (of <paramref name="kind"/>; <paramref name="tappable"/>: no drop target) whose text
        /// is <paramref name="text"/>, else of the first that holds it.
        /// </summary>
        public static int Find(string text, string kind = null, bool tappable = false)
        {
            var lines = Lines().Where(l => (kind == null || l.Kind == kind) && !(tappable && l.Kind == "drop")).ToList();
            var line = lines.FirstOrDefault(l => l.Text == text) ?? lines.FirstOrDefault(l => (l.Text ?? "").Contains(text));
            if (line == null)
                throw new ArgumentException($"no line shows \"{text}\"");
            return line.Number;
        }

        /// <summary>What a finger's tap on line <paramref name="number"/> does.</summary>
        public static void Tap(int number) => Line(number).Tap();

        /// <summary>Types <paramref name="text"/> in the entry, editor or other input of line <paramref name="number"/>, and completes it as the Enter key does.</summary>
        public static void Type(int number, string text)
        {
            var view = Line(number).View as VisualElement;
            switch (view)
            {
                case Entry entry:
                    Focus(entry, true);
                    entry.Text = text;
                    Focus(entry, false);
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    Focus(editor, true);
                    editor.Text = text;
                    Focus(editor, false);
                    editor.SendCompleted();
                    break;
                case BatMobile.SDK.Controls.ExtendedWebView web:
                    // The app's HTML editor (Resources/HtmlEditor.html) reports each change of its text so.
                    web.InvokeAction(new Newtonsoft.Json.Linq.JObject { ["event"] = "validate", ["data"] = text }.ToString());
                    break;
                case SearchBar search:
                    search.Text = text;
                    search.OnSearchButtonPressed();
                    break;
                case Picker picker:
                    int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => Same(text, i)));
                    if (index < 0)
                        throw new ArgumentException($"choose one of: {string.Join(" | ", picker.Items)}");
                    picker.SelectedIndex = index;
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(text, CultureInfo.CurrentCulture);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(text, CultureInfo.CurrentCulture);
                    break;
                case Slider slider:
                    slider.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case Stepper stepper:
                    stepper.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException($"line {number} takes no typing");
            }
        }

        private static ScreenLine Line(int number)
        {
            var lines = Lines();
            if (number < 1 || number > lines.Count)
                throw new ArgumentException($"no line {number} (the screen has {lines.Count})");
            return lines[number - 1];
        }

        private static void Focus(VisualElement view, bool focused) => ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        private static void Run(bool enabled, System.Windows.Input.ICommand command, object parameter)
        {
            if (enabled && command?.CanExecute(parameter) == true)
                command.Execute(parameter);
        }

        /// <summary>A bar item's glyph, as the bar shows it, and its description, as the overflow menu shows it.</summary>
        private static string ItemText(SkeletonToolBarItem item) => Shown(item.Text + " " + item.Description);

        /// <summary>A text as a line shows it: on one line, icon glyphs (private use characters) as their code.</summary>
        private static string Shown(string text) =>
            string.Concat((text ?? "").Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"<{(int)c:x}>" : c == '\n' || c == '\r' ? " " : c.ToString())).Trim();

        /// <summary>A label's text as the platform shows it: an HTML text (TextType Html) without its tags, its entities decoded.</summary>
        private static string LabelText(Label label) => label.FormattedText?.ToString() ?? (label.TextType == TextType.Html && label.Text != null
            ? WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(label.Text, @"<(br|/?(p|div|li|h\d))\b[^>]*>", " "), "<[^>]*>", "")) : label.Text);

        private static void Add(List<ScreenLine> lines, int depth, string kind, string text, object view, Action tap, string note = "") =>
            lines.Add(new ScreenLine { Depth = depth, Kind = kind, Text = text, View = view, Tap = tap, Note = note });

        private static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>A tap's gesture: the view's tap recognizer, else its nearest ancestor's.</summary>
        private static void TapGesture(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View view && Tappable(view))
                {
                    if (view.IsEnabled)
                        view.GestureRecognizers.OfType<TapGestureRecognizer>().OrderBy(g => g.NumberOfTapsRequired).First().SendTapped(view);
                    return;
                }
            }
        }

        /// <summary>The texts that a view shows, itself and within, joined.</summary>
        private static string Texts(Element element)
        {
            var texts = new List<string>();
            var images = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                    return;
                if (e is Image image && image.Source is FileImageSource file)
                    images.Add(file.File);
                string text = e is Label label ? LabelText(label) : e is Button button ? button.Text : e is InputView input ? (input as Entry)?.Text ?? (input as Editor)?.Text : e is TextCell cell ? cell.Text + " " + cell.Detail : null;
                if (!string.IsNullOrWhiteSpace(text))
                    texts.Add(Shown(text));
                foreach (var child in Children(e))
                    Collect(child);
            }
            Collect(element);
            // A view that shows no text but images (a flag) is told by its images' names.
            return string.Join(" | ", texts.Count > 0 ? texts : images);
        }

        private static IEnumerable<Element> Children(Element element)
        {
            if (element is ViewCell cell)
                return cell.View == null ? Enumerable.Empty<Element>() : new[] { cell.View };
            if (element is ListView || element is ItemsView)
                return Enumerable.Empty<Element>();
            return ((IElementController)element).LogicalChildren.ToList();
        }

        private static void Walk(List<ScreenLine> lines, Element element, int depth, bool absorbed)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is VisualElement target && DroppableEffect.GetDropCommand(target) != null)
                Add(lines, depth, "drop", Texts(target), target, () => TapGesture(target), " (drag N M X Y)");
            switch (element)
            {
                case DocumentView plan:
                    Add(lines, depth, "plan", $"{plan.DocumentSize.Width:0.##}x{plan.DocumentSize.Height:0.##}", plan, () => TapGesture(plan), " (tap N X Y, hold N X Y)");
                    return;
                case SKCanvasView canvas:
                    Add(lines, depth, "canvas", $"{canvas.CanvasSize.Width}x{canvas.CanvasSize.Height}", canvas, () => TapGesture(canvas), " (tap N X Y, draw N X Y X Y ...)");
                    return;
                case ZXingScannerView scanner:
                    Add(lines, depth, "scanner", null, scanner, () => { }, scanner.IsScanning ? " [scanning] (scan TEXT)" : " [off]");
                    return;
                case ExtendedButton pin:
                    // Its renderer's click: the button's tapped action; a view within that takes a tap (a menu) takes it first.
                    Add(lines, depth, "button", Texts(pin), pin, () => { if (pin.IsEnabled) _ = pin.OnTappedAction(); }, (pin.IsDraggable ? " (draggable)" : "") + Disabled(pin));
                    WalkChildren(lines, pin, depth + 1, true);
                    return;
                case DraggableView draggable:
                    // Its renderer's click: the click container's click command.
                    Add(lines, depth, "tap", Texts(draggable), draggable, () => Run(true, DraggableView.GetClickCommand(draggable.ClickContainer.Content), DraggableView.GetClickCommandParameter(draggable.ClickContainer.Content)), draggable.IsDraggable ? " (draggable)" : "");
                    WalkChildren(lines, draggable, depth + 1, true);
                    return;
                case Button button:
                    Add(lines, depth, "button", Shown(button.Text), button, () => { if (button.IsEnabled) button.SendClicked(); }, Disabled(button));
                    return;
                case ImageButton image:
                    Add(lines, depth, "button", image.AutomationId ?? (image.Source as FileImageSource)?.File ?? "", image, () => { if (image.IsEnabled) image.SendClicked(); }, Disabled(image));
                    return;
                case Entry entry:
                    Add(lines, depth, "entry", entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : Shown(entry.Text), entry, () => TapGesture(entry), Placeholder(entry.Placeholder) + Disabled(entry));
                    return;
                case Editor editor:
                    Add(lines, depth, "editor", Shown(editor.Text), editor, () => TapGesture(editor), Placeholder(editor.Placeholder) + Disabled(editor));
                    return;
                case BatMobile.SDK.Controls.ExtendedWebView web:
                    Add(lines, depth, "web", (web.Source as UrlWebViewSource)?.Url, web, () => { }, " (web N DATA, type N TEXT)");
                    return;
                case SearchBar search:
                    Add(lines, depth, "search", Shown(search.Text), search, () => { }, Placeholder(search.Placeholder));
                    return;
                case CheckBox check:
                    // An input-transparent box takes no finger: the tap goes to the view that holds it.
                    Add(lines, depth, "checkbox", null, check, () => { if (check.InputTransparent) TapGesture(check); else if (check.IsEnabled) check.IsChecked = !check.IsChecked; }, (check.IsChecked ? " [x]" : " [ ]") + Disabled(check));
                    return;
                case Switch toggle:
                    Add(lines, depth, "switch", null, toggle, () => { if (toggle.IsEnabled) toggle.IsToggled = !toggle.IsToggled; }, (toggle.IsToggled ? " [on]" : " [off]") + Disabled(toggle));
                    return;
                case RadioButton radio:
                    Add(lines, depth, "radio", Shown(radio.Content?.ToString()), radio, () => { if (radio.IsEnabled) radio.IsChecked = true; }, radio.IsChecked ? " (o)" : " ( )");
                    return;
                case Picker picker:
                    Add(lines, depth, "picker", Shown(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : ""), picker, () => picker.Focus(), Placeholder(picker.Title));
                    return;
                case DatePicker date:
                    Add(lines, depth, "date", date.Date.ToString("d", CultureInfo.CurrentCulture), date, () => date.Focus());
                    return;
                case TimePicker time:
                    Add(lines, depth, "time", time.Time.ToString(), time, () => time.Focus());
                    return;
                case Slider slider:
                    Add(lines, depth, "slider", slider.Value.ToString(CultureInfo.InvariantCulture), slider, () => { });
                    return;
                case Stepper stepper:
                    Add(lines, depth, "stepper", stepper.Value.ToString(CultureInfo.InvariantCulture), stepper, () => { });
                    return;
                case ListView list:
                    WalkListView(lines, list, depth);
                    return;
                case ItemsView items:
                    WalkItemsView(lines, items, depth);
                    return;
                case View view when Tappable(view):
                    Add(lines, depth, "tap", Texts(view), view, () => TapGesture(view), Picked(view));
                    WalkChildren(lines, view, depth + 1, true);
                    return;
                case Label label:
                    string text = Shown(LabelText(label));
                    if (!absorbed && text != "")
                        Add(lines, depth, "label", text, label, () => TapGesture(label));
                    return;
            }
            if (element is Layout<View> bar && BindableLayout.GetItemsSource(bar) is IEnumerable<SkeletonToolBarItem>)
                return;
            if (element is Layout<View> layout && (BindableLayout.GetItemsSource(layout) != null || layout.Parent is ScrollView scroll && scroll.GetType().Name == "ItemsControl"))
            {
                foreach (var child in layout.Children.Where(c => c.IsVisible))
                    if (child is Button)
                        Walk(lines, child, depth, absorbed); // an item that is a button alone (the state buttons) is that button
                    else
                        AddRow(lines, depth, child, () => TapGesture(child));
                return;
            }
            WalkChildren(lines, element, depth, absorbed);
        }

        private static void WalkChildren(List<ScreenLine> lines, Element element, int depth, bool absorbed)
        {
            foreach (var child in Children(element))
                Walk(lines, child, depth, absorbed);
        }

        /// <summary>
        /// A list's row (or group header: <paramref name="kind"/>): the texts it shows, and the views within that take a tap
        /// or typing. A row whose whole content takes the tap (a tile) is that view's tap, as the view takes the finger
        /// first; else <paramref name="tap"/>.
        /// </summary>
        private static void AddRow(List<ScreenLine> lines, int depth, Element row, Action tap, string kind = "row")
        {
            string text = Texts(row);
            var tile = Views(row).OfType<View>().FirstOrDefault(v => v.IsVisible && Tappable(v) && Texts(v) == text);
            Add(lines, depth, kind, text, row, tile == null ? tap : () => TapGesture(tile), Picked(row));
            int first = lines.Count;
            WalkChildren(lines, row, depth + 1, true);
            Drop(lines, first, tile);
        }

        /// <summary>Takes off the lines from <paramref name="first"/> on that show <paramref name="view"/>.</summary>
        private static void Drop(List<ScreenLine> lines, int first, object view)
        {
            for (int i = lines.Count - 1; i >= first; i--)
                if (view != null && lines[i].View == view)
                    lines.RemoveAt(i);
        }

        private static string Placeholder(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : $" ({Shown(placeholder)})";

        /// <summary>A selector's tile shows whether its item is picked, as the tile's colours do on a phone.</summary>
        private static string Picked(Element view) => view.BindingContext is BatMobile.SDK.Controls.SelectorItem { IsSelected: true } ? " [selected]" : "";

        private static string Disabled(VisualElement view) => view.IsEnabled ? "" : " (disabled)";

        /// <summary>A ListView's rows: its cells, as the platform's list shows them; a tap on a row is the list's row tap.</summary>
        private static void WalkListView(List<ScreenLine> lines, ListView list, int depth)
        {
            ITemplatedItemsList<Cell> templated = list.TemplatedItems;
            void Row(Cell cell, Action tap) => AddRow(lines, depth, cell, tap);
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    if (group.HeaderContent != null)
                        AddRow(lines, depth, group.HeaderContent, () => { }, "group");
                    for (int i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        var cell = group[i];
                        Row(cell, () => list.NotifyRowTapped(gi, ii, cell));
                    }
                }
                return;
            }
            for (int i = 0; i < templated.Count; i++)
            {
                int index = i;
                var cell = templated[i];
                Row(cell, () => list.NotifyRowTapped(index, cell));
            }
        }

        /// <summary>
        /// A CollectionView's (or CarouselView's) items, each shown by its template as the platform's list builds it; a tap
        /// on an item is its tap gesture, else it selects the item.
        /// </summary>
        private static void WalkItemsView(List<ScreenLine> lines, ItemsView items, int depth)
        {
            var realized = Realized.GetOrCreateValue(items);
            var source = (items.ItemsSource ?? Enumerable.Empty<object>()).Cast<object>().ToList();
            if (items is GroupableItemsView groupable && groupable.IsGrouped)
                source = source.SelectMany(g => (g as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()).ToList();
            foreach (var gone in realized.Keys.Where(k => !source.Contains(k)).ToList())
            {
                items.RemoveLogicalChild(realized[gone]);
                realized.Remove(gone);
            }
            if (source.Count == 0 && items.EmptyView is string empty)
                Add(lines, depth, "label", Shown(empty), items, () => { });
            foreach (var item in source.Where(i => i != null))
            {
                if (!realized.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                    realized[item] = view;
                }
                if (!view.IsVisible)
                    continue;
                AddRow(lines, depth, view, () =>
                {
                    if (items is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = item;
                    else if (items is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple)
                    {
                        if (multiple.SelectedItems.Contains(item))
                            multiple.SelectedItems.Remove(item);
                        else
                            multiple.SelectedItems.Add(item);
                    }
                });
            }
        }
    }
}
