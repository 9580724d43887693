// Stand-in for the GOLD parser engine's resource helper (com.calitha.commons), which no package
// registry serves.
using System.Reflection;
using System.Resources;

namespace com.calitha.commons
{
	public class ResourceUtil
	{
		public static byte[] GetByteArrayResource(Assembly assembly, string baseName, string resourceName)
		{
			return (byte[])new ResourceManager(baseName, assembly).GetObject(resourceName);
		}
	}
}
