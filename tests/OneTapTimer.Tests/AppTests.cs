/*
 * Drives the app end to end through the Phone host, sending a user's commands and checking the
 * screen text it prints, with the app's state read from the ViewModel on Application.Current. The
 * tests share static state such as isolated storage, scheduled alarms and the current Application,
 * so parallel runs are off and each test starts by launching with the saved view model deleted.
 * Waits pass in real seconds, so times are checked to the second.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Scheduler;
using Microsoft.Xna.Framework.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OneTapTimer.Tests
{
	// The app's jobs, driven through the stand-in phone as a user drives it.
	public class AppTests
	{
		private static string LaunchWithoutSavedState()
		{
			// Without this, a view model saved by an earlier test would be restored instead of the
			// default tiles.
			IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("ViewModelData.xml");
			return Phone.Launch();
		}

		private static Model.Timer Timer(int index)
		{
			return ((App)Application.Current).ViewModel.Timers[index];
		}

		[Fact]
		public void LaunchShowsTheTenDefaultTilesInTwoColumns()
		{
			// Each grid row prints as one line with its tiles two spaces apart, each tile as its
			// name, time, arc angle and colour in brackets.
			Assert.Equal(
				"[15秒倒计时  00:15  ◔0° #FF004C9A]  [30秒倒计时  00:30  ◔0° #FF004C9A]\n" +
				"[1分钟倒计时  01:00  ◔0° #FFE51400]  [5分钟倒计时  05:00  ◔0° #FFE51400]\n" +
				"[一刻钟倒计时  15:00  ◔0° #FFF09609]  [半小时倒计时  30:00  ◔0° #FFF09609]\n" +
				"[1小时倒计时  01:00:00  ◔0° #FF339933]  [1.5小时倒计时  01:30:00  ◔0° #FF339933]\n" +
				"[4小时倒计时  04:00:00  ◔0° #FFA200FF]  [8小时倒计时  08:00:00  ◔0° #FFA200FF]\n" +
				"应用栏: (刷新) (恢复) 说明 关于",
				LaunchWithoutSavedState());
		}

		[Fact]
		public void TappedTileCountsDownToDoneAndBeepsThenATapResetsIt()
		{
			LaunchWithoutSavedState();
			Phone.Do("tap 1");
			// Three seconds into 15, 12 remain and the arc shows 3/15 of 360°, which is 72°.
			Assert.StartsWith("[15秒倒计时  00:12  ◔72° ", Phone.Do("wait 3"));
			// Sixteen seconds in all is past the 15-second interval, so the tile is done with a
			// full arc.
			Assert.StartsWith("[15秒倒计时  完成  ◔360° ", Phone.Do("wait 13"));
			Assert.Equal(SoundState.Playing, Timer(0).BeepSound.State);

			Assert.StartsWith("[15秒倒计时  00:15  ◔0° ", Phone.Do("tap 1"));
			Assert.Equal(SoundState.Stopped, Timer(0).BeepSound.State);
		}

		[Fact]
		public void TappingARunningTileResetsIt()
		{
			LaunchWithoutSavedState();
			Phone.Do("tap 2");
			Assert.Contains("[30秒倒计时  00:29  ◔12° ", Phone.Do("wait 1"));
			Phone.Do("tap 2");
			// A second later the tile still reads 00:30, so the tap stopped the timer rather than
			// restarting it.
			Assert.Contains("[30秒倒计时  00:30  ◔0° ", Phone.Do("wait 1"));
		}
	
		[Fact]
		public void LeavingSavesRunningTileWithAnAlarmAndReturnGoesOnWithTheTimeAwayCounted()
		{
			LaunchWithoutSavedState();
			Phone.Do("tap 1");
			Phone.Do("wait 2");
			Phone.Do("leave");

			var timer = Timer(0);
			var alarm = (Alarm)ScheduledActionService.Find(timer.TimerKey);
			Assert.Equal("\"15秒倒计时\" 计时已完成。", alarm.Content);
			Assert.Equal(timer.EndTime, alarm.BeginTime);
			Assert.False(timer.IsRunning);
			using (var saved = new StreamReader(IsolatedStorageFile.GetUserStoreForApplication().OpenFile("ViewModelData.xml", FileMode.Open)))
			{
				Assert.Contains("<TimerKey>" + timer.TimerKey + "</TimerKey>", saved.ReadToEnd());
			}

			Phone.Do("wait 3");
			// The three seconds away are counted, not skipped.
			Assert.StartsWith("[15秒倒计时  00:09 ", Phone.Do("return"));
			Assert.Null(ScheduledActionService.Find(timer.TimerKey));
			Assert.StartsWith("[15秒倒计时  00:08 ", Phone.Do("wait 1"));

			Phone.Do("leave");
			Phone.Do("tombstone");
			Assert.StartsWith("[15秒倒计时  00:08 ", Phone.Do("return"));
			Assert.StartsWith("[15秒倒计时  00:07 ", Phone.Do("wait 1"));
			Phone.Do("back");
		}

		[Fact]
		public void NewLaunchAfterClosingRestoresTheSavedTilesGoingOn()
		{
			LaunchWithoutSavedState();
			Phone.Do("tap 2");
			Phone.Do("wait 1");
			Assert.Equal("(程序已关闭)", Phone.Do("back"));

			Assert.Contains("[30秒倒计时  00:28 ", Phone.Launch());
			Assert.Contains("[30秒倒计时  00:27 ", Phone.Do("wait 1"));
			Phone.Do("back");
		}
	
		[Fact]
		public void RefreshRebuildsTheTilesFromTheViewModel()
		{
			LaunchWithoutSavedState();
			((App)Application.Current).ViewModel.Timers.RemoveAt(0);
			// Button 1, the refresh button, rebuilds the tiles, so the removed 15-second timer is
			// gone and the 30-second one comes first.
			Assert.StartsWith("[30秒倒计时  00:30 ", Phone.Do("button 1"));
		}

		[Fact]
		public void RestoreShowsTheViewModelKeptWhenTheAppWasLeftAndNothingWithoutOne()
		{
			LaunchWithoutSavedState();
			// The arguments run in order, so equal screens show that restore, with no view model
			// kept from leaving, changes nothing.
			Assert.Equal(Phone.Do("tap 1"), Phone.Do("button 2"));

			Phone.Do("wait 1");
			Phone.Do("leave");
			Phone.Do("wait 2");
			Assert.StartsWith("[15秒倒计时  00:11 ", Phone.Do("return"));
			// Restore puts back the view model kept when leaving, one second in, so the tile jumps
			// back to 00:14 and goes on counting.
			Assert.StartsWith("[15秒倒计时  00:14 ", Phone.Do("button 2"));
			Assert.StartsWith("[15秒倒计时  00:13 ", Phone.Do("wait 1"));
			Phone.Do("back");
		}

		[Fact]
		public void MenuItemsOpenTheirPagesAndBackReturnsToTheTiles()
		{
			var tiles = LaunchWithoutSavedState();
			Assert.StartsWith("使用说明\n", Phone.Do("menu 1"));
			Assert.Equal(tiles, Phone.Do("back"));
			Assert.StartsWith("关于一键计时器\n", Phone.Do("menu 2"));
			Assert.Equal(tiles, Phone.Do("back"));
		}
	
		[Fact]
		public void ErrorShowsTheAppsMessageAndTheOtherTilesGoOn()
		{
			var sound = Path.Combine(AppContext.BaseDirectory, "Sounds", "alarm-beep-1.wav");
			// With the sound file moved aside, the first tile's finish raises an error, which the
			// app shows as a message.
			File.Move(sound, sound + ".gone");
			try
			{
				LaunchWithoutSavedState();
				Phone.Do("tap 1");
				Phone.Do("tap 2");
				var screen = Phone.Do("wait 16");
				Assert.StartsWith("消息: 哎呀! 出错了. 请重新启动程序吧。\n[15秒倒计时  完成 ", screen);
				// The 30-second tile, 16 seconds in, still counts: 14 seconds remain.
				Assert.Contains("[30秒倒计时  00:14 ", screen);
				Phone.Do("back");
			}
			finally
			{
				File.Move(sound + ".gone", sound);
			}
		}
	}
}
