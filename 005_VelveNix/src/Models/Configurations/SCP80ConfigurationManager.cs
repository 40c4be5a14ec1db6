using System;
using System.Collections.Generic;
using System.IO;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// Keeps the SCP80 parameter sets in one local XML file, with single-set export and import.
    /// </summary>
    public class SCP80ConfigurationManager
    {
        #region Private fields
        /// <summary>
        /// Each protocol variant has its own file, so the SCP80 sets never mix with the others.
        /// </summary>
        private string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GALVENIX\TCALoader\Resources\Data\SCP80Configurations.xml");                
        #endregion
        #region Public Methods
        /// <summary>
        /// Saves the SCP80 parameter configurations.
        /// </summary>
        /// <param name="configurations">The SCP80 configurations.</param>
        public void Save(List<SCP80> configurations)
        {
            // A null list writes nothing and keeps the file. An empty list is written and removes
            // every saved set.
            if (configurations != null)
            {
                var serializer = new SerializerDeserializer<List<SCP80>>(fileName);
                serializer.WriteFile(configurations);
            }
        }
        /// <summary>
        /// Reads the saved SCP80 parameter configurations.
        /// </summary>
        /// <returns>SCP80 configurations.</returns>
        public List<SCP80> Read()
        {
            // Returns the full list that was saved, in the order it was saved.
            var serializer = new SerializerDeserializer<List<SCP80>>(fileName);
            return serializer.ReadFile();
        }
        /// <summary>
        /// Exports the SCP80 parameter configuration in .xml format.
        /// </summary>
        /// <param name="exportFileName">Name of the export file.</param>
        /// <param name="configuration">The SCP80 configuration.</param>
        public void Export(string exportFileName, SCP80 configuration)
        {            
            // A null set writes nothing, and no export file appears at the chosen path.
            if (configuration != null)
            {
                var serializer = new SerializerDeserializer<SCP80>(exportFileName);
                serializer.WriteFile(configuration);
            }
        }
        /// <summary>
        /// Imports the SCP80 parameter configuration from the file selected by the user.
        /// </summary>
        /// <param name="importFileName">File Path.</param>
        public SCP80 Import(string importFileName)
        {
            // A null or empty path returns null without reading anything.
            if (string.IsNullOrEmpty(importFileName) == false)
            {
                var serializer = new SerializerDeserializer<SCP80>(importFileName);
                return serializer.ReadFile();
            }
            return null;
        }
        #endregion
    }
}
