using System.Windows.Controls;

namespace OneTapTimer.Views
{
	// A tile of the main page; its DataContext is a Model.Timer.
	public partial class TimerButton : UserControl
	{
		public TimerButton(MainPage mainPage)
		{
			InitializeComponent();
		}
	}
}
