// Stand-in for Syncfusion's LabelStyle (Syncfusion.Core.XForms): the hint label style set on SfTextInputLayout.HintLabelStyle.
namespace Syncfusion.XForms.TextInputLayout
{
    public class LabelStyle
    {
        public double FontSize { get; set; }
    }
}
