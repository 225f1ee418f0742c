using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ValnoTro.Behaviors
{
    /// <summary>
    /// Keeps digits with at most one decimal separator, "." or ",": a change that breaks that is
    /// undone.
    /// </summary>
    public class DecimalEntryBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && !Regex.IsMatch(e.NewTextValue, @"^\d*[.,]?\d*$"))
                ((Entry)sender).Text = e.OldTextValue;
        }
    }
}
