namespace ValnoTro.Behaviors
{
    /// <summary>
    /// Keeps digits with at most one decimal separator, "." or ",": a change that breaks that is
    /// undone.
    /// </summary>
    public class DecimalEntryBehavior : NumericTextBehavior
    {
        protected override string Patron => @"^\d*[.,]?\d*$";
    }
}
