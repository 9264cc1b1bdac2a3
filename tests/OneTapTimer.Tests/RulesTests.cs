/*
 * Checks Model.Timer's display text and time components, and the hex colour parser of ViewModel,
 * on objects made directly without the phone.
 */
using Xunit;

namespace OneTapTimer.Tests
{
	// The rules that the tiles rest on.
	public class RulesTests
	{
		[Theory]
		[InlineData(3661, "01:01:01")]
		[InlineData(3599, "59:59")]
		[InlineData(0, "完成")]
		public void TimeShownIsHoursFromAnHourUpMinutesBelowAndDoneAtZero(int seconds, string shown)
		{
			// 3599 is one second under an hour, so it shows no hour part.
			Assert.Equal(shown, new Model.Timer { TimeIntervalRemaining = seconds }.DisplayString);
		}

		[Fact]
		public void TimeIsParsedIntoComponentsAndCombinedBack()
		{
			var timer = new Model.Timer { TimeInterval = 3725 };
			timer.ParseTimeToComponents();
			Assert.Equal(new[] { "1", "2", "5" }, new[] { timer.Hours, timer.Minutes, timer.Seconds });

			timer.Minutes = "0";
			// 3725 s is 1 h 2 min 5 s; setting minutes to 0 leaves 3600 + 5 = 3605.
			Assert.Equal(3605, timer.TimeInterval);
			Assert.Equal("01:00:05", timer.DisplayString);
		}

		[Fact]
		public void ColourIsReadFromHexaAsAlphaRedGreenBlue()
		{
			Assert.Equal("#FF004C9A", ViewModel.ViewModel.GetColorFromHexa("#FF004C9A").Color.ToString());
			Assert.Equal((byte)0x4C, ViewModel.ViewModel.GetColorFromHexa("#FF004C9A").Color.G);
		}
	}
}
