/*
 * Listens to running document table events and raises DocDataChanged with the document's moniker
 * for dirty, not-dirty and reload attribute changes. The sink looks each cookie up in the table it
 * was built with. Every handler returns S_OK, and exceptions are shown rather than passed back to
 * the table.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace TabsStudioTrackEd
{
    class RunningDocTableEventsSink : IVsRunningDocTableEvents
    {
        public delegate void DocDataChangedDelegate(string file, __VSRDTATTRIB a);

        public event DocDataChangedDelegate DocDataChanged;

        IVsRunningDocumentTable rdt;

        public RunningDocTableEventsSink(IVsRunningDocumentTable rdt_)
        {
            rdt = rdt_;
        }

        public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
        {
            try
            {
                // grfAttribs is a flag set; the cast value only matches a case when exactly one of
                // the three flags is set, so combined flags raise nothing.
                __VSRDTATTRIB attribute = (__VSRDTATTRIB)grfAttribs;
                switch (attribute)
                {
                    case __VSRDTATTRIB.RDTA_DocDataIsDirty:
                    case __VSRDTATTRIB.RDTA_DocDataIsNotDirty:
                    case __VSRDTATTRIB.RDTA_DocDataReloaded:
                        uint uiVolatileFlags;
                        uint uiReadLocks;
                        uint uiEditLocks;
                        string pbstrMkDocument;
                        IVsHierarchy ppHier;
                        uint pitemid;
                        IntPtr punkDocData;
                        // Looks the cookie up to get the moniker, which the controller uses as its
                        // path key; nothing is raised if the lookup fails.
                        if (rdt.GetDocumentInfo(docCookie, out uiVolatileFlags, out uiReadLocks, out uiEditLocks, out pbstrMkDocument, out ppHier, out pitemid, out punkDocData) == VSConstants.S_OK)
                        {
                            // The document data is not used, so the reference it comes with is
                            // released.
                            if (punkDocData != IntPtr.Zero)
                            {
                                Marshal.Release(punkDocData);
                            }
                            if (DocDataChanged != null)
                            {
                                DocDataChanged(pbstrMkDocument, attribute);
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is shown and swallowed, and S_OK is still returned below so the
                // table keeps delivering events.
                System.Windows.MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace, "TrackEd (Unhandled exception)", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The remaining event handlers take no action and report S_OK.
        /// </summary>
        public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterSave(uint docCookie)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            return VSConstants.S_OK;
        }
    }
}
