// Stand-in for Xamarin.Forms pages: Page, ContentPage, NavigationPage, ToolbarItem, INavigation with navigation and modal
// stacks, Application (Current, MainPage, start/sleep/resume), and the dialogs, which go to one hook the screen answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
    }

    public enum DialogKind { Alert, ActionSheet, Prompt }

    // One request to the person at the screen; the answer is the text of the chosen button, the typed text, or null for cancel.
    public sealed class DialogRequest
    {
        public DialogKind Kind { get; set; }
        public Page Page { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Accept { get; set; }
        public string Cancel { get; set; }
        public string Destruction { get; set; }
        public string[] Buttons { get; set; } = new string[0];
        public string Placeholder { get; set; }
        public string InitialValue { get; set; }
        public int MaxLength { get; set; } = -1;
        public Keyboard Keyboard { get; set; }
    }

    public static class Dialogs
    {
        // Set by the screen; without it every dialog is answered with cancel (the cancel button of an action sheet).
        public static Func<DialogRequest, Task<string>> Handler { get; set; }

        // Set by the screen: takes a dialog off it (a native dialog that the app dismissed).
        public static Action<DialogRequest> Closer { get; set; }

        internal static void Close(DialogRequest request) => Closer?.Invoke(request);

        internal static Task<string> Ask(DialogRequest request) =>
            Handler != null ? Handler(request) : Task.FromResult(request.Kind == DialogKind.ActionSheet ? request.Cancel : null);
    }

    public class MenuItem : Element
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public ImageSource IconImageSource { get; set; }
        public event EventHandler Clicked;

        public void Activate()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) != false)
                Command?.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem
    {
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness),
            propertyChanged: (b, o, n) => ((Page)b).ArrangeChildren());
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

        public PlatformConfiguration.IPlatformElementConfiguration<T, Page> On<T>() where T : PlatformConfiguration.IConfigPlatform
            => new PlatformConfiguration.PlatformConfiguration<T, Page>(this);
        public bool IsAppeared { get; private set; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public void SendAppearing()
        {
            if (IsAppeared)
                return;
            IsAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            AppearChildren(true);
        }

        public void SendDisappearing()
        {
            if (!IsAppeared)
                return;
            IsAppeared = false;
            AppearChildren(false);
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void AppearChildren(bool appearing) { }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        // The screen's back key: the page may handle it; otherwise the navigation pops.
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal override void ArrangeCore()
        {
            if (Width < 0 || Height < 0)
                return;
            var p = Padding;
            LayoutChildren(p.Left, p.Top, Math.Max(0, Width - p.HorizontalThickness), Math.Max(0, Height - p.VerticalThickness));
        }

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in LogicalChildren.OfType<View>())
                Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(child, new Rect(x, y, width, height));
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = await Dialogs.Ask(new DialogRequest { Kind = DialogKind.Alert, Page = this, Title = title, Message = message, Accept = accept, Cancel = cancel });
            return accept != null && answer == accept;
        }

        public Task DisplayAlert(string title, string message, string cancel) =>
            Dialogs.Ask(new DialogRequest { Kind = DialogKind.Alert, Page = this, Title = title, Message = message, Cancel = cancel });

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            Dialogs.Ask(new DialogRequest { Kind = DialogKind.ActionSheet, Page = this, Title = title, Cancel = cancel, Destruction = destruction, Buttons = buttons ?? new string[0] });

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, Keyboard keyboard = null, string initialValue = "") =>
            Dialogs.Ask(new DialogRequest
            {
                Kind = DialogKind.Prompt, Page = this, Title = title, Message = message, Accept = accept, Cancel = cancel,
                Placeholder = placeholder, MaxLength = maxLength, Keyboard = keyboard ?? Keyboard.Default, InitialValue = initialValue
            });
    }

    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                var self = (ContentPage)b;
                self.RemoveLogicalChild(o as Element);
                self.AddLogicalChild(n as Element);
                self.ArrangeChildren();
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        private readonly List<Page> _stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Push(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);

        public Page CurrentPage => _stack.LastOrDefault();
        public Page RootPage => _stack.FirstOrDefault();
        internal IReadOnlyList<Page> Stack => _stack;

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        internal override void AppearChildren(bool appearing)
        {
            if (appearing) CurrentPage?.SendAppearing();
            else CurrentPage?.SendDisappearing();
        }

        internal void Push(Page page)
        {
            var old = CurrentPage;
            _stack.Add(page);
            AddLogicalChild(page);
            if (IsAppeared)
            {
                old?.SendDisappearing();
                page.SendAppearing();
            }
            ArrangeChildren();
            Pushed?.Invoke(this, new NavigationEventArgs(page));
        }

        internal Page Pop()
        {
            if (_stack.Count < 2)
                return null;
            var page = CurrentPage;
            _stack.Remove(page);
            page.SendDisappearing();
            RemoveLogicalChild(page);
            ArrangeChildren(); // the page now on top fills the navigation page
            if (IsAppeared)
                CurrentPage.SendAppearing();
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return page;
        }

        internal void PopToRoot()
        {
            while (_stack.Count > 1)
                Pop();
        }

        internal void Insert(Page page, Page before)
        {
            int i = _stack.IndexOf(before);
            if (i < 0)
                throw new ArgumentException("before must be in the navigation stack");
            _stack.Insert(i, page);
            AddLogicalChild(page);
        }

        internal void Remove(Page page)
        {
            if (page == CurrentPage)
            {
                Pop();
                return;
            }
            if (_stack.Remove(page))
                RemoveLogicalChild(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true)
                return true;
            return Pop() != null;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (CurrentPage != null)
                CurrentPage.Layout(new Rect(x, y, width, height));
        }
    }

    public class NavigationEventArgs : EventArgs
    {
        public Page Page { get; }
        public NavigationEventArgs(Page page) { Page = page; }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public class Application : Element
    {
        private static Application _current;
        private Page _mainPage;
        internal readonly List<Page> Modals = new List<Page>();

        public Application()
        {
            Current = this;
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); // the phone's runtime has the DOS code pages (850)
        }

        public static Application Current
        {
            get => _current;
            set => _current = value;
        }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value)
                    return;
                var old = _mainPage;
                if (old != null)
                {
                    old.SendDisappearing();
                    RemoveLogicalChild(old);
                }
                _mainPage = value;
                OnPropertyChanged(nameof(MainPage));
                if (value != null)
                {
                    AddLogicalChild(value);
                    if (old != null && old.Width > 0)
                        value.Layout(old.Bounds);
                    if (Modals.Count == 0 && Device.MainThread != null)
                        Device.MainThread.Post(_ => value.SendAppearing(), null); // on the phone a page appears once its view is attached, after the activity has started the app
                    else if (Modals.Count == 0)
                        value.SendAppearing();
                }
            }
        }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public IReadOnlyList<Page> ModalStack => Modals;

        public event EventHandler<ModalPushedEventArgs> ModalPushed;
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();

        public Task SavePropertiesAsync() => Task.CompletedTask;

        // The phone's back key: the top modal page may handle it or is popped; otherwise the main page handles it.
        public bool SendBackButtonPressed()
        {
            var top = Modals.LastOrDefault();
            if (top == null)
                return MainPage?.SendBackButtonPressed() ?? false;
            if (!top.SendBackButtonPressed())
                PopModal();
            return true;
        }

        internal void PushModal(Page page)
        {
            var below = Modals.LastOrDefault() ?? MainPage;
            Modals.Add(page);
            AddLogicalChild(page);
            if (MainPage != null && MainPage.Width > 0)
                page.Layout(MainPage.Bounds);
            below?.SendDisappearing();
            page.SendAppearing();
            ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
        }

        internal Page PopModal()
        {
            var page = Modals.LastOrDefault();
            if (page == null)
                return null;
            Modals.Remove(page);
            page.SendDisappearing();
            RemoveLogicalChild(page);
            (Modals.LastOrDefault() ?? MainPage)?.SendAppearing();
            ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));
            return page;
        }
    }

    public class ModalPushedEventArgs : EventArgs
    {
        public Page Modal { get; }
        public ModalPushedEventArgs(Page modal) { Modal = modal; }
    }

    public class ModalPoppedEventArgs : EventArgs
    {
        public Page Modal { get; }
        public ModalPoppedEventArgs(Page modal) { Modal = modal; }
    }
}

namespace Xamarin.Forms.Internals
{
    // The INavigation of an element: pushes go to the nearest NavigationPage, modals to the application.
    public sealed class NavigationProxy : INavigation
    {
        private readonly Element _owner;

        public NavigationProxy(Element owner) { _owner = owner; }

        private NavigationPage Nav
        {
            get
            {
                for (var e = _owner; e != null; e = e.Parent)
                    if (e is NavigationPage n)
                        return n;
                var app = Application.Current;
                return (app?.Modals.LastOrDefault() ?? app?.MainPage) as NavigationPage;
            }
        }

        private NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        private static Application App => Application.Current ?? throw new InvalidOperationException("No Application");

        public IReadOnlyList<Page> NavigationStack => Nav?.Stack ?? new List<Page>();
        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack ?? new List<Page>();

        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) { RequireNav.Push(page); return Task.CompletedTask; }
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Task.FromResult(RequireNav.Pop());
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) { RequireNav.PopToRoot(); return Task.CompletedTask; }
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { App.PushModal(page); return Task.CompletedTask; }
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App.PopModal());
        public void InsertPageBefore(Page page, Page before) => RequireNav.Insert(page, before);
        public void RemovePage(Page page) => RequireNav.Remove(page);
    }
}
