/*
 * Models one countdown: TimeInterval is the configured length in seconds, and a one-second
 * DispatcherTimer decrements TimeIntervalRemaining. Change notifications keep the bound display
 * text, pie angle and opacity up to date. The Hours, Minutes and Seconds strings recombine into
 * TimeInterval, and ParseTimeToComponents splits it back. Start records EndTime, so that
 * CalculateRemainingInterval can work out the time left after a suspension. When the count reaches
 * zero the timer stops and plays a sound.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Runtime.Serialization;
using Color = System.Windows.Media.Color;

namespace OneTapTimer.Model
{
    public class Timer : INotifyPropertyChanged
    {
        private SolidColorBrush _colorBrush = new SolidColorBrush(Colors.Red);

        private string _title = "";

        private string _hours = "0";
        private string _minutes = "0";
        private string _seconds = "0";

        private int _timeIntervalRemaining;
        private string _displayString = "";

        /// <summary>
        /// Start shows the pie at this opacity, and Reset sets it to 0.
        /// </summary>
        private static float defaultOpacity = .375f;
        private int _piePart;
        private float _pieOpacity;




        /// <summary>
        /// True only between Pause and Resume, Reset or expiry; it is serialized, so a restored
        /// timer knows whether to restart.
        /// </summary>
        public bool Suspended { get; set; }

        /// <summary>
        /// Serialized copy of the brush colour, kept in step by the ColorBrush setter.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Wall-clock end of the countdown, set by Start; alarms and CalculateRemainingInterval
        /// both read it.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Unique per instance and serialized, so a restored timer can find the phone alarm
        /// scheduled under the same name.
        /// </summary>
        public string TimerKey { get; set; }

        [IgnoreDataMember]
        [XmlIgnore]
        public SolidColorBrush ColorBrush
        {
            get { return _colorBrush; }
            set
            {
                _colorBrush = value;
                // Copies the colour into the serialized Color property, because the brush itself
                // is not written to XML.
                Color = _colorBrush.Color;
                RaisePropertyChanged("ColorBrush");
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public SoundEffectInstance BeepSound { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        public int TimeInterval { get; set; }

        [XmlIgnore]
        public string Hours
        {
            get { return _hours; }
            set
            {
                // Each component setter recombines at once, so all three strings must parse as
                // integers, or int.Parse throws.
                _hours = value;
                CombineTimeFromComponents();
                RaisePropertyChanged("Hours");
            }
        }

        [XmlIgnore]
        public string Minutes
        {
            get { return _minutes; }
            set
            {
                _minutes = value;
                CombineTimeFromComponents();
                RaisePropertyChanged("Minutes");
            }
        }

        [XmlIgnore]
        public string Seconds
        {
            get { return _seconds; }
            set
            {
                _seconds = value;
                CombineTimeFromComponents();
                RaisePropertyChanged("Seconds");
            }
        }

        public void ParseTimeToComponents()
        {
            // Example: TimeInterval 5400 gives hours 1, minutes (5400 - 3600) / 60 = 30 and
            // seconds 1800 % 60 = 0.
            var hours = ((int)(TimeInterval / (60.0f * 60.0f))).ToString();
            var minutes = ((int)((TimeInterval - int.Parse(hours) * 60.0f * 60.0f) / 60.0f)).ToString();
            var seconds = ((int)(TimeInterval - int.Parse(hours) * 60.0f * 60.0f) % 60).ToString();

            // Each assignment recombines using partly updated parts, but the last assignment,
            // Hours, gives back the original TimeInterval.
            Seconds = seconds;
            Minutes = minutes;
            Hours = hours;
        }

        public void CombineTimeFromComponents()
        {
            // Example: Hours "1", Minutes "2", Seconds "5" give 3600 + 120 + 5 = 3725 seconds.
            TimeInterval = 3600 * int.Parse(Hours) + 60 * int.Parse(Minutes) + int.Parse(Seconds);

            var intervalAsSeconds = TimeInterval;
            var timeHours = (int)(intervalAsSeconds / (3600.0f));
            intervalAsSeconds -= timeHours * 3600;
            var timeMinutes = (int)(intervalAsSeconds / (60.0f));
            var timeSeconds = intervalAsSeconds % 60;

            // 3725 shows as 01:02:05; 125 shows as 02:05 because hours are hidden when zero; 0
            // shows a fixed completion text.
            DisplayString = TimeInterval == 0 ? "完成" : timeHours > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", timeHours, timeMinutes, timeSeconds) : string.Format("{0:D2}:{1:D2}", timeMinutes, timeSeconds); 

        }

        public int TimeIntervalRemaining
        {
            get { return _timeIntervalRemaining; }
            set
            {
                _timeIntervalRemaining = value;
                RaisePropertyChanged("TimeIntervalRemaining");
            }
        }

        public int PiePart
        {
            get { return _piePart; }
            set
            {
                _piePart = value;
                RaisePropertyChanged("PiePart");
            }
        }

        public float PieOpacity
        {
            get { return _pieOpacity; }
            set
            {
                _pieOpacity = value;
                RaisePropertyChanged("PieOpacity");
            }
        }

        public string DisplayString
        {
            get { return _displayString; }
            set
            {
                _displayString = value;
                RaisePropertyChanged("DisplayString");
            }
        }

        public DispatcherTimer CountdownTimer { get; set; }



        public Timer()
        {
            Suspended = false;
            Title = "Coffee Timer";

            CountdownTimer = new DispatcherTimer();
            CountdownTimer.Tick += CountdownTimerOnTick;
            CountdownTimer.Interval = TimeSpan.FromSeconds(1);

            // Subtracting minus one second puts EndTime one second in the future.
            EndTime = DateTime.Now.Subtract(TimeSpan.FromSeconds(-1));

            TimerKey = "OTT_Timer_" + Guid.NewGuid().ToString();
        }

        public void Start()
        {
            // Stopping first makes Start on a running timer restart from the full interval.
            if (CountdownTimer.IsEnabled)
            {
                CountdownTimer.Stop();
            }

            TimeIntervalRemaining = TimeInterval;

            PieOpacity = defaultOpacity;
            PiePart = 0;

            Suspended = false;

            // Measured from now, so the alarm time and later recalculation follow real time rather
            // than counted ticks.
            EndTime = DateTime.Now.AddSeconds(TimeIntervalRemaining);

            CountdownTimer.Start();
        }

        public bool IsDone
        {
            // Zero remaining with the DispatcherTimer stopped, so a timer that has been reset to
            // its full interval is not done.
            get { return TimeIntervalRemaining == 0 && CountdownTimer.IsEnabled == false; }
        }

        public bool IsRunning
        {
            get { return CountdownTimer.IsEnabled; }
        }

        public void Reset()
        {
            Suspended = false;

            CountdownTimer.Stop();

            TimeIntervalRemaining = TimeInterval;
            PieOpacity = 0;
            PiePart = 0;

            // Silences an alarm that is still sounding when the user resets the timer.
            if (BeepSound != null && BeepSound.State == SoundState.Playing)
            {
                BeepSound.Stop();
            }
        }

        public void Pause()
        {
            // Returns early so a timer that is not running is never marked as suspended.
            if (!IsRunning) { return; }

            CountdownTimer.Stop();

            Suspended = true;
        }

	    public void Resume()
	    {
	        // Only when the interval has a zero seconds part does this recompute the remaining
	        // time from EndTime and set the one-second tick handler and interval again.
	        if (CountdownTimer.Interval.Seconds == 0)
	        {
	            CalculateRemainingInterval();

	            CountdownTimer.Tick += CountdownTimerOnTick;
	            CountdownTimer.Interval = TimeSpan.FromSeconds(1);
	        }

	        if (IsRunning) { return; }
            // Only a timer that Pause suspended is restarted; a stopped or finished timer stays as
            // it is.
            if (!Suspended) { return; }

	        Suspended = false;

	        // If the time ran out while suspended, the timer stays stopped.
	        if (TimeIntervalRemaining > 0)
	        {
	            CountdownTimer.Start();
	        }
	    }


		private void CountdownTimerOnTick(object sender, EventArgs eventArgs)
        {
            Tick();

            // Expiry stops the ticking and clears Suspended, so Resume will not restart a finished
            // timer.
            if (TimeIntervalRemaining == 0)
            {
                Suspended = false;
                CountdownTimer.Stop();

                PlayStopSound();
            }
        }

        // Sound off at the end of the timer.

        private void PlayStopSound()
        {
            var relativeSoundFilePath = @"Sounds\alarm-beep-1.wav";

            var stream = TitleContainer.OpenStream(relativeSoundFilePath);
            var effect = SoundEffect.FromStream(stream);
            // XNA audio needs FrameworkDispatcher.Update when no game loop is pumping it.
            FrameworkDispatcher.Update();

            // The sound instance is made once and reused, and it is not restarted while it is
            // already playing.
            if (BeepSound == null)
            {
                BeepSound = effect.CreateInstance();
            }

            if (BeepSound.State != SoundState.Playing)
            {
                BeepSound.Play();
            }
        }

        public void Tick()
        {
            // The count is clamped at zero, so extra ticks cannot make it negative.
            if (TimeIntervalRemaining > 0)
            {
                TimeIntervalRemaining -= 1;
            }

            // Degrees of the pie already elapsed. Example: interval 60 with 45 left gives 360 -
            // 270 = 90.
            PiePart = 360 - (int)(360 * (TimeIntervalRemaining / (float)TimeInterval));
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            // Every change to the remaining time regenerates DisplayString, overwriting the text
            // that CombineTimeFromComponents derived from the full interval.
            if (propertyName == "TimeIntervalRemaining")
            {
                var intervalAsSeconds = TimeIntervalRemaining;
                var timeHours = (int)(intervalAsSeconds / (3600.0f));
                intervalAsSeconds -= timeHours * 3600;
                var timeMinutes = (int)(intervalAsSeconds / (60.0f));
                var timeSeconds = intervalAsSeconds % 60;

                DisplayString = TimeIntervalRemaining == 0 ? "完成" : timeHours > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", timeHours, timeMinutes, timeSeconds) : string.Format("{0:D2}:{1:D2}", timeMinutes, timeSeconds); 
            }
        }

        public void CalculateRemainingInterval()
        {
            // Example: an EndTime 90 s ahead gives 90 remaining. An EndTime in the past gives 0
            // and clears Suspended, so Resume leaves the timer stopped.
            if (Suspended)
            {
                var endDifference = EndTime.Subtract(DateTime.Now);
                TimeIntervalRemaining = endDifference.TotalSeconds > 0 ? (int)endDifference.TotalSeconds : 0;
                PiePart = 360 - (int)(360 * (TimeIntervalRemaining / (float)TimeInterval));

                if (TimeIntervalRemaining == 0)
                { 
                    Suspended = false;
                }
            }
        }
    }
}
