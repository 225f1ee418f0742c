// Stand-in for Syncfusion's TimeFormat enum (Syncfusion.SfPicker.XForms): the display formats of SfTimePicker.
namespace Syncfusion.XForms.Pickers
{
    public enum TimeFormat
    {
        h_mm_ss,
        h_mm_tt,
        HH_mm,
        HH_mm_ss
    }
}
