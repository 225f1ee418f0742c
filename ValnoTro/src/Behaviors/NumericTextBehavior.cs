/*
 * Attaches to an Entry and, on each text change, puts the previous text back when the new text
 * fails Patron. Subclasses widen what passes by overriding Patron.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ValnoTro.Behaviors
{
    /// <summary>
    /// Keeps only digits: a change that adds anything else is undone.
    /// </summary>
    public class NumericTextBehavior : Behavior<Entry>
    {
        protected virtual string Patron => @"^\d*$";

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

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Null or empty text always passes, so the field can be cleared. Example: typing "a"
            // after "12" sets Text back to "12". That raises TextChanged again with "12", which
            // passes.
            if (!string.IsNullOrEmpty(e.NewTextValue) && !Regex.IsMatch(e.NewTextValue, Patron))
                ((Entry)sender).Text = e.OldTextValue;
        }
    }
}
