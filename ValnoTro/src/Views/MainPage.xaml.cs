/*
 * Builds a Xamarin.Forms content page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			// Creates the controls declared in the page's XAML.
			InitializeComponent();
		}
	}
}
