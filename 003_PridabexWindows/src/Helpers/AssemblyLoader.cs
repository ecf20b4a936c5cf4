using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Pridabex.Windows.Helpers
{
    /// <summary>
    /// Loads the customisation assembly (Pridabex.Custom.dll beside the program), when there is
    /// one, and reads the resources it carries, such as the "Logo" shown next to the Pridabex
    /// logo.
    /// </summary>
    public class AssemblyLoader
    {
        private const string FileName = "Pridabex.Custom.dll";
        private Assembly _assembly;

        public AssemblyLoader Run()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            if (File.Exists(path))
                _assembly = Assembly.LoadFrom(path);
            return this;
        }

        /// <summary>
        /// The named resource of any .resources file of the assembly, or null.
        /// </summary>
        public object GetResource(string name)
        {
            if (_assembly == null)
                return null;
            foreach (string resourceName in _assembly.GetManifestResourceNames())
            {
                if (!resourceName.EndsWith(".resources", StringComparison.Ordinal))
                    continue;
                using (Stream stream = _assembly.GetManifestResourceStream(resourceName))
                using (var reader = new ResourceReader(stream))
                {
                    foreach (DictionaryEntry entry in reader)
                    {
                        if ((string)entry.Key == name)
                            return entry.Value;
                    }
                }
            }
            return null;
        }
    }
}
