// Plays the phone: Android starts the app's main activity (with the link or file given as argument, if any),
// the application starts, and the screen runs on standard input and output until `quit`.
using System;
using System.Reflection;
using Android.App;
using Android.Content;
using Screen;

public static class Program
{
    public static int Main(string[] args)
    {
        var intent = args.Length > 0 ? new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse(args[0])) : null;
        new PhoneScreen(Console.In, Console.Out).Run(() =>
        {
            if (Activity.Launch(Assembly.Load("JaldaLin"), intent) == null)
                throw new InvalidOperationException("the app has no main launcher activity (is MainActivity in the build?)");
            Xamarin.Forms.Application.Current?.SendStart();
        });
        Environment.Exit(0); // quit ends the app, whatever threads it still runs
        return 0;
    }
}
