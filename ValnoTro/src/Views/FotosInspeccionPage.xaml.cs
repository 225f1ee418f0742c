/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time.
 */
using ValnoTro.Infrastructure.Extensions;
using ValnoTro.ViewModels;
using Xamarin.Forms.Xaml;

namespace ValnoTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FotosInspeccionPage
    {
        public FotosInspeccionPage()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
