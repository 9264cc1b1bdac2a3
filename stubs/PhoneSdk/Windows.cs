// Stand-in for Silverlight on the phone (System.Windows and below): the application, elements with their data binding, brushes and the dispatcher's timer. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
	public class Application
	{
		public static Application Current { get; private set; }

		public UIElement RootVisual { get; set; }

		public SilverlightHost Host { get; } = new SilverlightHost();

		public IList ApplicationLifetimeObjects { get; } = new List<object>();

		public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

		public Application()
		{
			Current = this;
		}

		public static void LoadComponent(object component, Uri resourceLocator)
		{
			Xaml.Load(component, resourceLocator);
		}

		// What the app's code throws in anything the phone runs for it goes to UnhandledException; left unhandled, it ends the app.
		internal static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception exception)
			{
				Console.Error.WriteLine(exception);
				var e = new ApplicationUnhandledExceptionEventArgs(exception);
				Current.UnhandledException?.Invoke(Current, e);
				if (!e.Handled)
				{
					throw;
				}
			}
		}
	}

	public class SilverlightHost
	{
		public Settings Settings { get; } = new Settings();
	}

	public class Settings
	{
		public bool EnableFrameRateCounter { get; set; }
	}

	public class ApplicationUnhandledExceptionEventArgs : EventArgs
	{
		public ApplicationUnhandledExceptionEventArgs(Exception exception)
		{
			this.ExceptionObject = exception;
		}

		public Exception ExceptionObject { get; }

		public bool Handled { get; set; }
	}

	public class RoutedEventArgs : EventArgs
	{
	}

	public static class MessageBox
	{
		// What the screen shows next.
		internal static string Text;

		/// <summary>
		/// This stub only records the text for the next screen and returns at once; the real
		/// MessageBox.Show blocks until the user dismisses the box and returns a MessageBoxResult.
		/// </summary>
		public static void Show(string messageBoxText)
		{
			Text = messageBoxText;
		}
	}

	public enum TextWrapping
	{
		NoWrap,
		Wrap
	}

	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right,
		Stretch
	}

	public enum VerticalAlignment
	{
		Top,
		Center,
		Bottom,
		Stretch
	}

	public class UIElement
	{
		public double Opacity { get; set; } = 1;

		public event EventHandler<GestureEventArgs> Tap;

		/// <summary>
		/// Only this element's own Tap handlers run here; in Silverlight, Tap is a routed event
		/// that also bubbles up to the element's ancestors.
		/// </summary>
		internal void OnTap()
		{
			this.Tap?.Invoke(this, new GestureEventArgs());
		}
	}

	public class FrameworkElement : UIElement
	{
		private object dataContext;
		private object source;
		internal FrameworkElement Parent;
		internal int Row, Column;
		internal readonly Dictionary<PropertyInfo, string> Bindings = new Dictionary<PropertyInfo, string>();
		internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

		public HorizontalAlignment HorizontalAlignment { get; set; }

		public VerticalAlignment VerticalAlignment { get; set; }

		public object DataContext
		{
			get { return this.dataContext ?? this.Parent?.DataContext; }
			set
			{
				this.dataContext = value;
				this.Refresh();
			}
		}

		public object FindName(string name)
		{
			return this.Names.GetValueOrDefault(name);
		}

		internal virtual IEnumerable<UIElement> LogicalChildren => Enumerable.Empty<UIElement>();

		internal void Adopt(UIElement child)
		{
			if (child is FrameworkElement element)
			{
				element.Parent = this;
				element.Refresh();
			}
		}

		// Follows the DataContext, inherited or own, and its PropertyChanged.
		internal void Refresh()
		{
			var context = this.DataContext;
			if (this.Bindings.Count > 0 && context != this.source)
			{
				if (this.source is INotifyPropertyChanged old)
				{
					old.PropertyChanged -= this.Update;
				}
				if (context is INotifyPropertyChanged now)
				{
					now.PropertyChanged += this.Update;
				}
				this.source = context;
			}
			this.Update(context, null);
			foreach (var child in this.LogicalChildren.OfType<FrameworkElement>())
			{
				child.Refresh();
			}
		}

		private void Update(object sender, PropertyChangedEventArgs e)
		{
			foreach (var binding in this.Bindings.Where(b => sender != null && (e == null || e.PropertyName == b.Value)))
			{
				// Here the path must name one public property of the source, or GetProperty gives
				// null and the call throws; Silverlight accepts dotted paths and leaves a failed
				// binding unset without throwing.
				var value = sender.GetType().GetProperty(binding.Value).GetValue(sender);
				binding.Key.SetValue(this, Xaml.To(value, binding.Key.PropertyType));
			}
		}
	}
}

