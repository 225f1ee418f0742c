/*
 * Defines a XAML-compiled content page whose constructor only builds the view from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuscadorOrdenInspeccionPage : ContentPage
    {
        public BuscadorOrdenInspeccionPage()
        {
            // Must run before any named XAML element is used.
            InitializeComponent();
        }
    }
}
