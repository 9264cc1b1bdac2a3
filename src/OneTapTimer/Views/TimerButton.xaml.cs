using System.Windows.Controls;
using System.Windows.Input;

namespace OneTapTimer.Views
{
	// A tile of the main page; its DataContext is a Model.Timer.
	public partial class TimerButton : UserControl
	{
		public TimerButton(MainPage mainPage)
		{
			InitializeComponent();
		}

		// A tap starts a stopped timer and resets a running or finished one.
		private void TimerButton_Tap(object sender, GestureEventArgs e)
		{
			// The cast throws if the tile's DataContext is not a Model.Timer.
			var timer = (Model.Timer)this.DataContext;

			// Reset also stops a finished timer's beep, as the app tests check.
			if (timer.IsRunning || timer.IsDone)
			{
				timer.Reset();
			}
			else
			{
				timer.Start();
			}
		}
	}
}
