/*
 * A popup page, built from its compiled XAML markup, that the back button cannot close.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Infrastructure.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoaderPopup : PopupPage
    {
        public LoaderPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true reports the press as handled, so the default back-button close never
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //disble back button to close popup
            return true;
        }
    }
}
