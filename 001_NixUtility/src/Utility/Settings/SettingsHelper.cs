using System;
using System.IO;
using System.Xml.Serialization;
using LoggerdotNET;

namespace Utility.Settings
{
    /// <summary>
    /// Saves and loads NixSettings as XML.
    /// </summary>
    public static class SettingsHelper
    {
        /// <summary>
        /// NixSettings.settings in the program's own folder, where the file store program reads it
        /// too.
        /// </summary>
        private static readonly string DefaultPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NixSettings.settings");

        /// <summary>
        /// Writes the settings to the file; a failure is logged.
        /// </summary>
        /// <param name="settings">The settings to save.</param>
        /// <param name="path">The file, or null for the default file.</param>
        public static void Save(NixSettings settings, string path = null)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(path ?? DefaultPath))
                {
                    new XmlSerializer(typeof(NixSettings)).Serialize(writer, settings);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Reads the settings from the file.
        /// </summary>
        /// <param name="path">The file, or null for the default file.</param>
        /// <returns>The settings, or null when the file is missing or holds no settings.</returns>
        public static NixSettings Load(string path = null)
        {
            try
            {
                using (StreamReader reader = new StreamReader(path ?? DefaultPath))
                {
                    return new XmlSerializer(typeof(NixSettings)).Deserialize(reader) as NixSettings;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
    }
}
