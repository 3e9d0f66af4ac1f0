using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
    /// <summary>
    /// A NodeList that overrides the add and remove functions
    /// of the List clas to support a custom behavior 
    /// when adding or removing an element in the list
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class NodeList<T> : List<T>
    {        

        /// <summary>
        /// This event is triggered when an element is added to the nodelist
        /// </summary>
        public event ElementAddedEventHandler ElementAdded;

        /// <summary>
        /// This event is triggered when an element is removed from the nodelist
        /// </summary>
        public event ElementRemovedEventHandler ElementRemoved;

        /// <summary>
        /// Overriding the Add method in order to raise an event 
        /// when an element is added to the nodelist
        /// </summary>
        /// <param name="item"></param>
        new public void Add(T item)
        {
            // These methods hide the List<T> members rather than override them. Calls made through
            // a List<T>, IList<T> or ICollection<T> reference reach the base methods and raise no
            // events. Here the item is already in the list when handlers run.
            base.Add(item);
            if (ElementAdded != null)
            {
                NodeListEventArgs e = new NodeListEventArgs();
                e.Element = item;
                ElementAdded(this, e);
            }
        }

        /// <summary>
        /// Overriding the Add range function
        /// Adds the elements in the colletion to this node list
        /// Raises the ElementAdded event for all added elements
        /// </summary>
        /// <param name="collection"></param>
        new public void AddRange(IEnumerable<T> collection)
        {
            //Since base.AddRange does not trigger the the overridden Add method, 
            //we need to loop through all added elements and trigger the event
            foreach (T node in collection)
            {
                // Handlers run for every item before any item is added, so they see the list
                // without the new items. collection is enumerated twice, here and by
                // base.AddRange, so it must yield the same items both times.
                if (ElementAdded != null)
                {
                    NodeListEventArgs e = new NodeListEventArgs();
                    e.Element = node;
                    ElementAdded(this, e);
                }
            }
            base.AddRange(collection);
        }

        /// <summary>
        /// Overriding the RemoveAt method in order to raise an event 
        /// when an element is removed from the nodelist
        /// </summary>
        /// <param name="index"></param>
        new public void RemoveAt(int index)
        {
            // The element is read before removal because index no longer refers to it afterwards.
            // An out-of-range index throws here, before anything changes.
            object removedObject = this[index];
            base.RemoveAt(index);
            if (ElementRemoved != null)
            {
                NodeListEventArgs e = new NodeListEventArgs();
                e.Element = removedObject;
                ElementRemoved(this, e);
            }
        }

        /// <summary>
        /// Overriding the Remove method in order to raise an event 
        /// when an element is removed from the nodelist
        /// </summary>
        /// <param name="item"></param>
        new public void Remove(T item)
        {
            // The result of base.Remove is ignored, so ElementRemoved is raised even when item was
            // not in the list. Only the first equal item is removed.
            base.Remove(item);
            if (ElementRemoved != null)
            {
                NodeListEventArgs e = new NodeListEventArgs();
                e.Element = item;
                ElementRemoved(this, e);
            }
        }

        /// <summary>
        /// Overriding the RemoveRange method in order to raise an event 
        /// when an element is removed from the list
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        new public void RemoveRange(int index, int count)
        {
            //Since base.RemoveRange(...) does not trigger the the overridden Remove method, 
            //we need to loop through all elements that will be removed and raise the event
            for (int i = index; i < index + count; i++)
            {
                // Events fire in index order while the elements are still in the list. A range
                // reaching past the end throws from the indexer after the earlier events were
                // raised, and nothing is removed.
                if (ElementRemoved != null)
                {
                    object removedObject = this[i];
                    NodeListEventArgs e = new NodeListEventArgs();
                    e.Element = removedObject;
                    ElementRemoved(this, e);
                }
            }
            base.RemoveRange(index, count);
        }

        /// <summary>
        /// Event arguments that will be passed in the 
        /// element added and removed events
        /// </summary>
        public class NodeListEventArgs : EventArgs
        {
            /// <summary>
            /// The element that will be apssed in the event arguments
            /// </summary>
            public object Element { get; set; }
        }

        /// <summary>
        /// Delegate for the element added event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ElementAddedEventHandler(object sender, NodeListEventArgs e);

        /// <summary>
        /// Delegate for the element removed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ElementRemovedEventHandler(object sender, NodeListEventArgs e);
                
        /// <summary>
        /// This is not implemented
        /// If you want to call this method it will throw an exception
        /// </summary>
        /// <param name="match"></param>
        new public void RemoveAll(Predicate<T> match)
        {
            // Every call throws, and nothing is removed.
            throw new NotImplementedException("This function is not implemented in NodeList");
        }

        /// <summary>
        /// Overrides the clear method to raise events 
        /// upon removing. Note that the base.Clear() function 
        /// does not call the overridden Remove function!
        /// </summary>
        new public void Clear()
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Handlers run for every element while all of them are still in the list; the list
                // is emptied only after the last event.
                if (ElementRemoved != null)
                {
                    object removedObject = this[i];
                    NodeListEventArgs e = new NodeListEventArgs();
                    e.Element = removedObject;
                    ElementRemoved(this, e);
                }
            }
            base.Clear();
        }
    }
}
