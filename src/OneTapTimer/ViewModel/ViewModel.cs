/*
 * Holds the ordered timer collection that App serializes, and builds the default set. It also ties
 * timer pausing to phone alarms. Pausing a running timer schedules an alarm at its EndTime under
 * the timer's TimerKey, and resuming removes that alarm before calling Resume on each timer.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Microsoft.Phone.Scheduler;
using OneTapTimer.Model;

namespace OneTapTimer.ViewModel
{
    public class ViewModel
    {
		/// <summary>
		/// Expects "#AARRGGBB": example "#80102030" gives alpha 0x80, red 0x10, green 0x20, blue
		/// 0x30. A shorter string makes Substring throw.
		/// </summary>
		public static SolidColorBrush GetColorFromHexa(string hexaColor)
		{
			return new SolidColorBrush(Color.FromArgb(
			Convert.ToByte(hexaColor.Substring(1, 2), 16),
			Convert.ToByte(hexaColor.Substring(3, 2), 16),
			Convert.ToByte(hexaColor.Substring(5, 2), 16),
			Convert.ToByte(hexaColor.Substring(7, 2), 16)));
		}

		/// <summary>
		/// Collection order sets each timer's grid position on MainPage.
		/// </summary>
		public ObservableCollection<Timer> Timers { get; set; }

        public ViewModel()
        {
            Timers = new ObservableCollection<Timer>();
        }

        public void InitializeDefaultTimers()
        {
			// Remaining time starts equal to the interval, so a default timer first shows its full
			// length.
			Timers.Add(new Timer { TimeInterval = 15, TimeIntervalRemaining = 15, ColorBrush = GetColorFromHexa("#FF004C9A"), Title = "15秒倒计时" });
			Timers.Add(new Timer { TimeInterval = 30, TimeIntervalRemaining = 30, ColorBrush = GetColorFromHexa("#FF004C9A"), Title = "30秒倒计时" });
			Timers.Add(new Timer { TimeInterval = 60, TimeIntervalRemaining = 60, ColorBrush = GetColorFromHexa("#FFE51400"), Title = "1分钟倒计时" });
			Timers.Add(new Timer { TimeInterval = 300, TimeIntervalRemaining = 300, ColorBrush = GetColorFromHexa("#FFE51400"), Title = "5分钟倒计时" });
			Timers.Add(new Timer { TimeInterval = 900, TimeIntervalRemaining = 900, ColorBrush = GetColorFromHexa("#FFF09609"), Title = "一刻钟倒计时" });
			Timers.Add(new Timer { TimeInterval = 1800, TimeIntervalRemaining = 1800, ColorBrush = GetColorFromHexa("#FFF09609"), Title = "半小时倒计时" });
			Timers.Add(new Timer { TimeInterval = 3600, TimeIntervalRemaining = 3600, ColorBrush = GetColorFromHexa("#FF339933"), Title = "1小时倒计时" });
			Timers.Add(new Timer { TimeInterval = 5400, TimeIntervalRemaining = 5400, ColorBrush = GetColorFromHexa("#FF339933"), Title = "1.5小时倒计时" });
			Timers.Add(new Timer { TimeInterval = 14400, TimeIntervalRemaining = 14400, ColorBrush = GetColorFromHexa("#FFA200FF"), Title = "4小时倒计时" });
			Timers.Add(new Timer { TimeInterval = 28800, TimeIntervalRemaining = 28800, ColorBrush = GetColorFromHexa("#FFA200FF"), Title = "8小时倒计时" });
        }

        public void PauseTimers()
        {
            // pause running timers
            foreach (var timer in Timers)
            {
                // Only running timers get paused and an alarm; stopped or finished ones are left
                // untouched.
                if (timer.IsRunning)
                {
                    timer.Pause();
                    SetAlarm(timer);
                }
            }
        }

        // Create a toast alarm on the phone to notify the user that the timer has expired.

        private void SetAlarm(Timer timer)
        {
            // Expired timers get no alarm.
            if (DateTime.Now < timer.EndTime)
            {
                var alarm = new Alarm(timer.TimerKey)
                {
                    Content = string.Format("\"{0}\" 计时已完成。", timer.Title),
                    BeginTime = timer.EndTime,
                    Sound = new Uri("Sounds/alarm-beep-1.wav", UriKind.Relative),
                    RecurrenceType = RecurrenceInterval.None
                };

                ScheduledActionService.Add(alarm);
            }
        }

        // Disable the toast alarm on the phone. The timer has resumed.

        public void ResumeTimers()
        {
            // resume paused timers
            foreach (var timer in Timers)
            {
                // Each timer's alarm is removed, running or not, so its TimerKey is free for the
                // next pause to add an alarm again.
                DisableAlarm(timer);
                timer.Resume();
            }
        }

        // Remove the toast alarm named by the timer's TimerKey property.

        private void DisableAlarm(Timer timer)
        {
            // Find returns null when no action has that name, which is the case for timers that
            // were not running at the last pause.
            var alarm = ScheduledActionService.Find(timer.TimerKey);
            if (alarm != null)
            {
                ScheduledActionService.Remove(alarm.Name);
            }
        }
    }
}
