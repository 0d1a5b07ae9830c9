/*
 * Defines the three edit states and registers DocStatus as an attached WPF dependency property,
 * which the controller sets on tab header panels.
 */
using System.Windows;

namespace TabsStudioTrackEd
{
    public enum DocStatus
    {
        Fresh,
        Dirty,
        Saved
    }

    public class Properties
    {
        public static readonly DependencyProperty DocStatusProperty;

        static Properties()
        {
            DocStatusProperty = DependencyProperty.RegisterAttached("DocStatus", typeof(DocStatus), typeof(Properties));
        }

        public static void SetDocStatus(UIElement element, DocStatus value)
        {
            element.SetValue(DocStatusProperty, value);
        }
    }
}
