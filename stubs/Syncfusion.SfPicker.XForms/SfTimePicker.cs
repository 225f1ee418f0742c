// Stand-in for Syncfusion's SfTimePicker (Syncfusion.SfPicker.XForms): a view around a Xamarin.Forms TimePicker with the members the app's XAML sets.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public class SfTimePicker : ContentView
    {
        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(TimeFormat), typeof(SfTimePicker), TimeFormat.HH_mm_ss);
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(SfTimePicker), TimeSpan.Zero, BindingMode.TwoWay);

        public SfTimePicker()
        {
            var picker = new TimePicker();
            picker.SetBinding(TimePicker.TimeProperty, new Binding(nameof(Time), BindingMode.TwoWay, source: this));
            Content = picker;
        }

        /// <summary>
        /// Format is only stored; the inner TimePicker ignores it, unlike Syncfusion's, which
        /// displays by it.
        /// </summary>
        public TimeFormat Format { get => (TimeFormat)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
    }
}
