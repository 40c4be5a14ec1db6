using VelveNix.Common;
using VelveNix.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// Configuration class to hold the configuration details.
    /// The path, name and value that is required to persist the configurations in file.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public Configuration(string path, string name, string value)
        {
            Path = path;
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Gets or sets the path of the configuration.Specifies the group of configuration settings to which the current setting belongs.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the name of the configuration.Specifies the name of the configuration setting to save or read.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.of the configuration setting to save or read.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }
    }

    /// <summary>
    /// Configuration manager class to save the settings to file and reads the same based on users
    /// persistent configuration settings are save and read using this class.
    /// </summary>
    public static class ConfigurationManager
    {
        #region Fields
        private static List<Configuration> configurationList;
        private static string configurationFilePath;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes static members of the <see cref="ConfigurationManager"/> class.
        /// </summary>
        static ConfigurationManager()
        {
            // The list must exist before LoadConfigurations adds to it.
            configurationList = new List<Configuration>();            
            configurationFilePath = ResourceManager.ConfigurationFilePath;
            // Runs on first use of the class. A missing or malformed file, or an entry without
            // Path, Name or Value, makes the type initializer throw, and the class stays unusable
            // for the rest of the process.
            LoadConfigurations();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Loads the configurations and stores them in a list
        /// </summary>
        private static void LoadConfigurations()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(configurationFilePath);
            // Only Configuration elements directly under the Configurations root are read. The
            // order of the list follows the file.
            XmlNodeList configurationNodes = doc.SelectNodes("/Configurations/Configuration");
            foreach (XmlNode configurationNode in configurationNodes)
            {
                // The indexer returns the first child with that name. If it is missing, reading
                // InnerText throws a NullReferenceException.
                var path = configurationNode["Path"].InnerText;
                var name = configurationNode["Name"].InnerText;
                var value = configurationNode["Value"].InnerText;
                configurationList.Add(new Configuration(path, name, value));
            }
        }

        /// <summary>
        /// Finds the configuration node with the given path and name.
        /// </summary>
        /// <param name="doc">The configuration document.</param>
        /// <param name="path">The path.</param>
        /// <param name="name">The name.</param>
        /// <returns>The matching node, or null.</returns>
        private static XmlNode FindConfigurationNode(XmlDocument doc, string path, string name)
        {
            // Returns the first entry whose Path and Name both match exactly, comparing case and
            // whitespace. Any later duplicate is never found.
            foreach (XmlNode node in doc.SelectNodes("/Configurations/Configuration"))
            {
                // Any Path child may match, so an entry with several Path elements matches each of
                // them.
                bool pathMatches = node.SelectNodes("Path").Cast<XmlNode>().Any(n => n.InnerText == path);
                bool nameMatches = node.SelectNodes("Name").Cast<XmlNode>().Any(n => n.InnerText == name);
                if (pathMatches && nameMatches)
                {
                    return node;
                }
            }
            return null;
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Saves the configurations.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        public static void SaveConfigurations(List<Configuration> configurations)
        {
            // The file is loaded and saved once per item, so items before a failing one stay
            // written. For example, if the third of five is not found, the first two are already
            // on disk and the last two are not.
            foreach (var configuration in configurations)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configurationFilePath);
                //Searches for the node which has the specified content
                XmlNode configurationNode = FindConfigurationNode(doc, configuration.Path, configuration.Name);

                //if node is null throws exception saying it doesnot exist.
                if (configurationNode != null && configurationNode["Value"] != null)
                {
                    //replaces the old value with new value and updates in the list
                    configurationNode["Value"].InnerText = configuration.Value;
                    // First throws if the file has the entry but the in-memory list does not,
                    // after the node was changed but before the save.
                    configurationList.Where(w => w.Path == configuration.Path && w.Name == configuration.Name).First().Value = configuration.Value;
                }
                else
                {
                    // This method only updates existing entries and never adds new ones.
                    throw new ConfigurationNotFoundException(configuration.Path, configuration.Name);
                }
                // Every item is written immediately, which keeps the file and the list in step
                // item by item.
                doc.Save(configurationFilePath);

            }
        }

        /// <summary>
        /// Saves a particular configuration identified with its path, name and value which are given as parameters.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="System.ArgumentNullException">Path or Name - Configuration value cannot be null.</exception>
        public static void SaveConfiguration(string path, string name, string value)
        {
            // A null path or name throws NullReferenceException from Trim, before the
            // ArgumentNullException below is reached. A blank value such as "  " is rejected.
            if (!string.IsNullOrEmpty(path.Trim()) && !string.IsNullOrEmpty(name.Trim()))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configurationFilePath);
                //Searches for the node which has the specified content
                XmlNode configurationNode = FindConfigurationNode(doc, path, name);

                //if node is not null and value node is not null then replaces the old value with new value and updates in the list 
                if (configurationNode != null && configurationNode["Value"] != null)
                {
                    // A null value sets empty text. The Configuration kept in the list still holds
                    // null until the next load.
                    configurationNode["Value"].InnerText = value;
                    // The list may lack the entry, for example when it was added to the file by
                    // another process. In that case only the file is updated.
                    if (configurationList.Where(config => config.Path == path && config.Name == name).Any())
                    {
                        configurationList.Where(config => config.Path == path && config.Name == name).First().Value = value;
                    }
                }
                //if node is null adds the node and updates the list.
                else
                {
                    // The entry is missing, so it is added under the root. Without a
                    // Configurations root the method throws instead.
                    configurationNode = doc.SelectSingleNode("/Configurations");
                    if (configurationNode != null)
                    {
                        // The child order Path, Name, Value matches the layout that
                        // LoadConfigurations reads.
                        XmlNode confignode = doc.CreateElement("Configuration");
                        XmlNode pathnode = doc.CreateElement("Path");
                        pathnode.InnerText = path;
                        confignode.AppendChild(pathnode);
                        pathnode = doc.CreateElement("Name");
                        pathnode.InnerText = name;
                        confignode.AppendChild(pathnode);
                        pathnode = doc.CreateElement("Value");
                        pathnode.InnerText = value;
                        confignode.AppendChild(pathnode);
                        configurationNode.AppendChild(confignode);
                        configurationList.Add(new Configuration(path, name, value));
                    }
                    else
                    {
                        throw new ConfigurationNotFoundException(path, name);
                    }
                }
                // The save runs only after the node and the list have both been updated.
                doc.Save(configurationFilePath);
            }
            else
            {
                //throws exception for null path and name
                throw new ArgumentNullException("Path or Name", "Configuration value cannot be null.");
            }
        }

        /// <summary>
        /// Gets all the configurations.
        /// </summary>
        /// <returns>List of Configurations</returns>
        public static List<Configuration> GetConfigurations()
        {
            // Returns the live list, not a copy. Changes made by callers affect GetConfiguration
            // results but are not saved to the file.
            return configurationList;
        }

        /// <summary>
        /// Gets a particular configuration based on the path and name.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="name">The name.</param>
        /// <returns>Configuration</returns>
        public static Configuration GetConfiguration(string path, string name)
        {
            // Exact, case-sensitive match. With duplicate entries, the first one loaded wins.
            IEnumerable<Configuration> configurations = configurationList.Where(config => config.Path == path && config.Name == name);
            // The Where result is never null. Count() enumerates the whole list.
            if (configurations != null && configurations.Count() > 0)
            {
                return configurations.First();
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
