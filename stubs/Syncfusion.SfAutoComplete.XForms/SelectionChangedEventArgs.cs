// Stand-in for Syncfusion's SelectionChangedEventArgs (Syncfusion.SfAutoComplete.XForms): carries the newly selected item.
using System;

namespace Syncfusion.SfAutoComplete.XForms
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value) => Value = value;

        public object Value { get; }
    }
}
