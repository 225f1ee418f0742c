using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Infrastructure.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Code-behind only builds the XAML; the fields and the button bind to LoginPageViewModel.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
