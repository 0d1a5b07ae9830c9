/*
 * Entry point of the add-in. On connection it creates the controller, subscribes to the engine's
 * initialize and tab extension events, and registers a running document table sink whose
 * DocDataChanged calls feed the controller. On disconnection it removes those subscriptions and
 * unregisters the sink with the cookie saved at registration. When the engine initializes, two
 * presentation styles built from embedded XML templates are registered under the name "TrackEd".
 */
using System;
using System.Windows;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TabsStudioExt;

namespace TabsStudioTrackEd
{
    public class TrackEd : ITabsStudioAddin, IStyler
    {
        private ITabsStudioEngine engine;
        private Controller controller;

        // RDT
        private IVsRunningDocumentTable rdt;
        private RunningDocTableEventsSink docEventsSink;
        /// <summary>
        /// Returned by AdviseRunningDocTableEvents and required by UnadviseRunningDocTableEvents in
        /// OnDisconnection.
        /// </summary>
        private uint sinkCookie;

        public void OnConnection(ITabsStudioEngine engine_, EnvDTE80.DTE2 dte)
        {
            engine = engine_;
            controller = new Controller(engine);

            // TabsStudio events
            engine.Initialize += OnInitialize;
            engine.TabExtensionCreated += OnTabExtensionCreated;
            engine.TabExtensionDestroyed += OnTabExtensionDestroyed;
            // RDT events
            IServiceProvider sp = new ServiceProvider(dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            // The table service is obtained by wrapping the DTE object as an OLE service provider.
            rdt = (IVsRunningDocumentTable)sp.GetService(typeof(SVsRunningDocumentTable));
            docEventsSink = new RunningDocTableEventsSink(rdt);
            docEventsSink.DocDataChanged += OnDocDataChanged;
            rdt.AdviseRunningDocTableEvents(docEventsSink, out sinkCookie);
        }

        public void OnDisconnection()
        {
            // TabsStudio events
            engine.Initialize -= OnInitialize;
            engine.TabExtensionCreated -= OnTabExtensionCreated;
            engine.TabExtensionDestroyed -= OnTabExtensionDestroyed;
            // RDT events
            rdt.UnadviseRunningDocTableEvents(sinkCookie);
            docEventsSink.DocDataChanged -= OnDocDataChanged;
        }

        public string GetNamespacesForResourceDictionary()
        {
            // Declares the XAML prefix TabsStudioTrackEd for this project's CLR namespace in the
            // TrackEd assembly, where DocStatus is defined.
            return "xmlns:TabsStudioTrackEd=\"clr-namespace:TabsStudioTrackEd;assembly=TrackEd\"";
        }

        private void OnInitialize(object sender, EventArgs e)
        {
            UpdatePresentationStyle();
        }

        private void OnDocDataChanged(string file, __VSRDTATTRIB a)
        {
            controller.OnDocDataChanged(file, a);
        }

        private void OnTabExtensionCreated(object sender, TabExtensionEventArgs e)
        {
            controller.OnTabExtensionCreated(e);
        }

        private void OnTabExtensionDestroyed(object sender, TabExtensionEventArgs e)
        {
            controller.OnTabExtensionDestroyed(e);
        }

        private void UpdatePresentationStyle()
        {
            Presentation p = new Presentation("", "");
            PresentationStyle s = new PresentationStyle();

            s.Setters.Add(LoadString("TabNameModificationMarkerTemplate.xml"));
            p.Styles.Add("TabsStudio:TabNameModificationMarker", s);

            // A new PresentationStyle is built so the second style does not share the first
            // style's setters.
            s = new PresentationStyle();
            s.Setters.Add(LoadString("TabExtensionModificationMarkerTemplate.xml"));
            p.Styles.Add("TabsStudio:TabExtensionModificationMarker", s);

            engine.UpdatePresentationStyles("TrackEd", p);
        }

        private static string LoadString(string resource)
        {
            // The manifest resource name is the template file name prefixed with "TrackEd.".
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("TrackEd." + resource))
            {
                using (StreamReader sr = new StreamReader(s))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
