/*
 * Shows the view model's timers as TimerButton controls in a two-column grid and rebuilds that
 * grid whenever it is given a view model. The page registers itself on App, so that Activated can
 * push a reloaded view model into it. App bar buttons rebuild the layout, reload the view model
 * stored in the service state dictionary, and open the instructions and about pages.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using OneTapTimer.Model;
using OneTapTimer.ViewModel;
using OneTapTimer.Views;

namespace OneTapTimer
{
	public partial class MainPage : PhoneApplicationPage
	{
		#region fields

		public bool Timer1Started { get; set; }
		public int Timer1SecondsRemaining { get; set; }
		public DispatcherTimer Timer1Timer { get; set; }
		public int Timer1SecondsAtStart { get; set; }

		public ViewModel.ViewModel ViewModel { get; set; }

		#endregion

		public MainPage()
		{
			InitializeComponent();

			// App must already have set its ViewModel; ActivateViewModel reads its Timers, so a
			// null view model throws here.
			this.ViewModel = (Application.Current as App).ViewModel;
			(Application.Current as App).MainPage = this;

			ActivateViewModel();

			this.ViewModel.ResumeTimers();
		}

		public void ActivateViewModel()
		{
			var col = 0;
			var row = 0;

			// ToArray takes a snapshot, so removing children does not change the collection being
			// enumerated.
			foreach (var child in grid1.Children.ToArray())
			{
				grid1.Children.Remove(child);
			}
			
			foreach (var t in ViewModel.Timers)
			{
				var timerButton = new TimerButton(this);
				timerButton.DataContext = t;
				Grid.SetColumn(timerButton, col);
				Grid.SetRow(timerButton, row);
				
				// Fills two columns row by row: timer 0 goes to column 0 row 0, timer 1 to column
				// 1 row 0, timer 2 to column 0 row 1, so the ten defaults use rows 0 through 4.
				if (col == 1)
				{
					col = 0;
					row++;
				}
				else
				{
					col++;
				}

				grid1.Children.Add(timerButton);
			}
		}

		private void Application_Deactivated(object sender, DeactivatedEventArgs e)
		{
		}

		private void Application_Activated(object sender, ActivatedEventArgs e)
		{
		}

		private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
		{
		}



		// Refresh the screen.

		private void ApplicationBarIconButton_Click(object sender, EventArgs e)
		{
			ActivateViewModel();
		}

		// Retrieve the first State element named "ViewModel".

		private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
		{
			if (PhoneApplicationService.Current.State.ContainsKey("ViewModel"))
			{
				this.ViewModel = null;

				// This is the same instance that App.Application_Deactivated stored. Unlike
				// Application_Activated, it is not reloaded from the file.
				var viewModel = PhoneApplicationService.Current.State["ViewModel"] as ViewModel.ViewModel;

				this.ViewModel = viewModel;
				ActivateViewModel();
				viewModel.ResumeTimers();
			}
		}

		private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
		{

		}

		private void InstructionsPage_Click(object sender, EventArgs e)
		{
			NavigationService.Navigate(new Uri("/Views/Instructions.xaml", UriKind.Relative));
		}

		private void AboutPage_Click(object sender, EventArgs e)
		{
			NavigationService.Navigate(new Uri("/Views/About.xaml", UriKind.Relative));
		}
    }
}
