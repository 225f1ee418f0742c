/*
 * Popup page that, each time it appears, moves focus to its picker, but only while that picker is
 * visible; the picker and the rest of the layout come from the page's XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValnoTro.Infrastructure.Extensions;
using System.Reactive.Linq;
using ValnoTro.Behaviors;
using ValnoTro.Views;

namespace ValnoTro.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RespuestaPopup : PopupPage
    {
        public RespuestaPopup()
        {
            // Must run first, because it creates PickerSelector, which OnAppearing reads.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A hidden picker is left unfocused.
            if(PickerSelector.IsVisible)
            {
                PickerSelector.Focus();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }

}
