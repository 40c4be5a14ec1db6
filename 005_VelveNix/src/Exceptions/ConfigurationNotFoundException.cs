using System;

namespace VelveNix.Exceptions
{
    /// <summary>
    /// A general setting (path and name) is not in the settings file.
    /// </summary>
    [Serializable]
    public class ConfigurationNotFoundException : VelveNixException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationNotFoundException"/> class.
        /// </summary>
        /// <param name="path">The group of the setting.</param>
        /// <param name="name">The name of the setting.</param>
        public ConfigurationNotFoundException(string path, string name)
            : base(string.Format("Configuration '{0}/{1}' not found.", path, name))
        {
            Path = path;
            Name = name;
        }

        /// <summary>
        /// Gets the group of the missing setting.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the name of the missing setting.
        /// </summary>
        public string Name { get; private set; }
    }
}
