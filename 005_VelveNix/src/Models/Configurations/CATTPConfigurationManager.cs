/*
 * Persists CATTP settings as XML through the generic SerializerDeserializer. The whole list goes
 * to one fixed file, while a single configuration can be exported to or imported from any path the
 * caller names. Each call builds a fresh serializer bound to its path, so the only state kept
 * between calls is the fixed file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using VelveNix.Common;

namespace VelveNix.Models.Configurations
{
    public class CATTPConfigurationManager
    {
        /// <summary>
        /// The full path is the local application data folder with the fixed relative path appended
        /// by plain string concatenation.
        /// </summary>
        string fileName = Path.Combine(string.Concat(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                                                    @"\GALVENIX\TCALoader\Resources\Data\CATTPConfigurations.xml"));
        public void Save(List<CATTP> configurations)
        {
            // A null list writes nothing, so the existing file stays as it was.
            if (configurations != null)
            {
                SerializerDeserializer<List<CATTP>> List_SerializerDeserializer = new SerializerDeserializer<List<CATTP>>(fileName);
                List_SerializerDeserializer.WriteFile(configurations);
            }
        }
        public List<CATTP> Read()
        {
            SerializerDeserializer<List<CATTP>> List_SerializerDeserializer = new SerializerDeserializer<List<CATTP>>(fileName);
            return List_SerializerDeserializer.ReadFile();
        }
        public void Export(string exportFileName, CATTP configuration)
        {
            if (configuration != null)
            {
                SerializerDeserializer<CATTP> List_SerializerDeserializer = new SerializerDeserializer<CATTP>(exportFileName);
                List_SerializerDeserializer.WriteFile(configuration);
            }
        }
        public CATTP Import(string importFileName)
        {
            if (!string.IsNullOrEmpty(importFileName))
            {
                SerializerDeserializer<CATTP> List_SerializerDeserializer = new SerializerDeserializer<CATTP>(importFileName);
                return List_SerializerDeserializer.ReadFile();
            }
            return null;
        }
    }
}
