/*
 * Popup page code-behind whose layout comes entirely from its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuscadorExportadoraPagePopup : PopupPage
    {
        public BuscadorExportadoraPagePopup()
        {
            // Creates the XAML-declared controls, so it must run first.
            InitializeComponent();
        }
    }
}
