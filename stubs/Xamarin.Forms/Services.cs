// Stand-in for Xamarin.Forms services: Device (Android phone, main-thread dispatch, timers, named sizes), MessagingCenter,
// DependencyService, Command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string UWP = "UWP";
        public const string macOS = "macOS";

        public static string RuntimePlatform { get; } = Android;
        public static TargetIdiom Idiom { get; private set; } = TargetIdiom.Phone;
        public static void SetIdiom(TargetIdiom value) => Idiom = value;

        // The host may set the main thread's context; without one, actions run on the caller's thread.
        public static SynchronizationContext MainThread { get; set; }

        public static bool IsInvokeRequired => MainThread != null && SynchronizationContext.Current != MainThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsInvokeRequired)
                MainThread.Post(_ => action(), null);
            else
                action();
        }

        public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() => { action(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(() =>
            {
                try { tcs.SetResult(func()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => InvokeOnMainThreadAsync(async () => { await funcTask(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => InvokeOnMainThreadAsync<Task<T>>(funcTask).Unwrap();

        // Calls back on the main thread after each interval until the callback returns false.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                BeginInvokeOnMainThread(() =>
                {
                    bool again;
                    try { again = callback(); }
                    catch { timer.Dispose(); throw; }
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else timer.Dispose();
                });
            }, null, interval, Timeout.InfiniteTimeSpan);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }

    public static class MessagingCenter
    {
        private sealed class Subscription
        {
            public object Subscriber;
            public string Message;
            public Type Sender;
            public Type Args;
            public object Source;
            public Action<object, object> Callback;
        }

        private static readonly List<Subscription> Subscriptions = new List<Subscription>();

        private static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> callback)
        {
            lock (Subscriptions)
                Subscriptions.Add(new Subscription { Subscriber = subscriber, Message = message, Sender = sender, Args = args, Source = source, Callback = callback });
        }

        private static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            List<Subscription> matches;
            lock (Subscriptions)
                matches = Subscriptions.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType && (s.Source == null || s.Source == sender)).ToList();
            foreach (var s in matches)
                s.Callback(sender, args);
        }

        private static void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (Subscriptions)
                Subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver(sender, message, typeof(TSender), null, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(sender, message, typeof(TSender), typeof(TArgs), args);

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), null);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Remove(subscriber, message, typeof(TSender), typeof(TArgs));
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public Type Implementor { get; }
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
    }

    public static class DependencyService
    {
        private static readonly List<Type> Types = new List<Type>();
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        private static bool _scanned;

        public static void Register<T>() where T : class => Register(typeof(T));
        public static void Register<T, TImpl>() where T : class where TImpl : class, T => Register(typeof(TImpl));
        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Types)
                Instances[typeof(T)] = instance;
        }

        private static void Register(Type type)
        {
            lock (Types)
                if (!Types.Contains(type)) Types.Add(type);
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Types)
            {
                if (!_scanned)
                {
                    _scanned = true;
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                        foreach (var a in asm.GetCustomAttributes<DependencyAttribute>())
                            if (!Types.Contains(a.Implementor)) Types.Add(a.Implementor);
                }
                if (fetchTarget == DependencyFetchTarget.GlobalInstance && Instances.TryGetValue(typeof(T), out var found))
                    return (T)found;
                var impl = Types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (impl == null)
                    return null;
                var instance = (T)Activator.CreateInstance(impl, true);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance)
                    Instances[typeof(T)] = instance;
                return instance;
            }
        }
    }

    public class Command : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null) { _execute = execute; _canExecute = canExecute; }
        public Command(Action execute, Func<bool> canExecute = null) : this(_ => execute(), canExecute == null ? null : _ => canExecute()) { }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute, Func<T, bool> canExecute = null)
            : base(o => execute((T)o), canExecute == null ? null : o => canExecute((T)o)) { }
    }
}
