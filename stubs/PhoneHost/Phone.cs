// Stand-in for the phone that runs the app: it launches OneTapTimer, plays the user's part from the commands on standard input, and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Expression.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using OneTapTimer;
using OneTapTimer.Views;

public static class Phone
{
	private static App app;
	private static bool away, closed, tombstoned;
	private static readonly HashSet<ScheduledAction> rung = new HashSet<ScheduledAction>();

	public static void Main()
	{
		Console.WriteLine(Launch() + "\n");
		for (string line; !closed && (line = Console.ReadLine()) != null; )
		{
			Console.WriteLine(Do(line) + "\n");
		}
		if (!closed)
		{
			Close();
		}
	}

	// A new launch: the app is created, told it is launching, and shows its main page.
	public static string Launch()
	{
		return Start(new Dictionary<string, object>(), service => service.OnLaunching());
	}

	// A new instance of the app, given the State kept for it, told how it starts, and shown its main page.
	private static string Start(IDictionary<string, object> state, Action<PhoneApplicationService> starting)
	{
		away = closed = tombstoned = false;
		Application.Guard(() => app = new App());
		foreach (var pair in state)
		{
			PhoneApplicationService.Current.State.Add(pair);
		}
		Application.Guard(() => starting(PhoneApplicationService.Current));
		Application.Guard(() => app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative)));
		return Screen();
	}

	// One command of the user's, then the screen.
	public static string Do(string command)
	{
		var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var number = words.Length > 1 ? int.Parse(words[1]) : 0;
		switch (words.FirstOrDefault())
		{
			case "tap":
				Application.Guard(Walk(CurrentPage).OfType<TimerButton>().ElementAt(number - 1).OnTap);
				break;
			case "wait" when away:
				Thread.Sleep(TimeSpan.FromSeconds(number));
				break;
			case "wait":
				DispatcherTimer.Run(TimeSpan.FromSeconds(number));
				break;
			case "leave" when !away:
				away = true;
				Application.Guard(PhoneApplicationService.Current.OnDeactivated);
				break;
			case "tombstone" when away:
				tombstoned = true;
				break;
			case "return" when tombstoned:
				return Start(PhoneApplicationService.Current.State, service => service.OnActivated());
			case "return" when away:
				away = false;
				Application.Guard(PhoneApplicationService.Current.OnActivated);
				break;
			case "back" when app.RootFrame.BackStack.Count == 0:
				return Close();
			case "back":
				Application.Guard(app.RootFrame.GoBack);
				break;
			case "button":
			case "menu":
				var bar = CurrentPage.ApplicationBar;
				Application.Guard(((ApplicationBarMenuItem)(words[0] == "menu" ? bar.MenuItems : bar.Buttons)[number - 1]).OnClick);
				break;
			case "leave":
			case "tombstone":
			case "return":
				break;
			default:
				return "命令: tap N, wait S, leave, tombstone, return, back, button N, menu N";
		}
		return Screen();
	}

	private static PhoneApplicationPage CurrentPage => (PhoneApplicationPage)app.RootFrame.Content;

	private static IEnumerable<UIElement> Walk(UIElement element)
	{
		return new[] { element }.Concat(((FrameworkElement)element).LogicalChildren.SelectMany(Walk));
	}

	private static string Close()
	{
		closed = true;
		Application.Guard(PhoneApplicationService.Current.OnClosing);
		return "(程序已关闭)";
	}

	// Away from the app, the phone shows the alarms that come due; in it, the message box above the page.
	private static string Screen()
	{
		var message = MessageBox.Text == null ? "" : "消息: " + MessageBox.Text + "\n";
		MessageBox.Text = null;
		if (away)
		{
			var alarms = ScheduledActionService.Actions.Values.OfType<Alarm>().Where(a => a.BeginTime <= DateTime.Now && rung.Add(a));
			return message + string.Join("\n", alarms.Select(a => "闹钟: " + a.Content).Prepend("(程序在后台)"));
		}
		var bar = CurrentPage.ApplicationBar;
		var items = bar == null ? "" : "\n应用栏: " + string.Join(" ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(b => "(" + b.Text + ")").Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(m => m.Text)));
		return message + Render(CurrentPage) + items;
	}

	// Each element as the XAML binds it: a grid a row a line, a tile in brackets with its colour.
	private static string Render(UIElement element)
	{
		switch (element)
		{
			case TextBlock text:
				return text.Text;
			case Arc pie:
				return "◔" + pie.EndAngle + "°";
			case Grid grid:
				return string.Join("\n", grid.Children.GroupBy(c => ((FrameworkElement)c).Row).Select(row => string.Join("  ", row.Select(Render))));
			case Page page:
				return Render(page.Content);
			case UserControl tile:
				return "[" + Render(tile.Content) + " " + (tile.Background as System.Windows.Media.SolidColorBrush)?.Color + "]";
		}
		return "";
	}
}
