/*
 * Tracks each document's edit state from running document table attribute changes and shows it on
 * the tabs by setting the DocStatus attached property on tab header panels. The docs map keeps the
 * last state per path, and OnDocDataChanged records a state before pushing it to every tab that
 * shows that file. A tab with one extension carries the state on its name panel, and a tab with
 * several carries it on each extension's label panel. The tab extension events reapply cached
 * states when a tab moves between those two layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using TabsStudioExt;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;

namespace TabsStudioTrackEd
{
    class Controller
    {
        private ITabsStudioEngine engine;

        /// <summary>
        /// Keyed by the document path passed to OnDocDataChanged and compared ignoring case;
        /// entries are never removed.
        /// </summary>
        private Dictionary<string, DocStatus> docs;

        public Controller(ITabsStudioEngine engine_)
        {
            engine = engine_;
            docs = new Dictionary<string, DocStatus>(StringComparer.OrdinalIgnoreCase);
        }

        public void OnDocDataChanged(string file, __VSRDTATTRIB a)
        {
            // Any other attribute, or a not-dirty report for a file that was not Dirty, leaves
            // Fresh; e.g. Dirty then NotDirty gives Saved, and a second NotDirty (Saved is not
            // Dirty) gives Fresh.
            DocStatus s = DocStatus.Fresh;
            switch (a)
            {
                case __VSRDTATTRIB.RDTA_DocDataIsDirty:
                    s = DocStatus.Dirty;
                    break;
                case __VSRDTATTRIB.RDTA_DocDataIsNotDirty:
                    if (docs.ContainsKey(file) && docs[file] == DocStatus.Dirty)
                    {
                        s = DocStatus.Saved;
                    }
                    break;
                case __VSRDTATTRIB.RDTA_DocDataReloaded:
                    s = DocStatus.Fresh;
                    break;
            }

            // Stored before the markers are updated so that tabs or extensions created later can
            // read it back through CachedDocStatus.
            docs[file] = s;

            UpdateFileMarker(file, s);
        }

        public void OnTabExtensionCreated(TabExtensionEventArgs e)
        {
            // A tab that has just reached two extensions switches from the name marker to
            // per-extension markers, so the name is reset and each extension gets its own cached
            // status; a later extension gets its own cached status alone.
            if (e.Tab.TabExtensions.Count == 2)
            {
                UpdateTabNameMarker(e.Tab, DocStatus.Fresh);
                UpdateTabExtensionMarker(e.Tab.TabExtensions[0]);
                UpdateTabExtensionMarker(e.Tab.TabExtensions[1]);
            }
            else if (e.Tab.TabExtensions.Count > 2)
            {
                UpdateTabExtensionMarker(e.TabExtension);
            }
        }

        public void OnTabExtensionDestroyed(TabExtensionEventArgs e)
        {
            // Update name marker from remaining tab extension when a tab extension is destroyed
            if (e.Tab.TabExtensions.Count == 2)
            {
                // Of the two listed extensions, takes the one whose window is not the destroyed
                // extension's window, and its cached state goes onto the tab name.
                TabExtension next = (e.Tab.TabExtensions[0].Window == e.TabExtension.Window) ?
                    e.Tab.TabExtensions[1] : e.Tab.TabExtensions[0];

                UpdateTabNameMarker(e.Tab, CachedDocStatus(GetDocumentFullName(next.Window)));
            }
        }

        private void UpdateFileMarker(string file, DocStatus s)
        {
                // Walks every strip and tab: a single-extension tab matching the file gets the
                // state on its name, and a multi-extension tab gets it on each matching extension
                // only.
                foreach (Tabs strip in engine.ReturnTabs())
                {
                    foreach (Tab tab in strip.TabList)
                    {
                        if (tab.TabExtensions.Count == 1 && IsMatch(tab.TabExtensions[0], file))
                        {
                            UpdateTabNameMarker(tab, s);
                        }

                        if (tab.TabExtensions.Count > 1)
                        {
                            foreach (TabExtension ext in tab.TabExtensions)
                            {
                                if (IsMatch(ext, file))
                                {
                                    UpdateTabExtensionMarker(ext, s);
                                }
                            }
                        }
                    }
                }
        }

        private bool IsMatch(TabExtension ext, string file)
        {
            // A null name from GetDocumentFullName never equals a non-null file, so such
            // extensions are never updated here.
            return StringComparer.OrdinalIgnoreCase.Compare(file, GetDocumentFullName(ext.Window)) == 0;
        }

        private string GetDocumentFullName(EnvDTE.Window w)
        {
            // Non-document windows, and document windows whose Document access throws, yield null,
            // which CachedDocStatus reads as Fresh.
            if (w.Type == vsWindowType.vsWindowTypeDocument)
            {
                try
                {
                    return w.Document.FullName;
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        private void UpdateTabNameMarker(Tab tab, DocStatus s)
        {
            // The header must be a DockPanel with at least one child; otherwise the tab is left
            // unmarked.
            DockPanel p = tab.TabItem.Header as DockPanel;
            if (p == null || p.Children.Count < 1)
            {
                return;
            }

            StackPanel panel = p.Children[0] as StackPanel;
            Properties.SetDocStatus(panel, s);
        }

        private void UpdateTabExtensionMarker(TabExtension ext, DocStatus s)
        {
            StackPanel panel = ext.Label.Parent as StackPanel;
            Properties.SetDocStatus(panel, s);
        }

        private void UpdateTabExtensionMarker(TabExtension ext)
        {
            UpdateTabExtensionMarker(ext, CachedDocStatus(GetDocumentFullName(ext.Window)));
        }

        /// <summary>
        /// Null or unknown paths read as Fresh, the same state a reload records.
        /// </summary>
        private DocStatus CachedDocStatus(string file)
        {
            if (file != null && docs.ContainsKey(file))
            {
                return docs[file];
            }
            else
            {
                return DocStatus.Fresh;
            }
        }
    }
}
