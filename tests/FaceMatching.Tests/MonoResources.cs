using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Lorvolin.FaceMatching.Properties;

namespace FaceMatching.Tests
{
    /// <summary>
    /// Under Mono the generated Properties.Resources of part 005 cannot build its ResourceManager: the
    /// neutral-language lookup reads every assembly attribute, and the WPF ThemeInfo one cannot load.
    /// This hands the class a manager that reads the same embedded resources without that lookup.
    /// </summary>
    internal class MonoResources : ResourceManager
    {
        private readonly ResourceSet _set;

        private MonoResources(Assembly assembly)
        {
            _set = new ResourceSet(assembly.GetManifestResourceStream(
                assembly.GetManifestResourceNames().First(name => name.EndsWith("Properties.Resources.resources"))));
        }

        public override string GetString(string name, CultureInfo culture)
        {
            return _set.GetString(name);
        }

        public static void Install()
        {
            typeof(Resources).GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new MonoResources(typeof(Resources).Assembly));
        }
    }
}
