// Stand-in for the extension API assembly that the tab-manager host ships. It holds only the
// members that the add-in calls, so that the add-in compiles; the host hands in the real engine.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TabsStudioExt
{
    public interface ITabsStudioAddin
    {
        void OnConnection(ITabsStudioEngine engine, EnvDTE80.DTE2 dte);
        void OnDisconnection();
    }

    public interface IStyler
    {
        string GetNamespacesForResourceDictionary();
    }

    public interface ITabsStudioEngine
    {
        event EventHandler Initialize;
        event EventHandler<TabExtensionEventArgs> TabExtensionCreated;
        event EventHandler<TabExtensionEventArgs> TabExtensionDestroyed;

        List<Tabs> ReturnTabs();

        void UpdatePresentationStyles(string key, Presentation presentation);
    }

    public class Tabs
    {
        public List<Tab> TabList { get; } = new List<Tab>();
    }

    public class Tab
    {
        public List<TabExtension> TabExtensions { get; } = new List<TabExtension>();
        public TabItem TabItem { get; set; }
    }

    public class TabExtension
    {
        public EnvDTE.Window Window { get; set; }
        public FrameworkElement Label { get; set; }
    }

    public class TabExtensionEventArgs : EventArgs
    {
        public Tab Tab { get; set; }
        public TabExtension TabExtension { get; set; }
    }

    public class Presentation
    {
        public Presentation(string name, string description)
        {
        }

        public Dictionary<string, PresentationStyle> Styles { get; } = new Dictionary<string, PresentationStyle>();
    }

    public class PresentationStyle
    {
        public List<string> Setters { get; } = new List<string>();
    }
}
