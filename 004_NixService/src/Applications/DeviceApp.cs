/*
 * Describes an app as a serializable record of name, lock status, id, version and icon, with value
 * equality so instances can be compared or used as dictionary and set keys. Equality matches on
 * Name, Id and Version only, so Status and AppIcon never affect it.
 */
using System;
using System.Reflection;

namespace NixService.Applications
{
    public enum DeviceAppStatus
    {
        LOCKED = 0,
        UNLOCKED = 1
    }

    [Serializable]
    [Obfuscation(Exclude = true)]
    public class DeviceApp : IEquatable<DeviceApp>
    {
        public string Name;
        public DeviceAppStatus Status;
        public string Id;
        public string Version;
        public string AppIcon;

        public DeviceApp()
        {
            Name = string.Empty;
            Id = string.Empty;
            Version = string.Empty;
            AppIcon = string.Empty;
        }

        public DeviceApp(string name, DeviceAppStatus status, string id, string version)
        {
            Name = name;
            Status = status;
            Id = id;
            Version = version;
        }

        /// <summary>
        /// The argument must have non-blank Name, Id and Version, so an app with, say, an empty
        /// Version equals nothing, not even itself.
        /// </summary>
        public bool Equals(DeviceApp app)
        {
            return app != null
                   && !string.IsNullOrWhiteSpace(app.Name)
                   && !string.IsNullOrWhiteSpace(app.Id)
                   && !string.IsNullOrWhiteSpace(app.Version)
                   && Name.Equals(app.Name)
                   && Id.Equals(app.Id)
                   && Version.Equals(app.Version);
        }

        public override bool Equals(object app)
        {
            bool e = false;
            if (app != null && app is DeviceApp)
            {
                e = Equals(app as DeviceApp);
            }
            return e;
        }

        /// <summary>
        /// Hashing only Id stays consistent with Equals, since apps that compare equal always share
        /// the same Id.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
