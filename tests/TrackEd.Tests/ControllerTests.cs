/*
 * Feeds a Controller document-data notices for one file and reads its private docs dictionary
 * after each notice to check the resulting status. Paths change case between calls, so the steps
 * pass only if docs matches file names ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using TabsStudioExt;
using Xunit;

namespace TabsStudioTrackEd.Tests
{
    public class ControllerTests
    {
        // The host's engine with no tab open, so that status changes reach no WPF panel.
        class NoTabsEngine : ITabsStudioEngine
        {
            /// <summary>
            /// Empty accessors discard any handler the Controller attaches, so none of these events
            /// ever fires.
            /// </summary>
            public event EventHandler Initialize { add { } remove { } }
            public event EventHandler<TabExtensionEventArgs> TabExtensionCreated { add { } remove { } }
            public event EventHandler<TabExtensionEventArgs> TabExtensionDestroyed { add { } remove { } }
            public List<Tabs> ReturnTabs() { return new List<Tabs>(); }
            public void UpdatePresentationStyles(string key, Presentation presentation) { }
        }

        [Fact]
        public void NoticesMoveEachFileThroughFreshDirtySaved()
        {
            var controller = new Controller(new NoTabsEngine());
            // GetField returns null if the field is renamed, and this line then throws.
            var docs = (Dictionary<string, DocStatus>)typeof(Controller).GetField("docs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);

            controller.OnDocDataChanged(@"C:\a.cs", __VSRDTATTRIB.RDTA_DocDataIsNotDirty);
            Assert.Equal(DocStatus.Fresh, docs[@"C:\a.cs"]);
            controller.OnDocDataChanged(@"C:\a.cs", __VSRDTATTRIB.RDTA_DocDataIsDirty);
            Assert.Equal(DocStatus.Dirty, docs[@"C:\A.CS"]);
            // A not-dirty notice on a Dirty file gives Saved, and one more not-dirty notice turns
            // Saved back into Fresh.
            controller.OnDocDataChanged(@"c:\A.cs", __VSRDTATTRIB.RDTA_DocDataIsNotDirty);
            Assert.Equal(DocStatus.Saved, docs[@"C:\a.cs"]);
            controller.OnDocDataChanged(@"C:\a.cs", __VSRDTATTRIB.RDTA_DocDataIsNotDirty);
            Assert.Equal(DocStatus.Fresh, docs[@"C:\a.cs"]);
            controller.OnDocDataChanged(@"C:\a.cs", __VSRDTATTRIB.RDTA_DocDataIsDirty);
            // A reload after edits gives Fresh, not Saved.
            controller.OnDocDataChanged(@"C:\a.cs", __VSRDTATTRIB.RDTA_DocDataReloaded);
            Assert.Equal(DocStatus.Fresh, docs[@"C:\a.cs"]);
        }
    }
}
