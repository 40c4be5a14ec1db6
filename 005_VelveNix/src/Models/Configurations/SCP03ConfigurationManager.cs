using System;
using System.Collections.Generic;
using System.IO;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// Used for persisting the SCP configurations as and when required for modification and deletion.
    /// </summary>
    public class SCP03ConfigurationManager
    {
        /// <summary>
        /// The SCP03 sets have their own file. Its XML root follows the serialized List of SCP03.
        /// </summary>
        private string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GALVENIX\TCALoader\Resources\Data\SCP03Configurations.xml");

        /// <summary>
        /// Saves the SCP parameter configurations.
        /// </summary>
        /// <param name="configurations">The SCP configurations.</param>
        public void Save(List<SCP03> configurations)
        {
            // A null list changes nothing. An empty list replaces the file with no sets.
            if (configurations != null)
            {
                var serializer = new SerializerDeserializer<List<SCP03>>(fileName);
                serializer.WriteFile(configurations);
            }
        }

        /// <summary>
        /// Reads the saved SCP parameter configurations.
        /// </summary>
        /// <returns>SCP configurations.</returns>
        public List<SCP03> Read()
        {
            // Reads all SCP03 sets from that file in one call.
            var serializer = new SerializerDeserializer<List<SCP03>>(fileName);
            return serializer.ReadFile();
        }

        /// <summary>
        /// Exports the SCP03 parameter configuration in .xml format.
        /// </summary>
        /// <param name="exportFileName">Name of the export file.</param>
        /// <param name="configuration">The SCP parameter configuration.</param>
        public void Export(string exportFileName, SCP03 configuration)
        {            
            // A null set writes nothing. The export file is not created.
            if (configuration != null)
            {
                var serializer = new SerializerDeserializer<SCP03>(exportFileName);
                serializer.WriteFile(configuration);
            }
        }

        /// <summary>
        /// Imports the SCP parameter configuration from the file selected by the user.
        /// </summary>
        /// <param name="importFileName">File Path.</param>
        public SCP03 Import(string importFileName)
        {
            // A null or empty path returns null, so callers must check the result before using it.
            if (string.IsNullOrEmpty(importFileName) == false)
            {
                var serializer = new SerializerDeserializer<SCP03>(importFileName);
                return serializer.ReadFile();
            }
            return null;
        }
    }
}
