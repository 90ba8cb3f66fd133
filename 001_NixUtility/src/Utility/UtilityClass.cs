using System;
using System.IO;
using System.Text;
using Utility.Settings;

namespace Utility
{
    /// <summary>
    /// Helpers that the agent's screens share.
    /// </summary>
    public static class UtilityClass
    {
        /// <summary>
        /// Decodes Base64 text to UTF-8 text.
        /// </summary>
        /// <param name="base64Text">The Base64 text.</param>
        /// <returns>The decoded text.</returns>
        public static string Base64Decode(string base64Text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64Text));
        }

        /// <summary>
        /// Gets the scheme that the settings ask for.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>"https://" when UseHttps is set, else "http://".</returns>
        public static string GetPrefix(NixSettings settings)
        {
            return settings.UseHttps ? "https://" : "http://";
        }

        /// <summary>
        /// Gets the server path of the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="withPrefix">true to put the scheme in front.</param>
        /// <returns>The server path.</returns>
        public static string GetServerPath(NixSettings settings, bool withPrefix)
        {
            return (withPrefix ? GetPrefix(settings) : string.Empty) + settings.ServerPath;
        }

        /// <summary>
        /// Gets the agent's data folder under CommonApplicationData, created when missing.
        /// </summary>
        /// <returns>The folder's path.</returns>
        public static string GetProgramDataFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Nix");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
