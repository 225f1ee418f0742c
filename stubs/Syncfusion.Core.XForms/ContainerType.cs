// Stand-in for Syncfusion's ContainerType enum (Syncfusion.Core.XForms): the container styles of SfTextInputLayout.
namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Filled,
        Outlined,
        None
    }
}
