// The host's part: installs the app head on the stand-in phone, launches it with the key=value arguments as the
// launch extras (as a notification tap gives them), and prints what the phone shows.
using System;
using System.Linq;
using Android.Views;
using StandIn;
using Xamarin.Forms.Platform.Android;

using var phone = new Phone();
phone.Install(typeof(BribeVex.Droid.MainActivity).Assembly, AppContext.BaseDirectory);
Console.WriteLine($"Installed {phone.PackageName} {phone.VersionName} ({phone.VersionCode}) on API {phone.ApiLevel}");
phone.Launch(args);

foreach (var activity in phone.Activities)
{
    var extras = activity.Intent.Extras;
    var text = extras == null ? "none" : string.Join(", ", extras.KeySet().Select(k => $"{k}={extras.Get(k)}"));
    Console.WriteLine($"Activity started: {activity.GetType().FullName} (extras: {text}){(activity.IsFinishing ? ", finished" : "")}");
}

Console.WriteLine($"App.MainPage: {Xamarin.Forms.Application.Current?.MainPage?.GetType().FullName}");
Print(phone.TopActivity.Window.DecorView, 0);

static void Print(View view, int depth)
{
    var line = new string(' ', depth * 2) + view.GetType().FullName;
    if (view is IVisualElementRenderer renderer)
        line += $" showing {renderer.Element.GetType().FullName}";
    Console.WriteLine(line);
    if (view is ViewGroup group)
        for (var i = 0; i < group.ChildCount; i++)
            Print(group.GetChildAt(i), depth + 1);
}