namespace System.Windows.Controls
{
	public class Grid : FrameworkElement
	{
		public Grid()
		{
			this.Children = new UIElementCollection(this);
		}

		public UIElementCollection Children { get; }

		public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

		public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

		internal override IEnumerable<UIElement> LogicalChildren => this.Children;

		public static void SetRow(FrameworkElement element, int value)
		{
			element.Row = value;
		}

		public static void SetColumn(FrameworkElement element, int value)
		{
			element.Column = value;
		}
	}

	public class RowDefinition
	{
	}

	public class ColumnDefinition
	{
	}

	public class UIElementCollection : Collection<UIElement>
	{
		private readonly FrameworkElement owner;

		internal UIElementCollection(FrameworkElement owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Only insertion sets the parent and refreshes bindings here; replacing an item through
		/// the indexer or removing one leaves its Parent unchanged, while Silverlight updates the
		/// parent in both cases.
		/// </summary>
		protected override void InsertItem(int index, UIElement item)
		{
			base.InsertItem(index, item);
			this.owner.Adopt(item);
		}
	}

	public class TextBlock : FrameworkElement
	{
		public string Text { get; set; }

		public TextWrapping TextWrapping { get; set; }
	}

	public class UserControl : FrameworkElement
	{
		private UIElement content;

		public Brush Background { get; set; }

		public UIElement Content
		{
			get { return this.content; }
			set
			{
				this.content = value;
				this.Adopt(value);
			}
		}

		internal override IEnumerable<UIElement> LogicalChildren => new[] { this.content }.Where(c => c != null);
	}

	public class Page : UserControl
	{
	}
}

namespace System.Windows.Input
{
	public class GestureEventArgs : RoutedEventArgs
	{
	}
}

namespace System.Windows.Media
{
	public struct Color
	{
		public byte A { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }

		public static Color FromArgb(byte a, byte r, byte g, byte b)
		{
			return new Color { A = a, R = r, G = g, B = b };
		}

		public override string ToString()
		{
			return $"#{this.A:X2}{this.R:X2}{this.G:X2}{this.B:X2}";
		}
	}

	public static class Colors
	{
		public static Color Red => Color.FromArgb(255, 255, 0, 0);
	}

	public abstract class Brush
	{
	}

	public class SolidColorBrush : Brush
	{
		public SolidColorBrush(Color color)
		{
			this.Color = color;
		}

		public Color Color { get; set; }
	}
}

namespace System.Windows.Threading
{
	public class DispatcherTimer
	{
		private static readonly List<DispatcherTimer> running = new List<DispatcherTimer>();
		private DateTime due;

		// Silverlight's XmlSerializer wrote no TimeSpan: a restored timer comes back without its Interval.
		[Xml.Serialization.XmlIgnore]
		public TimeSpan Interval { get; set; }

		public bool IsEnabled => running.Contains(this);

		public event EventHandler Tick;

		public void Start()
		{
			this.due = DateTime.Now + this.Interval;
			if (!this.IsEnabled)
			{
				running.Add(this);
			}
		}

		public void Stop()
		{
			running.Remove(this);
		}

		// The dispatcher's loop: ticks each running timer when it is due, in real time, until the span has passed.
		internal static void Run(TimeSpan span)
		{
			var end = DateTime.Now + span;
			while (true)
			{
				var timer = running.OrderBy(t => t.due).FirstOrDefault(t => t.due <= end);
				var wait = (timer?.due ?? end) - DateTime.Now;
				if (wait > TimeSpan.Zero)
				{
					Thread.Sleep(wait);
				}
				if (timer == null)
				{
					return;
				}
				timer.due += timer.Interval;
				Application.Guard(() => timer.Tick?.Invoke(timer, EventArgs.Empty));
			}
		}
	}
}
