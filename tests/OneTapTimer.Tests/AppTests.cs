using System.IO.IsolatedStorage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OneTapTimer.Tests
{
	// The app's jobs, driven through the stand-in phone as a user drives it.
	public class AppTests
	{
		private static string LaunchWithoutSavedState()
		{
			IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("ViewModelData.xml");
			return Phone.Launch();
		}

		[Fact]
		public void LaunchShowsTheTenDefaultTilesInTwoColumns()
		{
			Assert.Equal(
				"[15秒倒计时  00:15  ◔0° #FF004C9A]  [30秒倒计时  00:30  ◔0° #FF004C9A]\n" +
				"[1分钟倒计时  01:00  ◔0° #FFE51400]  [5分钟倒计时  05:00  ◔0° #FFE51400]\n" +
				"[一刻钟倒计时  15:00  ◔0° #FFF09609]  [半小时倒计时  30:00  ◔0° #FFF09609]\n" +
				"[1小时倒计时  01:00:00  ◔0° #FF339933]  [1.5小时倒计时  01:30:00  ◔0° #FF339933]\n" +
				"[4小时倒计时  04:00:00  ◔0° #FFA200FF]  [8小时倒计时  08:00:00  ◔0° #FFA200FF]",
				LaunchWithoutSavedState());
		}
	}
}
