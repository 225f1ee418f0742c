// Stand-in for Syncfusion's SuggestionMode and MultiSelectMode enums (Syncfusion.SfAutoComplete.XForms).
namespace Syncfusion.SfAutoComplete.XForms
{
    public enum SuggestionMode
    {
        StartsWith,
        Contains
    }

    public enum MultiSelectMode
    {
        None,
        Token,
        Delimiter
    }
}
