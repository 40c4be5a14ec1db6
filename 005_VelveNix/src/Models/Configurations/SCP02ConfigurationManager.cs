using System;
using System.Collections.Generic;
using System.IO;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// Used for persisting the SCP configurations as and when required for modification and deletion.
    /// </summary>
    public class SCP02ConfigurationManager
    {
        /// <summary>
        /// Keeps the SCP02 sets in a file separate from the other protocol files. This class reads
        /// and writes only that file.
        /// </summary>
        private string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GALVENIX\TCALoader\Resources\Data\SCP02Configurations.xml");

        /// <summary>
        /// Saves the SCP parameter configurations.
        /// </summary>
        /// <param name="configurations">The SCP configurations.</param>
        public void Save(List<SCP02> configurations)
        {
            // A null list leaves the file unchanged. An empty list clears all saved SCP02 sets.
            if (configurations != null)
            {
                var serializer = new SerializerDeserializer<List<SCP02>>(fileName);
                serializer.WriteFile(configurations);
            }
        }

        /// <summary>
        /// Reads the saved SCP parameter configurations.
        /// </summary>
        /// <returns>SCP configurations.</returns>
        public List<SCP02> Read()
        {
            // The result is whatever the serializer returns for a missing or empty file. This
            // class adds no handling of its own.
            var serializer = new SerializerDeserializer<List<SCP02>>(fileName);
            return serializer.ReadFile();
        }

        /// <summary>
        /// Exports the SCP02 parameter configuration in .xml format.
        /// </summary>
        /// <param name="exportFileName">Name of the export file.</param>
        /// <param name="configuration">The SCP parameter configuration.</param>
        public void Export(string exportFileName, SCP02 configuration)
        {            
            // Exports one set as a standalone XML document, whose root is the set rather than a
            // list. Only Import on this class reads it back.
            if (configuration != null)
            {
                var serializer = new SerializerDeserializer<SCP02>(exportFileName);
                serializer.WriteFile(configuration);
            }
        }

        /// <summary>
        /// Imports the SCP parameter configuration from the file selected by the user.
        /// </summary>
        /// <param name="importFileName">File Path.</param>
        public SCP02 Import(string importFileName)
        {
            // A null or empty path returns null. Any other path is passed to the serializer
            // unchecked.
            if (string.IsNullOrEmpty(importFileName) == false)
            {
                var serializer = new SerializerDeserializer<SCP02>(importFileName);
                return  serializer.ReadFile();
            }
            return null;
        }
    }
}
