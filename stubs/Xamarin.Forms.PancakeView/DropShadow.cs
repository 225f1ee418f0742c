// Stand-in for PancakeView's DropShadow (Xamarin.Forms.PancakeView): the shadow settings of a PancakeView.
namespace Xamarin.Forms.PancakeView
{
    public class DropShadow : BindableObject
    {
        public static readonly BindableProperty BlurRadiusProperty = BindableProperty.Create(nameof(BlurRadius), typeof(float), typeof(DropShadow), 10f);

        public float BlurRadius { get => (float)GetValue(BlurRadiusProperty); set => SetValue(BlurRadiusProperty, value); }
    }
}
