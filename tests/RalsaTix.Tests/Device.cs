// The tests' device: the web service replacement on a free loopback port with the tests' own data,
// a data folder of their own, and the app launched as the device launches MainActivity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Android.Content;
using Plugin.FacebookClient;
using Plugin.InAppBilling;
using RalsaTix.Droid;
using RalsaTix.Library.Managers;
using RalsaTix.Library.Support;
using RalsaTix.Pages;
using RalsaTix.ViewModels;
using RalsaTix.Views.PopUpViews;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.DataAccess;
using SilentiumApps.Xamarin.Base.Support;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Phone
{
    public static readonly string Url;
    static readonly string DataDir = Path.Combine(Path.GetTempPath(), "ralsatix-tests-" + Guid.NewGuid().ToString("N"));
    static readonly Process Service;

    static Phone()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}/";
        Environment.SetEnvironmentVariable("RALSATIX_API_URL", Url);
        Environment.SetEnvironmentVariable("RALSATIX_DATA_DIR", DataDir);

        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "RalsaTix.slnx")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        string dll = typeof(Phone).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "WebService").Value;
        Service = Process.Start(new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Path.Combine(root, dll), "--urls", Url.TrimEnd('/'), "--data", Path.Combine(AppContext.BaseDirectory, "test-data.json") },
            RedirectStandardOutput = true,
            RedirectStandardError = true
        });
        Service.OutputDataReceived += (s, e) => { };
        Service.ErrorDataReceived += (s, e) => { };
        Service.BeginOutputReadLine();
        Service.BeginErrorReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
        AppDomain.CurrentDomain.UnhandledException += (s, e) => Stop();
        using var http = new HttpClient();
        WaitFor(() => !Service.HasExited && http.GetAsync(Url + "about").Result.IsSuccessStatusCode, "the web service to answer", 30);
    }

    static void Stop()
    {
        try { Service.Kill(true); } catch { }
        try { Directory.Delete(DataDir, true); } catch { }
    }

    /// <summary>Forgets everything the app and the stand-ins keep: settings, cache, session, alerts, test hooks.</summary>
    public static void Reset()
    {
        Settle();
        if (BaseSingleton<SQLiteHelper>.Instance.Connection != null)
        {
            using (var properties = new SQLiteConnection(Path.Combine(DataDir, "properties.db3")))
                properties.Execute("DELETE FROM PropertyItem");
            BaseSingleton<SQLiteHelper>.Instance.Connection.DeleteAll<CacheItem>();
            BaseSingleton<DataManager>.Instance.IsNewSession = true;
        }
        BaseSingleton<Network>.Instance.Token = null;
        Context.HasStarted = false;
        Forms.Alerts.Clear();
        Forms.ActionSheets.Clear();
        CrossInAppBilling.Current.Purchases.Clear();
        CrossFacebookClient.Current.LoginStatus = FacebookActionStatus.Canceled;
        CrossFacebookClient.Current.ActiveToken = null;
    }

    /// <summary>Starts the app as the device does: a launch, or a tapped notification carrying disciplineId.</summary>
    public static void Launch(string disciplineId = null)
    {
        var intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
        if (disciplineId != null)
            intent.PutExtra("DisciplineId", disciplineId);
        Android.App.Application.Context.StartActivity(intent);
    }

    /// <summary>Resets, launches and signs user in through the login pop-up; waits until the signed-in start shows.</summary>
    public static void Start(string user)
    {
        Reset();
        Launch();
        SignIn(user + "@example.org", user + "-pass");
        WaitFor(() => Application.Current.MainPage is not LoginPage || All<WelcomePopUp>().Any(), "the sign-in to leave the login page");
        Settle();
    }

    /// <summary>Waits until what the screen shows has stayed the same for 300 ms (at most 10 s).</summary>
    public static void Settle()
    {
        if (Application.Current == null)
            return;
        string shown = null;
        var stable = Stopwatch.StartNew();
        var total = Stopwatch.StartNew();
        while (stable.ElapsedMilliseconds < 300 && total.Elapsed.TotalSeconds < 10)
        {
            Thread.Sleep(30);
            string now = Screen.Describe();
            if (now != shown)
            {
                shown = now;
                stable.Restart();
            }
        }
    }

    /// <summary>Waits until the layout page shows the view bound to a T; returns that view model.</summary>
    public static T Showing<T>() where T : class
    {
        T vm = null;
        WaitFor(() => (vm = (Application.Current.MainPage as LayoutPage)?.LayoutPageDetailViewModel.ContentView?.BindingContext as T) != null, typeof(T).Name + " to show");
        return vm;
    }

    public static Page Page => Screen.CurrentPage();

    public static string Text => string.Join("\n", Screen.Texts(Page));

    public static void WaitFor(Func<bool> condition, string what, int seconds = 10)
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            try
            {
                if (condition())
                    return;
            }
            catch (Exception) when (watch.Elapsed.TotalSeconds < seconds)
            {
            }
            if (watch.Elapsed.TotalSeconds > seconds)
                throw new TimeoutException("Waited for " + what + "; the screen shows:\n" + Screen.Describe());
            Thread.Sleep(30);
        }
    }

    public static void WaitText(string text, int seconds = 10) => WaitFor(() => Text.Contains(text), "\"" + text + "\"", seconds);

    /// <summary>Elements of type T under root (default: the current page), list rows included.</summary>
    public static IEnumerable<T> All<T>(Element root = null)
    {
        foreach (var child in Children(root ?? Page))
        {
            if (child is T found)
                yield return found;
            foreach (var below in All<T>(child))
                yield return below;
        }
    }

    static IEnumerable<Element> Children(Element e)
    {
        IEnumerable<Element> children = ((IElementController)e).LogicalChildren;
        if (e is ListView list)
            children = children.Append(list.HeaderElement).Concat(((ITemplatedItemsView<Cell>)list).TemplatedItems).Append(list.FooterElement);
        return children.Where(c => c != null);
    }

    /// <summary>The view model of type T the current page or one of its elements is bound to.</summary>
    public static T Vm<T>() where T : class
    {
        T vm = null;
        WaitFor(() => (vm = Page.BindingContext as T ?? All<Element>().Select(e => e.BindingContext).OfType<T>().FirstOrDefault()) != null, typeof(T).Name);
        return vm;
    }

    /// <summary>Runs the [CommandViewModel] method name of the shown view model of type T.</summary>
    public static T Run<T>(string name, object state = null) where T : BaseViewModel
    {
        var vm = Vm<T>();
        vm[name].Execute(state);
        return vm;
    }

    /// <summary>Waits for an unanswered alert whose title or message holds text, answers it and returns its message.</summary>
    public static string Answer(string text = "", bool accept = true)
    {
        AlertArguments alert = null;
        WaitFor(() => (alert = Forms.Alerts.ToList().FirstOrDefault(a => !a.Result.Task.IsCompleted && (a.Title + "|" + a.Message).Contains(text))) != null, "an alert with " + text);
        alert.SetResult(accept);
        return alert.Message;
    }

    /// <summary>Waits for an unanswered action sheet and taps button on it.</summary>
    public static void Choose(string button)
    {
        ActionSheetArguments sheet = null;
        WaitFor(() => (sheet = Forms.ActionSheets.ToList().FirstOrDefault(a => !a.Result.Task.IsCompleted)) != null, "an action sheet");
        sheet.SetResult(button);
    }

    /// <summary>Taps what shows text: a button, or the nearest element with a tap gesture (current page first, then the menu).</summary>
    public static void Tap(string text)
    {
        Element target = null;
        WaitFor(() => (target = Shown(Page).Concat(Shown(Application.Current.MainPage)).FirstOrDefault(e => TextOf(e) == text && Tappable(e) != null)) != null, "something showing \"" + text + "\"");
        Tap(target);
    }

    public static void Tap(Element target)
    {
        if (target is Button button)
        {
            button.SendClicked();
            return;
        }
        var view = Tappable(target);
        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
            tap.SendTapped(view);
    }

    /// <summary>Types text into the shown entry or editor with that placeholder.</summary>
    public static InputView Type(string placeholder, string text)
    {
        InputView input = null;
        WaitFor(() => (input = Shown(Page).OfType<InputView>().FirstOrDefault(i => i.Placeholder == placeholder)) != null, "an entry for " + placeholder);
        input.Text = text;
        return input;
    }

    static View Tappable(Element e) => e is Button or View { GestureRecognizers.Count: > 0 } || e == null ? e as View : Tappable(e.Parent);

    static string TextOf(Element e) => e switch
    {
        Label label => label.Text ?? label.FormattedText?.ToString(),
        Button button => button.Text,
        _ => null
    };

    static IEnumerable<Element> Shown(Element root) => root is VisualElement { IsVisible: false }
        ? Enumerable.Empty<Element>() : new[] { root }.Concat(Children(root).SelectMany(Shown));

    public static int OpenAlerts => Forms.Alerts.Count(a => !a.Result.Task.IsCompleted);

    /// <summary>Posts the sign-in (or registration) form as the pop-up's web page would; returns where it redirects, or null.</summary>
    public static string PostForm(string url, params (string, string)[] fields)
    {
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var query = url.Substring(url.IndexOf('?') + 1).Split('&').Select(p => p.Split('=')).Select(p => (p[0], Uri.UnescapeDataString(p[1])));
        var form = new FormUrlEncodedContent(query.Concat(fields).Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
        var response = http.PostAsync(url, form).Result;
        return response.Headers.Location?.OriginalString;
    }

    /// <summary>Opens the login pop-up from the login page and lets its web view go where the sign-in form sends it.</summary>
    public static void SignIn(string user, string password)
    {
        WaitFor(() => Page is LoginPage, "the login page");
        Run<LoginPageViewModel>("DoLogin");
        Navigate(PostForm(ConfigValues.LoginUrl, ("username", user), ("password", password)));
    }

    /// <summary>Sends the shown pop-up's web view to url, as a page loaded in it would.</summary>
    public static void Navigate(string url)
    {
        WebView web = null;
        WaitFor(() => (web = All<WebView>().LastOrDefault()) != null, "a web view");
        if (url != null)
            web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url));
    }
}
