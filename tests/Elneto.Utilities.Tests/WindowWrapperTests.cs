/*
 * Checks that WindowWrapper lets a window handle serve as the owner of a modal dialog.
 */
using System.Windows.Forms;
using Elneto.Utilities;
using Xunit;

namespace Elneto.Utilities.Tests
{
    public class WindowWrapperTests
    {
        [Fact]
        public void DialogShownWithAWrappedHandleIsOwnedByThatWindow()
        {
            using (var owner = new Form())
            using (var dialog = new Form())
            {
                // The dialog closes itself as soon as it is shown, so ShowDialog returns without
                // user input.
                dialog.Shown += (sender, e) => dialog.Close();
                dialog.ShowDialog(new WindowWrapper(owner.Handle));
                Assert.Same(owner, dialog.Owner);
            }
        }
    }
}
