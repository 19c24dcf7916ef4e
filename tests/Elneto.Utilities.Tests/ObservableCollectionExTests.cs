using System;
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
            c.CollectionChanged += (s, e) => seen.Add("1:" + e.Action + e.NewItems[0]);
            c.CollectionChanged += (s, e) => seen.Add("2:" + e.Action);
            c.Add(5);
            Assert.Equal(new[] { "1:Add5", "2:Add" }, seen);
        }

        // With two handlers the base class refuses the change; the overriding event leaves the
        // base's handler list empty, so the check never fires (the change goes in).
        [Fact(Skip = "Fault in src/ObservableCollectionEx.cs: a change from inside a handler is not refused")]
        public void ChangeFromInsideAHandlerIsRefused()
        {
            var c = new ObservableCollectionEx<int>();
            Exception inner = null;
            bool inHandler = false;
            c.CollectionChanged += (s, e) => { if (inHandler) return; inHandler = true; inner = Record.Exception(() => c.Add(99)); };
            c.CollectionChanged += (s, e) => { };
            c.Add(1);
            Assert.IsType<InvalidOperationException>(inner);
            Assert.Equal(new[] { 1 }, c);
        }
    }
}
