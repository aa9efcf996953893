using System.Collections;
using System.Collections.Generic;

namespace ListViewEx
{
    /// <summary>
    /// Item list behind ListViewEx; ListChanged tells listeners when items are added or changed.
    /// </summary>
    public interface IListViewExItemCollection : IList
    {
        void AddRange(ICollection value);
        void AddRange<T>(ICollection<T> value);

        event ListViewExItemCollectionChangedHandler ListChanged;

        /// <summary>
        /// This method invokes all event handlers when item's property value changes.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        void OnItemChanged(object obj, string propertyName);

        ListViewEx ListView { get; }

        /// <summary>
        /// Factory that builds the list view row shown for one data object.
        /// </summary>
        ListViewExItem createListViewItemForObject(ListViewEx listView, object obj);
    }

    /// <summary>
    /// Signature of ListChanged, with the collection that raised it passed as sender.
    /// </summary>
    public delegate void ListViewExItemCollectionChangedHandler(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args);
}
