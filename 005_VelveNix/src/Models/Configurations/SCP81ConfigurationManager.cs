using System;
using System.Collections.Generic;
using System.IO;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// Keeps the SCP81 parameter sets in one XML file under the local application data folder, with
    /// single-set export and import.
    /// </summary>
    public class SCP81ConfigurationManager
    {               
        /// <summary>
        /// The path is built once per instance, so every manager writes to the same per-user file.
        /// </summary>
        private string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GALVENIX\TCALoader\Resources\Data\SCP81Configurations.xml");              

        /// <summary>
        /// Saves the SCP81 parameter configurations.
        /// </summary>
        /// <param name="configurations">The SCP81 configurations.</param>
        public void Save(List<SCP81> configurations)
        {
            // A null list writes nothing, so the file keeps what it had. An empty list is still
            // written and replaces the saved sets.
            if (configurations != null)
            {
                var serializer = new SerializerDeserializer<List<SCP81>>(fileName);
                serializer.WriteFile(configurations);
            }
        }

        /// <summary>
        /// Reads the saved SCP81 parameter configurations.
        /// </summary>
        /// <returns>SCP81 configurations.</returns>
        public List<SCP81> Read()
        {
            // Reads the whole file; each call builds a new serializer for the same path.
            var serializer = new SerializerDeserializer<List<SCP81>>(fileName);
            return serializer.ReadFile();
        }

        /// <summary>
        /// Exports the SCP81 parameter configuration in .xml format.
        /// </summary>
        /// <param name="exportFileName">Name of the export file.</param>
        /// <param name="configuration">The SCP81 configuration.</param>
        public void Export(string exportFileName, SCP81 configuration)
        {            
            // A null set writes nothing and creates no export file.
            if (configuration != null)
            {
                var serializer = new SerializerDeserializer<SCP81>(exportFileName);
                serializer.WriteFile(configuration);
            }
        }

        /// <summary>
        /// Imports the SCP81 parameter configuration from the file selected by the user.
        /// </summary>
        /// <param name="importFileName">File Path.</param>
        public SCP81 Import(string importFileName)
        {
            // A null or empty path returns null without touching the file system, so callers must
            // handle null.
            if (string.IsNullOrEmpty(importFileName) == false)
            {
                var serializer = new SerializerDeserializer<SCP81>(importFileName);
                return serializer.ReadFile();
            }
            return null;
        }
    }
}
