/*
 * Extension methods that read an assembly's identity, giving its full display name and a version
 * string that prefers the informational version attribute.
 */
using System.Reflection;

namespace ObsaDex.CloudServices.Sdk.Common
{
    public static class AssemblyInfoExtensions
    {
        public static string GetTitle(this Assembly assembly)
        {
            return assembly.FullName;
        }
		
		public static string GetVersion(this Assembly assembly)
		{
		    var attribute = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
		    if (attribute != null)
		    {
		        return attribute.InformationalVersion;
            }
            
            var name = assembly.GetName();
		    return $"Executing Assembly version: {name.Version}";
		}
    }
}
