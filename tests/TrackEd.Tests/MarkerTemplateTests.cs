/*
 * Loads two marker templates through the add-in's private LoadString, wraps each in a
 * ResourceDictionary with the add-in's namespace declarations, and parses it. Every Binding must
 * point at Properties.DocStatusProperty through a prefix mapped to its assembly, and every
 * DataTrigger Value must name a DocStatus member.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace TabsStudioTrackEd.Tests
{
    public class MarkerTemplateTests
    {
        [Fact]
        public void EachMarkerTemplateBindsToDocStatusAndComparesWithItsNames()
        {
            var addin = new TrackEd();
            MethodInfo loadString = typeof(TrackEd).GetMethod("LoadString", BindingFlags.NonPublic | BindingFlags.Static);
            // For namespace N in assembly A this reads clr-namespace:N;assembly=A.
            string expectedNamespace = "clr-namespace:" + typeof(Properties).Namespace + ";assembly=" + typeof(Properties).Assembly.GetName().Name;

            foreach (string resource in new[] { "TabNameModificationMarkerTemplate.xml", "TabExtensionModificationMarkerTemplate.xml" })
            {
                string setter = (string)loadString.Invoke(null, new object[] { resource });
                // Parse throws if the template uses a prefix that the add-in does not declare.
                XElement root = XElement.Parse("<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" "
                    + addin.GetNamespacesForResourceDictionary() + ">" + setter + "</ResourceDictionary>");

                var bindings = root.Descendants().SelectMany(e => e.Attributes(), (e, a) => new { e, a })
                    .Where(x => x.a.Value.StartsWith("{Binding")).ToList();
                Assert.NotEmpty(bindings);
                foreach (var b in bindings)
                {
                    // Path=(p:Owner.Name) yields the groups p, Owner and Name.
                    Match m = Regex.Match(b.a.Value, @"Path=\((\w+):(\w+)\.(\w+)\)");
                    Assert.True(m.Success, b.a.Value);
                    Assert.Equal(expectedNamespace, b.e.GetNamespaceOfPrefix(m.Groups[1].Value)?.NamespaceName);
                    Assert.Equal(Properties.DocStatusProperty.OwnerType.Name, m.Groups[2].Value);
                    Assert.Equal(Properties.DocStatusProperty.Name, m.Groups[3].Value);
                }

                var values = root.Descendants().Where(e => e.Name.LocalName == "DataTrigger").Select(e => (string)e.Attribute("Value")).ToList();
                Assert.NotEmpty(values);
                // The second set must lie within the first, so each trigger value must be an enum
                // name, while some names may go unused; a missing Value gives null, which fails.
                Assert.Subset(Enum.GetNames(typeof(DocStatus)).ToHashSet(), values.ToHashSet());
            }
        }
    }
}
