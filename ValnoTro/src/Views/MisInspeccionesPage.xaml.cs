/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its XAML, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisInspeccionesPage : ContentPage
    {
        public MisInspeccionesPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent ();            
        }
    }
}
