using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using VelveNix.Enums;
using VelveNix.Models.Configurations;

namespace VelveNix.Common
{
    /// <summary>
    /// The settings the whole program shares while it runs: the class byte, the user's choices
    /// (reader, keysets, prompts) and the places of the files it reads.
    /// </summary>
    public static class ResourceManager
    {
        #region Properties

        /// <summary>
        /// Gets or sets the class byte of the commands: 0xA0 in SIM mode, 0x80 otherwise.
        /// </summary>
        public static byte ClassByte { get; set; } = 0x80;

        /// <summary>
        /// Gets or sets a value indicating whether the reader is released after each scan.
        /// </summary>
        public static bool IsReleaseCardReaderAfterScanning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a GlobalPlatform secure channel (SCP02/SCP03)
        /// is chosen; GET RESPONSE then goes with class byte 00.
        /// </summary>
        public static bool IsSCPCondition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user asked not to be asked again before
        /// leaving a screen with unsaved changes.
        /// </summary>
        public static bool IsDoNotPromptAgain { get; set; }

        /// <summary>
        /// Gets or sets the reader chosen in this run; it wins over the saved one.
        /// </summary>
        public static string SelectedReader { get; set; }

        /// <summary>
        /// Gets the general settings file, shipped next to the program.
        /// </summary>
        public static string ConfigurationFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Data", "Configurations.xml"); }
        }

        /// <summary>
        /// Gets the folder of the user manual and the release note.
        /// </summary>
        public static string UserDocs
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserDocs"); }
        }

        /// <summary>
        /// Gets or sets the name of the SCP02 keyset chosen last.
        /// </summary>
        public static string SCP02SelectedKeysetName { get; set; }

        /// <summary>
        /// Gets or sets the name of the SCP03 keyset chosen last.
        /// </summary>
        public static string SCP03SelectedKeysetName { get; set; }

        /// <summary>
        /// Gets or sets the name of the SCP80 keyset chosen last.
        /// </summary>
        public static string SCP80SelectedKeysetName { get; set; }

        /// <summary>
        /// Gets or sets the name of the SCP81 keyset chosen last.
        /// </summary>
        public static string SCP81SelectedKeysetName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the reader to work with: the one chosen in this run, else the saved one
        /// (Design/ReaderName); null when there is none.
        /// </summary>
        public static string GetCardReaderName()
        {
            if (!string.IsNullOrEmpty(SelectedReader))
            {
                return SelectedReader;
            }

            Configuration configuration = ConfigurationManager.GetConfiguration("Design", "ReaderName");
            return configuration == null ? null : configuration.Value;
        }

        /// <summary>
        /// Gets the terminal profile sent at start-up (General/TP) as hex without spaces; the
        /// default profile when none is saved.
        /// </summary>
        public static string GetTP()
        {
            Configuration configuration = ConfigurationManager.GetConfiguration("General", "TP");
            if (configuration == null || string.IsNullOrEmpty(configuration.Value))
            {
                return Constants.Default_TP;
            }

            return configuration.Value.Replace(" ", string.Empty);
        }

        /// <summary>
        /// Gets a value indicating whether the operation mode (General/OperationMode) is SIM.
        /// </summary>
        public static bool IsSIMMode()
        {
            Configuration configuration = ConfigurationManager.GetConfiguration("General", "OperationMode");
            return configuration != null && OperationMode.SIM.ToString().Equals(configuration.Value);
        }

        /// <summary>
        /// Gets the keyset chosen last from the list, else the first of the list.
        /// </summary>
        public static SCP02 GetSelectedSCP02Keyset(ObservableCollection<SCP02> keysets)
        {
            return keysets.FirstOrDefault(keyset => keyset.Name == SCP02SelectedKeysetName) ?? keysets.FirstOrDefault();
        }

        /// <summary>
        /// Gets the keyset chosen last from the list, else the first of the list.
        /// </summary>
        public static SCP03 GetSelectedSCP03Keyset(ObservableCollection<SCP03> keysets)
        {
            return keysets.FirstOrDefault(keyset => keyset.Name == SCP03SelectedKeysetName) ?? keysets.FirstOrDefault();
        }

        /// <summary>
        /// Gets the keyset chosen last from the list, else the first of the list.
        /// </summary>
        public static SCP80 GetSelectedSCP80Keyset(ObservableCollection<SCP80> keysets)
        {
            return keysets.FirstOrDefault(keyset => keyset.Name == SCP80SelectedKeysetName) ?? keysets.FirstOrDefault();
        }

        /// <summary>
        /// Gets the keyset chosen last from the list, else the first of the list.
        /// </summary>
        public static SCP81 GetSelectedSCP81Keyset(ObservableCollection<SCP81> keysets)
        {
            return keysets.FirstOrDefault(keyset => keyset.Name == SCP81SelectedKeysetName) ?? keysets.FirstOrDefault();
        }

        /// <summary>
        /// Copies an object graph of [Serializable] objects, e.g. a tree of loader or contactless items.
        /// </summary>
        public static T DeepClone<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        #endregion
    }
}
