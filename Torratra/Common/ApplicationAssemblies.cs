/*
 * Finds embedded resources by loading an assembly named after an Assemblies enum value, listing
 * its manifest resource names, and opening the first name that contains the requested file name.
 * Each method loads the assembly again through GetAssembly; nothing is cached.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torratra.Common {
    public static class ApplicationAssemblies {
        public static Assembly GetAssembly(Assemblies assembly) {
            return Assembly.Load(assembly.ToString());
        }

        public static string[] GetAllAssemblyResourceNames(Assemblies assembly) {
            string[] resourceFromEachAssembly = null;
            var requestedAssembly = GetAssembly(assembly);
            if (requestedAssembly != null) {
                resourceFromEachAssembly = requestedAssembly.GetManifestResourceNames();
            }
            return resourceFromEachAssembly;
        }

        public static Stream GetResourceStreamFromAssembly(Assemblies assembly, string fileName) {
            Stream returnStream = null;
            var allResources = GetAllAssemblyResourceNames(assembly);
            if (allResources != null && allResources.Any()) {
                foreach (var resource in allResources) {
                    // Names are checked in manifest order with a substring match, so "a.json" also
                    // matches "data.json". The first match wins, and the method returns null when
                    // no name matches.
                    if (resource.Contains(fileName)) {
                        returnStream = GetAssembly(assembly).GetManifestResourceStream(resource);
                        break;
                    }
                }
            }
            return returnStream;
        }
    }
}
