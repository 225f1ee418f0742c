// Stand-in for PancakeView (Xamarin.Forms.PancakeView): a ContentView with the CornerRadius, Border and Shadow the app's XAML sets.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));
        public static readonly BindableProperty BorderProperty = BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null, propertyChanged: InheritContext);
        public static readonly BindableProperty ShadowProperty = BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView), null, propertyChanged: InheritContext);

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Border Border { get => (Border)GetValue(BorderProperty); set => SetValue(BorderProperty, value); }
        public DropShadow Shadow { get => (DropShadow)GetValue(ShadowProperty); set => SetValue(ShadowProperty, value); }

        // Border and Shadow are not in the visual tree, so they follow this view's BindingContext by hand.
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Border != null) SetInheritedBindingContext(Border, BindingContext);
            if (Shadow != null) SetInheritedBindingContext(Shadow, BindingContext);
        }

        static void InheritContext(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is BindableObject child) SetInheritedBindingContext(child, bindable.BindingContext);
        }
    }
}
