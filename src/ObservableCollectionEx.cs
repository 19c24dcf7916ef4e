/*
 * Raises collection-change notifications so each subscriber runs on its own thread. A handler
 * whose target is a dispatcher-bound object owned by another thread is invoked through that
 * object's Dispatcher at DataBind priority; every other handler is called directly on the raising
 * thread.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows.Threading;


namespace Elneto.Utilities
{
  public class ObservableCollectionEx<T> : ObservableCollection<T>
  {
    // Default constructor
    public ObservableCollectionEx()
      : base() { }

    // Default constructor for LINQ
    // Enumerable and such
    public ObservableCollectionEx(IEnumerable<T> collection)
      : base(collection) { }

    // Another one for use with Lists
    public ObservableCollectionEx(List<T> collection)
      : base(collection) { }

    public override event NotifyCollectionChangedEventHandler CollectionChanged;

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      // BlockReentrancy marks the collection busy while handlers run, so the base class's
      // reentrancy check applies to changes made from a handler.
      using (BlockReentrancy())
      {
        NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
        if (eventHandler == null)
          return;

        foreach (NotifyCollectionChangedEventHandler handler in eventHandler.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>())
        {
          DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
          // Dispatcher.Invoke waits for the handler to finish, so handlers still run one at a time
          // in subscription order.
          if (dispatcherObject != null && !dispatcherObject.CheckAccess())
            dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
          else
            handler(this, e);
        }
      }
    }
  }
}
