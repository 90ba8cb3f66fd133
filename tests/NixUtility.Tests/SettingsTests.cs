/*
 * Exercises the settings layer through its public calls: a save and load round trip through a
 * temporary file, string encryption with a key, and the choice of a network adapter identifier.
 * Each test builds its own inputs, so none relies on another's state.
 */
using System.Collections.Generic;
using System.IO;
using Utility.Common;
using Utility.Enums;
using Utility.Model;
using Utility.Settings;
using Xunit;

namespace NixUtility.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ExportedSettingsImportWithEveryValue()
        {
            string path = Path.GetTempFileName();
            NixSettings settings = new NixSettings
            {
                CustomerID = "C1",
                DeviceID = "D2",
                DeviceName = "Desk",
                Password = MD5.EncryptString("secret", "selriRen"),
                ServerPath = "server.example/nix",
                UseHttps = true,
                EnableMailbox = true,
                EnableNix = true,
                NetworkID = "00-11-22-33-44-55",
                RSPermission = RSPermission.Prompt
            };

            // Each value set above is compared after the reload, so one dropped by saving or
            // loading fails the test.
            SettingsHelper.Save(settings, path);
            NixSettings loaded = SettingsHelper.Load(path);

            Assert.Equal(settings.CustomerID, loaded.CustomerID);
            Assert.Equal(settings.DeviceID, loaded.DeviceID);
            Assert.Equal(settings.DeviceName, loaded.DeviceName);
            Assert.Equal(settings.Password, loaded.Password);
            Assert.Equal(settings.ServerPath, loaded.ServerPath);
            Assert.True(loaded.UseHttps);
            Assert.True(loaded.EnableMailbox);
            Assert.True(loaded.EnableNix);
            Assert.Equal(settings.NetworkID, loaded.NetworkID);
            Assert.Equal(RSPermission.Prompt, loaded.RSPermission);

            // The same file is then reused: Load returns null both for text that is not settings
            // and, once the file is deleted, for a missing path.
            File.WriteAllText(path, "not settings");
            Assert.Null(SettingsHelper.Load(path));
            File.Delete(path);
            Assert.Null(SettingsHelper.Load(path));
        }

        [Fact]
        public void PasswordIsStoredEncryptedAndDecryptsWithTheKey()
        {
            string encrypted = MD5.EncryptString("p4ss word", "selriRen");

            // The ciphertext must differ from the input, and decrypting with the same key must
            // restore it, space included.
            Assert.NotEqual("p4ss word", encrypted);
            Assert.Equal("p4ss word", MD5.DecryptString(encrypted, "selriRen"));
        }

        [Fact]
        public void GetMacPrefersTheStoredNetworkIdElseTheFirstAdapter()
        {
            List<NetworkIDModel> adapters = new List<NetworkIDModel>
            {
                new NetworkIDModel("Ethernet", "AA"),
                new NetworkIDModel("Wi-Fi", "BB")
            };

            // When NetworkID matches an adapter's value, that value wins; "CC" matches none, so
            // the first adapter's "AA" comes back.
            Assert.Equal("BB", AssetTrackingInfo.GetMac(new NixSettings { NetworkID = "BB" }, adapters));
            Assert.Equal("AA", AssetTrackingInfo.GetMac(new NixSettings { NetworkID = "CC" }, adapters));
        }
    }
}
