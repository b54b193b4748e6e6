// Stand-in for the phone's screen and finger, as text. It prints the page on top (Application.Current.MainPage, its
// navigation and modal stacks, an open alert/action sheet/prompt, an open popup of the page) as an indented list of
// what a person sees, each control numbered, and reads commands from standard input (or a file):
// tap N|TEXT, type N TEXT, toggle N, slide N VALUE, pick N ITEM, answer TEXT, back, wait SECONDS, show, lights (what the simulated lights keep), quit.
// It is the phone's main thread: what the app hands to Device.BeginInvokeOnMainThread runs here, between commands.
// A control is named by its number, its text or its AutomationId (#id); a view with a tap gesture or an Android touch
// effect is tapped through it (the touch effect gets Down and Up on its native view).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Screen
{
    public sealed class PhoneScreen
    {
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue;
            public MainThreadContext(BlockingCollection<Action> queue) { _queue = queue; }
            public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        private sealed class Dialog
        {
            public DialogRequest Request;
            public TaskCompletionSource<string> Answer;
        }

        // One numbered thing on the screen and what the finger does to it.
        private sealed class Control
        {
            public string Text;
            public string Id;
            public Element Element;
            public object Item;
            public View Owner;
        }

        private readonly TextReader _input;
        private readonly TextWriter _output;
        private readonly BlockingCollection<Action> _callbacks = new BlockingCollection<Action>();
        private readonly List<Dialog> _dialogs = new List<Dialog>();
        private List<Control> _controls = new List<Control>();
        private Page _page; // the page shown

        public PhoneScreen(TextReader input, TextWriter output)
        {
            _input = input;
            _output = output;
        }

        // Runs the phone until `quit` or the end of the input: first `start` on the main thread, then the commands.
        public void Run(Action start)
        {
            var context = new MainThreadContext(_callbacks);
            SynchronizationContext.SetSynchronizationContext(context);
            Device.MainThread = context;
            Dialogs.Handler = Ask;
            Dialogs.Closer = request => { lock (_dialogs) _dialogs.RemoveAll(d => d.Request == request); };
            var reader = new Thread(ReadCommands) { IsBackground = true, Name = "stdin" };
            reader.Start();
            Execute(start);
            Pump(TimeSpan.FromMilliseconds(200));
            _output.Write(Render());
            var queues = new[] { _callbacks, _commandActions };
            while (true)
            {
                BlockingCollection<Action>.TakeFromAny(queues, out Action next);
                if (next == _quit)
                    return;
                Execute(next);
            }
        }

        private readonly BlockingCollection<Action> _commandActions = new BlockingCollection<Action>();
        private readonly Action _quit = () => { };

        private void ReadCommands()
        {
            string line;
            while ((line = _input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                var command = line;
                var done = new ManualResetEventSlim();
                _commandActions.Add(() => { try { Command(command); } finally { done.Set(); } });
                done.Wait();
            }
            _commandActions.Add(_quit);
        }

        private void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                _output.WriteLine("! " + e.GetType().Name + ": " + e.Message);
                Console.Error.WriteLine(e);
            }
        }

        // Runs what the app posted to the main thread for a while.
        private void Pump(TimeSpan time)
        {
            var until = DateTime.UtcNow + time;
            while (true)
            {
                var left = until - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return;
                if (_callbacks.TryTake(out var callback, left))
                    Execute(callback);
            }
        }

        private Task<string> Ask(DialogRequest request)
        {
            var dialog = new Dialog { Request = request, Answer = new TaskCompletionSource<string>() };
            lock (_dialogs)
                _dialogs.Add(dialog);
            return dialog.Answer.Task;
        }

        private Dialog TopDialog
        {
            get { lock (_dialogs) return _dialogs.LastOrDefault(); }
        }

        private void Command(string line)
        {
            _output.WriteLine("> " + line);
            var parts = line.Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "tap": Tap(rest); break;
                case "type": WithArgument(rest, (c, text) => TypeInto(c, text)); break;
                case "toggle": Toggle(Find(rest)); break;
                case "slide": WithArgument(rest, (c, v) => Slide(c, v)); break;
                case "pick": WithArgument(rest, (c, item) => Pick(c, item)); break;
                case "answer": AnswerDialog(rest); break;
                case "back": Back(); break;
                case "wait": Pump(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); break;
                case "show": break;
                case "press": Press(Find(rest)); break;
                case "drag": Drag(rest); break;
                case "release": Held(Android.Views.MotionEventActions.Up); _held = null; break;
                case "lights": // the room: what each simulated light behind a connected bridge keeps (its sets and the parameters it received)
                    foreach (var light in SimDevice.SimWorld.Current.Bridges.Where(b => b.IsConnected).SelectMany(b => b.Lights))
                    {
                        _output.WriteLine($"  light {light.Uuid:X8} sets {string.Join(",", light.SetAddress)}: " + string.Join(" ", light.Params.OrderBy(p => p.Key).Select(p => $"s{p.Key}={p.Value}")));
                        foreach (var (id, l) in light.LayerTable) // its layers: brightness, start, length, speed, direction, loop, edge, edge fade, repeat, pre/post delay, fx and its 4 parameters; colours
                            _output.WriteLine($"    layer {id}: " + string.Join(" ", l.Take(16)) + " colours " + string.Join(" ", Enumerable.Range(0, Math.Min((int)l[16], 8)).Select(i => Convert.ToHexString(l, 17 + 3 * i, 3))));
                    }
                    return;
                case "button": // the user's hand in the room: presses the ON/OFF button of a simulated light (uuid in hex or name)
                    var (bridge, pressed) = SimDevice.SimWorld.Current.Bridges.SelectMany(b => b.Lights.Select(l => (b, l))).First(p => $"{p.l.Uuid:X8}".Equals(rest.PadLeft(8, '0'), StringComparison.OrdinalIgnoreCase) || p.l.Name == rest);
                    _output.WriteLine($"  light {pressed.Uuid:X8} " + (bridge.Press(pressed) ? $"pressed: set {pressed.SetAddress[0]} at {pressed.SetPos[0]} of {pressed.SetSize[0]}" : "is not waiting for a press"));
                    return;
                default: throw new ArgumentException("commands: tap N|TEXT, type N TEXT, toggle N, slide N VALUE, pick N ITEM, answer TEXT, back, wait SECONDS, show, lights, press N, drag DX DY, release, quit");
            }
            Pump(TimeSpan.FromMilliseconds(100));
            _output.Write(Render());
        }

        private void WithArgument(string rest, Action<Control, string> act)
        {
            var parts = rest.Split(new[] { ' ' }, 2);
            act(Find(parts[0]), parts.Length > 1 ? parts[1] : "");
        }

        private Control Find(string what)
        {
            if (int.TryParse(what, out int n))
            {
                if (n < 1 || n > _controls.Count)
                    throw new ArgumentException("no control " + n);
                return _controls[n - 1];
            }
            return _controls.FirstOrDefault(c => string.Equals(c.Text, what, StringComparison.OrdinalIgnoreCase) || c.Id == what.TrimStart('#'))
                ?? _controls.FirstOrDefault(c => c.Text != null && c.Text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? _page?.Descendants().OfType<Label>().Where(l => Visible(l) && string.Equals(l.Text, what, StringComparison.OrdinalIgnoreCase)) // a text shown: a finger on its box
                    .Select(l => new Control { Element = l.Parent as Layout ?? (Element)l, Text = l.Text }).FirstOrDefault()
                ?? throw new ArgumentException("nothing named '" + what + "' on the screen");
        }

        private void Tap(string what)
        {
            var dialog = TopDialog;
            if (dialog != null)
            {
                AnswerDialog(what);
                return;
            }
            var c = Find(what);
            var centre = c.Element is View tv ? Offset(tv, null) + new Size(tv.Width / 2, tv.Height / 2) : (Point?)null; // on the screen
            if (centre != null && (ToActivity(Android.Views.MotionEventActions.Down, centre.Value) | ToActivity(Android.Views.MotionEventActions.Up, centre.Value)))
                return; // the activity kept the touch from the views
            for (var e = c.Element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled)
                    throw new ArgumentException("the view is disabled"); // a phone gives no touch to a disabled view, or one in a disabled parent
            if (c.Owner != null)
            {
                var at = Offset((View)c.Element, c.Owner);
                TouchAt(TouchView(c.Owner), at.X + ((View)c.Element).Width / 2, at.Y + ((View)c.Element).Height / 2);
                return;
            }
            switch (c.Element)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton ib: ib.SendClicked(); return;
                case Switch s: s.IsToggled = !s.IsToggled; return;
                case InputView input: input.Focus(); return;
                case Cell cell: cell.SendTapped(); return;
                case MenuItem item: item.Activate(); return;
                case ListView list:
                    list.SendItemTapped(c.Item);
                    foreach (var row in list.TemplatedItems.OfType<ViewCell>().Select(cell => cell.View).Where(r => r?.BindingContext == c.Item)) // the row's own tap gesture
                        foreach (var tap in row.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            tap.SendTapped(row);
                    return;
                case SelectableItemsView items:
                    items.SelectedItem = c.Item;
                    foreach (var row in items.ItemViews.OfType<View>().Where(r => r.BindingContext == c.Item)) // a finger on the row's own tap gesture
                        foreach (var tap in row.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            tap.SendTapped(row);
                    return;
                case View v:
                    var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    var touch = TouchView(v);
                    if (touch != null)
                    {
                        TouchAt(touch, Math.Max(v.Width, 0) / 2, Math.Max(v.Height, 0) / 2);
                    }
                    else if (taps.Count == 0)
                        throw new ArgumentException("control " + what + " cannot be tapped");
                    foreach (var tap in taps)
                        tap.SendTapped(v);
                    return;
            }
        }

        // A finger's Down and Up at a point of the view (device-independent units, converted to the native view's pixels).
        private static void TouchAt(Android.Views.View touch, double x, double y)
        {
            var density = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
            touch.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Down, (float)(x * density), (float)(y * density)));
            touch.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Up, (float)(x * density), (float)(y * density)));
        }

        // The phone's window hands each touch to the current activity first (Activity.DispatchTouchEvent, at the touch's
        // screen position in pixels); true when the activity kept it from the views.
        private static bool ToActivity(Android.Views.MotionEventActions action, Point at)
        {
            var density = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
            return Xamarin.Essentials.Platform.CurrentActivity?.DispatchTouchEvent(new Android.Views.MotionEvent(action, (float)(at.X * density), (float)(at.Y * density))) == true;
        }

        // A finger held down on a control (press N), moved by DX DY units in steps of 10 (drag DX DY), lifted (release).
        private Android.Views.View _held;
        private Point _heldAt;
        private Point? _heldOrigin; // where the touched view sits on the screen, while a finger is down

        private void Press(Control c)
        {
            var v = (View)c.Element;
            var at = c.Owner != null ? Offset(v, c.Owner) : Point.Zero;
            _held = TouchView(c.Owner ?? v);
            _heldAt = new Point(at.X + v.Width / 2, at.Y + v.Height / 2);
            _heldOrigin = Offset(c.Owner ?? v, null);
            Held(Android.Views.MotionEventActions.Down);
        }

        private void Drag(string rest)
        {
            var d = rest.Split(' ').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            var steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(d[0]), Math.Abs(d[1])) / 10));
            for (int i = 0; i < steps; i++)
            {
                _heldAt = new Point(_heldAt.X + d[0] / steps, _heldAt.Y + d[1] / steps);
                Held(Android.Views.MotionEventActions.Move);
                Pump(TimeSpan.FromMilliseconds(20));
            }
        }

        private void Held(Android.Views.MotionEventActions action)
        {
            var density = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
            var origin = _heldOrigin ?? throw new ArgumentException("no finger is down (press N first)");
            _heldOrigin = action == Android.Views.MotionEventActions.Up ? null : origin;
            if (!ToActivity(action, origin + new Size(_heldAt.X, _heldAt.Y)))
                _held?.DispatchTouchEvent(new Android.Views.MotionEvent(action, (float)(_heldAt.X * density), (float)(_heldAt.Y * density)));
        }

        // Where a view sits inside an ancestor (its laid-out place plus translation).
        private static Point Offset(View v, Element ancestor)
        {
            double x = 0, y = 0;
            for (VisualElement e = v; e != null && e != ancestor; e = e.Parent as VisualElement)
            {
                x += e.X + e.TranslationX;
                y += e.Y + e.TranslationY;
            }
            return new Point(x, y);
        }

        // Inside a view that takes touches itself (a tile grid), the innermost laid-out boxes that lie on it are what a
        // finger aims at: each is listed with what it shows (its labels and the titles its canvas draws) and tapped at its centre.
        private void AddAreas(System.Text.StringBuilder sb, View touch, int depth)
        {
            var areas = touch.Descendants().OfType<Layout>().Where(l => l.Width > 0 && l.Height > 0 && Visible(l)
                && l.LogicalChildren.Any() && !l.LogicalChildren.OfType<Layout>().Any()
                && !l.Descendants().Any(d => d is Button || d is ImageButton || d is View dv && dv.GestureRecognizers.Any()));
            foreach (var area in areas)
            {
                var at = Offset(area, touch);
                double cx = at.X + area.Width / 2, cy = at.Y + area.Height / 2;
                if (cx < 0 || cy < 0 || cx > touch.Width || cy > touch.Height)
                    continue;
                var drawn = area.Descendants().OfType<SkiaSharp.Views.Forms.SKCanvasView>().Where(Visible).SelectMany(cv => cv.GetType().GetProperties()
                    .Where(p => p.PropertyType == typeof(string) && p.DeclaringType != typeof(SkiaSharp.Views.Forms.SKCanvasView) && typeof(SkiaSharp.Views.Forms.SKCanvasView).IsAssignableFrom(p.DeclaringType))
                    .Select(p => p.GetValue(cv) as string)).Where(t => !string.IsNullOrWhiteSpace(t));
                var text = string.Join(" ", new[] { Texts(area) }.Concat(drawn).Where(t => t.Length > 0));
                _controls.Add(new Control { Element = area, Text = text, Owner = touch });
                sb.Append(' ', depth * 2).Append('[').Append(_controls.Count).Append("] tile: ").AppendLine(text.Length > 0 ? text : area.GetType().Name);
            }
        }

        private static void TypeInto(Control c, string text)
        {
            var input = c.Element as InputView ?? throw new ArgumentException("not an entry");
            input.Focus();
            input.Text = text;
            input.SendCompleted();
            input.Unfocus();
        }

        private static void Toggle(Control c)
        {
            var s = c.Element as Switch ?? throw new ArgumentException("not a switch");
            if (!s.IsEnabled)
                throw new ArgumentException("the switch is disabled"); // a phone refuses a touch on a disabled view
            s.IsToggled = !s.IsToggled;
        }

        private static void Slide(Control c, string value)
        {
            var s = c.Element as Slider ?? throw new ArgumentException("not a slider");
            if (!s.IsEnabled)
                throw new ArgumentException("the slider is disabled");
            s.Value = double.Parse(value, CultureInfo.InvariantCulture);
        }

        // A list: the row with that text is tapped; a picker-like view (ItemsSource and SelectedItem or SelectedIndex): the item is selected.
        private void Pick(Control c, string item)
        {
            var source = ItemsOf(c.Element);
            var chosen = source?.Cast<object>().FirstOrDefault(i => string.Equals(TextOf(i), item, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no item '" + item + "'");
            switch (c.Element)
            {
                case ListView list: list.SendItemTapped(chosen); return;
                default:
                    var selected = c.Element.GetType().GetProperty("SelectedItem");
                    if (selected != null)
                    {
                        selected.SetValue(c.Element, chosen);
                        return;
                    }
                    // a custom picker (SelectedIndex, and an IndexChanged action its platform view calls when the wheel stops)
                    var index = c.Element.GetType().GetProperty("SelectedIndex") ?? throw new ArgumentException("cannot pick in this control");
                    index.SetValue(c.Element, source.Cast<object>().ToList().IndexOf(chosen));
                    (c.Element.GetType().GetField("IndexChanged")?.GetValue(c.Element) as Action)?.Invoke();
                    return;
            }
        }

        private void AnswerDialog(string text)
        {
            var dialog = TopDialog ?? throw new ArgumentException("no alert is open");
            var r = dialog.Request;
            string answer;
            if (r.Kind == DialogKind.Prompt)
                answer = string.Equals(text, r.Cancel, StringComparison.OrdinalIgnoreCase) ? null : text;
            else
            {
                var choices = new[] { r.Accept, r.Cancel, r.Destruction }.Concat(r.Buttons ?? new string[0]).Where(b => b != null);
                answer = choices.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException("the alert has no button '" + text + "'");
            }
            lock (_dialogs)
                _dialogs.Remove(dialog);
            dialog.Answer.SetResult(answer);
        }

        private void Back()
        {
            var dialog = TopDialog;
            if (dialog != null)
            {
                lock (_dialogs)
                    _dialogs.Remove(dialog);
                dialog.Answer.SetResult(dialog.Request.Kind == DialogKind.ActionSheet ? dialog.Request.Cancel : null);
                return;
            }
            if (Application.Current?.SendBackButtonPressed() != true)
                _output.WriteLine("(nothing to go back to: the app goes to the background)");
        }

        // ---- what the screen shows ----

        public string Render()
        {
            _controls = new List<Control>();
            var sb = new System.Text.StringBuilder();
            var app = Application.Current;
            FitWindow(app?.MainPage);
            Page page = app?.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page is NavigationPage nav && nav.CurrentPage != null)
                page = nav.CurrentPage;
            _page = page;
            sb.AppendLine("==== screen ====");
            if (page == null)
                sb.AppendLine("(no page)");
            else
            {
                sb.AppendLine("page: " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));
                foreach (var item in page.ToolbarItems)
                    Add(sb, 1, "toolbar \"" + item.Text + "\"", item);
                var popups = page.Descendants().OfType<VisualElement>().Where(e => IsPopup(e) && Visible(e)).ToList();
                if (popups.Count > 0)
                {
                    sb.AppendLine("  (under a popup)");
                    sb.AppendLine("popup: " + popups.Last().GetType().Name);
                    WalkChildren(sb, popups.Last(), 1, skipLabels: false);
                }
                else
                    Walk(sb, page, 1);
            }
            var dialog = TopDialog;
            if (dialog != null)
            {
                var r = dialog.Request;
                sb.AppendLine(r.Kind.ToString().ToLowerInvariant() + ": " + r.Title);
                if (!string.IsNullOrEmpty(r.Message))
                    sb.AppendLine("  " + r.Message.Replace("\n", "\n  "));
                var buttons = new[] { r.Accept, r.Destruction }.Concat(r.Buttons ?? new string[0]).Concat(new[] { r.Cancel }).Where(b => b != null);
                sb.AppendLine("  answer: " + string.Join(" | ", buttons.Select(b => "\"" + b + "\"")) + (r.Kind == DialogKind.Prompt ? " or the text" : ""));
            }
            sb.AppendLine("================");
            return sb.ToString();
        }

        // The main page fills the phone's screen (in device-independent units), as the activity's window gives it.
        private static void FitWindow(Page page)
        {
            if (page == null || page.Width > 0)
                return;
            var display = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
            page.Layout(new Rect(0, 0, display.Width / display.Density, display.Height / display.Density));
        }

        // The Android view of a touch effect on the element (a platform effect listening to the native view's touches).
        private static Android.Views.View TouchView(Element e) =>
            e.Effects.Select(fx => fx is RoutingEffect r ? r.Inner : fx).OfType<PlatformEffect<Android.Views.View, Android.Views.View>>().Select(fx => fx.Control ?? fx.Container).FirstOrDefault(v => v != null);

        private static bool IsPopup(Element e)
        {
            for (var t = e.GetType(); t != null; t = t.BaseType)
                if (t.Name.EndsWith("PopupContainer", StringComparison.Ordinal))
                    return true;
            return false;
        }

        private static bool Visible(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && (!v.IsVisible || Clipped(v)))
                    return false;
            return true;
        }

        // A view wholly outside an ancestor that clips to its bounds is not seen (a carousel's pages beside the one shown).
        private static bool Clipped(VisualElement v)
        {
            for (var a = v.Parent as VisualElement; a != null && v is View view && v.Width > 0 && v.Height > 0; a = a.Parent as VisualElement)
            {
                var at = Offset(view, a);
                if (a is Layout l && l.IsClippedToBounds && a.Width > 0 && a.Height > 0 && (at.X >= a.Width || at.Y >= a.Height || at.X + v.Width <= 0 || at.Y + v.Height <= 0))
                    return true;
            }
            return false;
        }

        private void Add(System.Text.StringBuilder sb, int depth, string line, Element element, object item = null, string text = null)
        {
            string id = item == null ? element.AutomationId : null;
            _controls.Add(new Control { Element = element, Item = item, Text = text ?? line, Id = id });
            sb.Append(' ', depth * 2).Append('[').Append(_controls.Count).Append("] ").Append(line).AppendLine(string.IsNullOrEmpty(id) ? "" : " #" + id);
        }

        private void Walk(System.Text.StringBuilder sb, Element e, int depth)
        {
            if (e is VisualElement ve && (!ve.IsVisible || Clipped(ve)))
                return;
            if (e is View view && !(e is Button || e is ImageButton || e is InputView || e is Switch || e is Slider)
                && (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || TouchView(view) != null))
            {
                var texts = view is Label tl ? tl.Text ?? tl.FormattedText?.ToString() ?? "" : string.Join(" ", new[] { Texts(view) }.Concat(DrawnTitles(view)).Where(t => t.Length > 0));
                Add(sb, depth, "tap: " + (texts.Length > 0 ? texts : view is Image img ? "image " + img.Source : view.GetType().Name), view, null, texts);
                WalkChildren(sb, e, depth + 1, skipLabels: true);
                AddAreas(sb, view, depth + 1);
                return;
            }
            string indent = new string(' ', depth * 2);
            switch (e)
            {
                case Label l:
                    var text = l.Text ?? l.FormattedText?.ToString();
                    if (!string.IsNullOrWhiteSpace(text))
                        sb.Append(indent).AppendLine(text.Replace("\n", " "));
                    return;
                case Button b:
                    Add(sb, depth, "button \"" + b.Text + "\"" + Disabled(b), b, null, b.Text);
                    return;
                case ImageButton ib:
                    Add(sb, depth, "image button " + ib.Source + Disabled(ib), ib, null, ib.Source?.ToString());
                    return;
                case Entry en:
                    Add(sb, depth, "entry \"" + en.Text + "\"" + (string.IsNullOrEmpty(en.Placeholder) ? "" : " (" + en.Placeholder + ")") + Disabled(en), en, null, en.Placeholder);
                    return;
                case Editor ed:
                    Add(sb, depth, "editor \"" + ed.Text + "\"" + Disabled(ed), ed, null, ed.Placeholder);
                    return;
                case Switch s:
                    Add(sb, depth, "switch " + (s.IsToggled ? "on" : "off") + Disabled(s), s);
                    return;
                case Slider sl:
                    Add(sb, depth, "slider " + Num(sl.Value) + " (" + Num(sl.Minimum) + ".." + Num(sl.Maximum) + ")" + Disabled(sl), sl);
                    return;
                case ProgressBar pb:
                    sb.Append(indent).AppendLine("progress " + Math.Round(pb.Progress * 100) + "%");
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning)
                        sb.Append(indent).AppendLine("(busy)");
                    return;
                case TextCell tc:
                    Add(sb, depth, "row \"" + tc.Text + "\"" + (string.IsNullOrEmpty(tc.Detail) ? "" : " " + tc.Detail), tc, null, tc.Text);
                    return;
                case ListView list:
                    sb.Append(indent).AppendLine("list:");
                    var cells = list.TemplatedItems;
                    var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    for (int i = 0; i < items.Count && i < cells.Count; i++)
                        AddRow(sb, depth + 1, list, items[i], cells[i]);
                    return;
                case ItemsView iv:
                    sb.Append(indent).AppendLine("list:");
                    var views = iv.ItemViews;
                    var its = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    for (int i = 0; i < its.Count && i < views.Count; i++)
                        AddRow(sb, depth + 1, iv, its[i], views[i] as Element);
                    return;
            }
            if (e is Element picker && !(e is Layout) && ItemsOf(e) != null && (e.GetType().GetProperty("SelectedItem") ?? e.GetType().GetProperty("SelectedIndex")) != null)
            {
                var index = e.GetType().GetProperty("SelectedIndex")?.GetValue(e) as int? ?? -1;
                var sel = e.GetType().GetProperty("SelectedItem")?.GetValue(e) ?? ItemsOf(e).Cast<object>().ElementAtOrDefault(index);
                Add(sb, depth, "picker \"" + TextOf(sel) + "\" of " + string.Join(", ", ItemsOf(e).Cast<object>().Select(TextOf)), picker);
                return;
            }
            WalkChildren(sb, e, depth, skipLabels: false);
        }

        private void WalkChildren(System.Text.StringBuilder sb, Element e, int depth, bool skipLabels)
        {
            var kids = e.LogicalChildren.Where(k => !(k is VisualElement v) || v.IsVisible).ToList();
            int inner = kids.Count > 1 && e is Layout ? depth + 1 : depth;
            foreach (var k in kids)
            {
                if (!(skipLabels && k is Label))
                    Walk(sb, k, inner);
            }
        }

        private void AddRow(System.Text.StringBuilder sb, int depth, Element list, object item, Element row)
        {
            var texts = row is TextCell tc ? tc.Text : row != null ? Texts(row) : TextOf(item);
            Add(sb, depth, "row: " + (string.IsNullOrEmpty(texts) ? TextOf(item) : texts), list, item, texts);
            if (row != null && !(row is TextCell))
                WalkChildren(sb, row, depth + 1, skipLabels: true);
        }

        private static string Texts(Element e) => string.Join(" ", e.Descendants().Where(Visible).OfType<Label>()
            .Select(l => l.Text ?? l.FormattedText?.ToString()).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Replace("\n", " ")));

        // The titles a tappable canvas (a tile) draws itself.
        private static IEnumerable<string> DrawnTitles(View v) => !(v is SkiaSharp.Views.Forms.SKCanvasView) ? Enumerable.Empty<string>() : v.GetType().GetProperties()
            .Where(p => p.PropertyType == typeof(string) && p.DeclaringType != typeof(SkiaSharp.Views.Forms.SKCanvasView) && typeof(SkiaSharp.Views.Forms.SKCanvasView).IsAssignableFrom(p.DeclaringType))
            .Select(p => p.GetValue(v) as string).Where(t => !string.IsNullOrWhiteSpace(t));

        private static IEnumerable ItemsOf(Element e)
        {
            var p = e.GetType().GetProperty("ItemsSource") ?? e.GetType().GetProperty("Items");
            return p?.GetValue(e) as IEnumerable;
        }

        private static string TextOf(object item)
        {
            if (item == null)
                return "";
            var p = item.GetType().GetProperty("Name") ?? item.GetType().GetProperty("Text") ?? item.GetType().GetProperty("Title");
            return p?.GetValue(item)?.ToString() ?? item.ToString();
        }

        private static string Disabled(VisualElement v) => v.IsEnabled ? "" : " (disabled)";

        private static string Num(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
