/*
 * Code-behind for a Xamarin.Forms page whose whole layout comes from its compiled XAML.
 */
using ValnoTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormularioPage : ContentPage
    {
        public FormularioPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
