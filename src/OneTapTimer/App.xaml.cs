/*
 * Holds the app-wide view model and main page, and moves the view model through the phone
 * lifecycle by saving it as XML in isolated storage and reading it back. Launching reads the file,
 * or builds the default timers when no file exists. Deactivated puts the view model into the
 * service state dictionary and saves the file. Activated reloads from the file only when that
 * dictionary key is present, gives the new view model to an existing main page, and resumes
 * timers. Saving pauses running timers first, so their suspended state and end times are what get
 * written.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Navigation;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using OneTapTimer.ViewModel;

namespace OneTapTimer
{
	public partial class App : Application
	{
	    /// <summary>
	    /// Set by InitializePhoneApplication so a second call returns before building another
	    /// frame.
	    /// </summary>
	    private bool phoneApplicationInitialized = false;

	    public PhoneApplicationFrame RootFrame { get; private set; }

	    public Model.Timer SelectedTimer { get; set; }

	    public ViewModel.ViewModel ViewModel { get; set; }

		public MainPage MainPage { get; set; }

	    public App()
	    {
	        System.Console.WriteLine("App Startup");

	        // Subscribed before InitializeComponent so exceptions raised while loading the XAML
	        // also reach the handler.
	        UnhandledException += Application_UnhandledException;

	        InitializeComponent();
	        InitializePhoneApplication();

	        // Show graphics profiling information while debugging.
	        if (System.Diagnostics.Debugger.IsAttached)
	        {
	            Current.Host.Settings.EnableFrameRateCounter = true;

	            // With idle detection off, the app keeps running under the lock screen while a
	            // debugger is attached.
	            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
	        }
	    }

	    private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            System.Console.WriteLine("Application Launching");

            // A launch is a fresh start, so state comes only from the isolated storage file or
            // from the default timers.
            this.ViewModel = RestoreState();
        }

		private void Application_Activated(object sender, ActivatedEventArgs e)
		{
            System.Console.WriteLine("Application Activated");

            // The key is only a flag: the view model is rebuilt from the file that SaveState
            // wrote, not taken from this dictionary entry.
            if (PhoneApplicationService.Current.State.ContainsKey("ViewModel"))
			{
				var viewModel = RestoreState();
			    this.ViewModel = viewModel;
				// Tombstoned, the app is new: its main page comes later and takes the view model itself.
				if (this.MainPage != null)
				{
					this.MainPage.ViewModel = viewModel;
					this.MainPage.ActivateViewModel();
				}
				// Removes each timer's scheduled alarm and restarts the timers that Pause left
				// suspended.
				viewModel.ResumeTimers();
			}
		}

		private void Application_Deactivated(object sender, DeactivatedEventArgs e)
		{
			System.Console.WriteLine("Application Deactivated");

			// The reference is stored before SaveState runs, so the dictionary holds the same
			// instance whose timers SaveState is about to pause.
			PhoneApplicationService.Current.State["ViewModel"] = this.ViewModel;
			SaveState();
		}

		private void Application_Closing(object sender, ClosingEventArgs e)
		{
			System.Console.WriteLine("Application Closing");

			// Closing writes only the file; the service state dictionary is not updated here.
			SaveState();
		}

	    private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
	    {
	        if (System.Diagnostics.Debugger.IsAttached)
	        {
	            System.Diagnostics.Debugger.Break();
	        }
	    }

	    private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
	    {
	        MessageBox.Show("哎呀! 出错了. 请重新启动程序吧。");

	        // Marking the exception handled keeps the app running after the message box closes.
	        e.Handled = true;

	        if (System.Diagnostics.Debugger.IsAttached)
	        {
	            System.Diagnostics.Debugger.Break();
	        }
	    }

	    #region Phone application initialization

	    // Avoid double-initialization
	    private void InitializePhoneApplication()
	    {
	        if (phoneApplicationInitialized)
	            return;

	        RootFrame = new PhoneApplicationFrame();
	        // RootVisual is assigned only after the first navigation completes, so the frame is
	        // not shown before a page is loaded.
	        RootFrame.Navigated += CompleteInitializePhoneApplication;
	        RootFrame.NavigationFailed += RootFrame_NavigationFailed;

	        phoneApplicationInitialized = true;
	    }

	    private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
	    {
	        if (RootVisual != RootFrame)
	            RootVisual = RootFrame;

	        // Unsubscribes so later navigations do not reassign RootVisual.
	        RootFrame.Navigated -= CompleteInitializePhoneApplication;
	    }

	    #endregion

		private void SaveState()
		{
			var xwSettings = new XmlWriterSettings { Indent = true, IndentChars = "\t" };
			
			try
			{
				// Running timers stop with Suspended set to true and get a phone alarm at their
				// EndTime, so the saved XML records them as suspended.
				ViewModel.PauseTimers();

				var isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication();
				// FileMode.Create truncates any earlier save, so the file only ever holds the
				// latest view model.
				var isolatedStorageFileStream = isolatedStorageFile.OpenFile("ViewModelData.xml", System.IO.FileMode.Create);

				var serializer = new XmlSerializer(typeof( OneTapTimer.ViewModel.ViewModel ));

				using (var xw = XmlWriter.Create(isolatedStorageFileStream, xwSettings))
				{
					serializer.Serialize(xw, this.ViewModel);
				}

				isolatedStorageFileStream.Close();
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

        private ViewModel.ViewModel RestoreState()
        {
            ViewModel.ViewModel viewModel = null;

            try
            {
                var isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication();

                // No saved file means a first run, which gets the ten default timers.
                if (isolatedStorageFile.FileExists("ViewModelData.xml"))
                {
                    using (var isolatedStorageFileStream = isolatedStorageFile.OpenFile("ViewModelData.xml", System.IO.FileMode.Open))
                    {
                        var serializer = new XmlSerializer(typeof(ViewModel.ViewModel));

                        viewModel = (ViewModel.ViewModel)serializer.Deserialize(isolatedStorageFileStream);
                    }
                }
                else
                {
                    viewModel = new ViewModel.ViewModel();
                    viewModel.InitializeDefaultTimers();
                }

                // ColorBrush and the Hours, Minutes and Seconds strings are excluded from XML, so
                // each loaded timer rebuilds them from Color and TimeInterval.
                foreach (var timer in viewModel.Timers)
                {
                    timer.ColorBrush = new System.Windows.Media.SolidColorBrush(timer.Color);
                    timer.ParseTimeToComponents();
                    // The self-assignment raises the TimeIntervalRemaining notification, which
                    // replaces DisplayString with the remaining time. It must come after
                    // ParseTimeToComponents, because those setters write DisplayString from the
                    // full interval.
                    timer.TimeIntervalRemaining = timer.TimeIntervalRemaining;
                }

                return viewModel;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
	}
}
