/*
 * Holds an application's name and version as two public fields set once by the constructor.
 */
namespace NixService.Applications
{
    public class ApplicationInfo
    {
        public string appName;
        public string appVersion;

        public ApplicationInfo(string _appName, string _appVersion)
        {
            this.appName = _appName;
            this.appVersion = _appVersion;
        }
    }
}
