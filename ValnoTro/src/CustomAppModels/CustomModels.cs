/*
 * Model types for the UI: a picker list with its current selection, a group descriptor, a keyed
 * group of items, and an observable collection that can take many items while raising a single
 * change notification. Grouping builds on ObservableCollectionFast, so each group carries its key
 * and can also take bulk adds through AddRangeFast.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ReactiveUI.Fody.Helpers;
using ValnoTro.Data.Entities;

namespace ValnoTro.CustomAppModels
{
    public class CustomModels
    {

        public CustomModels() { }

        public class PickerData
        {
            [Reactive]
            public ObservableCollection<ItemPicker> Items { get; set; }
            [Reactive]
            public ItemPicker ItemSeleccionado { get; set; }
            /// <summary>
            /// The caller's list is copied into a new ObservableCollection, so later changes to
            /// that list are not seen here; ItemSeleccionado starts null.
            /// </summary>
            public PickerData(List<ItemPicker> Items)
            {
                this.Items = new ObservableCollection<ItemPicker>(Items);
            }
        }

        public class ItemPicker
        {
            public long Id { get; set; }
            public string TextoLargo { get; set; }
            public string TextoCorto { get; set; }
            public ItemPicker()
            {
            }

            /// <summary>
            /// Argument order is Id, long text, short text.
            /// </summary>
            public ItemPicker(long Id, string TextoLargo, string TextoCorto)
            {
                this.Id = Id;
                this.TextoCorto = TextoCorto;
                this.TextoLargo = TextoLargo;
            }
        }

        public class Grupo
        {
            public string Name { get; set; }
            public bool GroupExpanded { get; set; }
            public int Order { get; set; }
            public bool IsVisible { get; set; } = true;
        }

        public class Grouping<K, T> : ObservableCollectionFast<T>
        {
            public K Key { get; set; }

            public List<T> CustomItems { get; set; }

            public Grouping(K key, IEnumerable<T> items)
            {
                CustomItems = new List<T>();
                Key = key;
                foreach (var item in items)
                {
                    // Adding to the protected Items list skips InsertItem, so filling the group in
                    // the constructor raises no CollectionChanged events; CustomItems keeps its
                    // own copy and is not updated by later changes to the collection.
                    Items.Add(item);
                    CustomItems.Add(item);
                }
            }

            /// <summary>
            /// Leaves Key at its default and CustomItems null.
            /// </summary>
            public Grouping()
            {

            }
        }


        public class ObservableCollectionFast<T> : ObservableCollection<T>
        {
            private bool _suppressNotification;
            /// <summary>
            /// Only CollectionChanged is held back while the flag is set; property notifications
            /// such as Count still fire from each Add.
            /// </summary>
            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                if (!_suppressNotification)
                {
                    base.OnCollectionChanged(e);
                }
            }
            public void AddRangeFast(IEnumerable<T> list)
            {
                if (list == null)
                    throw new ArgumentNullException("list");
                // With the flag set, every Add in the loop is silent, and then one Reset tells
                // bound views to reload the whole list.
                _suppressNotification = true;
                foreach (T item in list)
                {
                    Add(item);
                }
                _suppressNotification = false;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
