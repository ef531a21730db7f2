// Stand-in for the Android device RalsaTix runs on: launches MainActivity (with --discipline ID
// as a tapped notification would), waits until the first screen has loaded, prints it and exits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using RalsaTix.Droid;
using Xamarin.Forms;

var intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
int index = Array.IndexOf(args, "--discipline");
if (index >= 0 && index + 1 < args.Length)
{
    intent.PutExtra("DisciplineId", args[index + 1]);
}

Android.App.Application.Context.StartActivity(intent);

// Loaded once what the screen shows has stayed the same for two seconds (at most 30 seconds).
string shown = Screen.Describe();
var stable = Stopwatch.StartNew();
var total = Stopwatch.StartNew();
while (stable.Elapsed < TimeSpan.FromSeconds(2) && total.Elapsed < TimeSpan.FromSeconds(30))
{
    Thread.Sleep(200);
    string now = Screen.Describe();
    if (now != shown)
    {
        shown = now;
        stable.Restart();
    }
}

Console.Write(shown);
Environment.Exit(0);

/// <summary>
/// What the device shows: the current page (past modals, flyout and navigation containers), its
/// visible texts, and the alerts and action sheets not yet answered.
/// </summary>
public static class Screen
{
    public static Page CurrentPage()
    {
        Page page = Application.Current?.MainPage;
        page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
        while (true)
        {
            Page inner = page switch
            {
                FlyoutPage flyout => flyout.Detail,
                IPageContainer<Page> container => container.CurrentPage,
                _ => null
            };
            if (inner == null)
            {
                return page;
            }
            page = inner;
        }
    }

    public static IEnumerable<string> Texts(Element element)
    {
        if (element is VisualElement visual && !visual.IsVisible)
        {
            yield break;
        }

        string text = element switch
        {
            Label label => label.Text ?? label.FormattedText?.ToString(),
            Button button => button.Text,
            TextCell cell => cell.Text,
            Entry entry => "[" + (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text) + "]",
            Editor editor => "[" + (string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text) + "]",
            Picker picker => "[" + (picker.SelectedItem ?? picker.Title) + "]",
            _ => null
        };
        if (!string.IsNullOrWhiteSpace(text))
        {
            yield return text.Trim();
        }

        // A list shows its header, its rows and its footer besides its logical children.
        IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
        if (element is ListView list)
        {
            children = children.Append(list.HeaderElement).Concat(((ITemplatedItemsView<Cell>)list).TemplatedItems).Append(list.FooterElement);
        }

        foreach (Element child in children.Where(child => child != null))
        {
            foreach (string childText in Texts(child))
            {
                yield return childText;
            }
        }
    }

    public static string Describe()
    {
        Page page = CurrentPage();
        var text = new StringBuilder();
        text.AppendLine("Page: " + page?.GetType().FullName);
        // The layout page shows its view model's title; other pages their own.
        text.AppendLine("Title: " + ((page?.BindingContext as RalsaTix.ViewModels.LayoutPageDetailViewModel)?.Title ?? page?.Title));
        foreach (string line in page == null ? Enumerable.Empty<string>() : Texts(page))
        {
            text.AppendLine("  " + line);
        }
        foreach (var alert in Forms.Alerts.Where(a => !a.Result.Task.IsCompleted))
        {
            text.AppendLine($"Alert: {alert.Title} | {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
        }
        foreach (var sheet in Forms.ActionSheets.Where(a => !a.Result.Task.IsCompleted))
        {
            text.AppendLine($"Action sheet: {sheet.Title} [{string.Join("] [", sheet.Buttons)}] [{sheet.Cancel}]");
        }
        return text.ToString();
    }
}
