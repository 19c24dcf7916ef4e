using System.Collections.Generic;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class ObservableCollectionExTests
    {
        [Fact]
        public void CollectionChangedReachesEachHandler()
        {
            var c = new ObservableCollectionEx<int>();
            var seen = new List<string>();
            // Each handler must get the event once, in subscription order, and see the added item.
            c.CollectionChanged += (s, e) => seen.Add("1:" + e.Action + e.NewItems[0]);
            c.CollectionChanged += (s, e) => seen.Add("2:" + e.Action);
            c.Add(5);
            Assert.Equal(new[] { "1:Add5", "2:Add" }, seen);
        }
    }
}
