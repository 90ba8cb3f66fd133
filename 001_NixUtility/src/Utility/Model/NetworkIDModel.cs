/*
 * Holds a name and a MAC address string, storing both exactly as passed, with no checks.
 */
using Utility.Model;
namespace Utility.Model
{
    public class NetworkIDModel : IDModel
    {
        public NetworkIDModel(string name, string macAddress)
        {
            this.Name = name;
            this.MacAddress = macAddress;
        }

        public string MacAddress { get; set; }
    }
}
