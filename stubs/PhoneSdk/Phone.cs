// Stand-in for the phone's own SDK (Microsoft.Phone and the page navigation it drives) and for the Arc of Microsoft.Expression.Drawing. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
	public class NavigationEventArgs : EventArgs
	{
	}

	public class NavigationFailedEventArgs : EventArgs
	{
	}

	public sealed class NavigationService
	{
		private readonly PhoneApplicationFrame frame;

		internal NavigationService(PhoneApplicationFrame frame)
		{
			this.frame = frame;
		}

		public bool Navigate(Uri source)
		{
			return this.frame.Navigate(source);
		}
	}
}

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationFrame : UserControl
	{
		// The pages that the back key returns to.
		internal readonly Stack<PhoneApplicationPage> BackStack = new Stack<PhoneApplicationPage>();

		public event EventHandler<NavigationEventArgs> Navigated;

		public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

		// Shows the page whose XAML is at that path, created by its x:Class.
		public bool Navigate(Uri source)
		{
			PhoneApplicationPage page;
			try
			{
				var type = (string)Xaml.Read(source).Attribute(Xaml.X + "Class");
				page = (PhoneApplicationPage)Activator.CreateInstance(Application.Current.GetType().Assembly.GetType(type, true));
			}
			catch
			{
				this.NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
				throw;
			}
			if (this.Content is PhoneApplicationPage current)
			{
				this.BackStack.Push(current);
			}
			this.Show(page);
			return true;
		}

		internal void GoBack()
		{
			this.Show(this.BackStack.Pop());
		}

		private void Show(PhoneApplicationPage page)
		{
			page.NavigationService = new NavigationService(this);
			this.Content = page;
			this.Navigated?.Invoke(this, new NavigationEventArgs());
		}
	}

	public class PhoneApplicationPage : Page
	{
		public NavigationService NavigationService { get; internal set; }

		public ApplicationBar ApplicationBar { get; set; }
	}
}

namespace Microsoft.Phone.Shell
{
	public class PhoneApplicationService
	{
		public PhoneApplicationService()
		{
			Current = this;
		}

		public static PhoneApplicationService Current { get; private set; }

		public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

		public IdleDetectionMode UserIdleDetectionMode { get; set; }

		public event EventHandler<LaunchingEventArgs> Launching;

		public event EventHandler<ActivatedEventArgs> Activated;

		public event EventHandler<DeactivatedEventArgs> Deactivated;

		public event EventHandler<ClosingEventArgs> Closing;

		internal void OnLaunching() => this.Launching?.Invoke(this, new LaunchingEventArgs());

		internal void OnActivated() => this.Activated?.Invoke(this, new ActivatedEventArgs());

		internal void OnDeactivated() => this.Deactivated?.Invoke(this, new DeactivatedEventArgs());

		internal void OnClosing() => this.Closing?.Invoke(this, new ClosingEventArgs());
	}

	public class ApplicationBar
	{
		public IList Buttons { get; } = new List<object>();

		public IList MenuItems { get; } = new List<object>();
	}

	public class ApplicationBarMenuItem
	{
		public string Text { get; set; }

		public event EventHandler Click;

		internal void OnClick()
		{
			this.Click?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Here an icon button derives from ApplicationBarMenuItem; in the phone SDK the two are
	/// separate classes, both implementing IApplicationBarMenuItem.
	/// </summary>
	public class ApplicationBarIconButton : ApplicationBarMenuItem
	{
		public Uri IconUri { get; set; }
	}

	public enum IdleDetectionMode
	{
		Enabled,
		Disabled
	}

	public class LaunchingEventArgs : EventArgs
	{
	}

	public class ActivatedEventArgs : EventArgs
	{
	}

	public class DeactivatedEventArgs : EventArgs
	{
	}

	public class ClosingEventArgs : EventArgs
	{
	}
}

namespace Microsoft.Phone.Scheduler
{
	public abstract class ScheduledAction
	{
		protected ScheduledAction(string name)
		{
			this.Name = name;
		}

		public string Name { get; }

		public DateTime BeginTime { get; set; }
	}

	public class Alarm : ScheduledAction
	{
		public Alarm(string name) : base(name)
		{
		}

		public string Content { get; set; }

		public Uri Sound { get; set; }

		public RecurrenceInterval RecurrenceType { get; set; }
	}

	public enum RecurrenceInterval
	{
		/// <summary>
		/// Only None exists in this stub; the SDK's RecurrenceInterval also has daily, weekly and
		/// longer intervals.
		/// </summary>
		None
	}

	// Keeps the scheduled actions by name while the process lives.
	public static class ScheduledActionService
	{
		internal static readonly Dictionary<string, ScheduledAction> Actions = new Dictionary<string, ScheduledAction>();

		public static void Add(ScheduledAction action)
		{
			if (!Actions.TryAdd(action.Name, action))
			{
				throw new InvalidOperationException("An action named " + action.Name + " is already scheduled.");
			}
		}

		public static ScheduledAction Find(string name)
		{
			return Actions.GetValueOrDefault(name);
		}

		public static void Remove(string name)
		{
			Actions.Remove(name);
		}
	}
}

namespace Microsoft.Expression.Shapes
{
	public class Arc : FrameworkElement
	{
		public double EndAngle { get; set; }
	}
}
