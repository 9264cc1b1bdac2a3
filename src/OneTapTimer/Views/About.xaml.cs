/*
 * A phone page whose code only builds the content its XAML declares.
 */
using Microsoft.Phone.Controls;

namespace OneTapTimer.Views
{
	public partial class About : PhoneApplicationPage
	{
		public About()
		{
			InitializeComponent();
		}
	}
}
