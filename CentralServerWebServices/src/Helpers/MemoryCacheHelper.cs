/*
 * Wraps one shared, process-wide MemoryCache so callers can test for, read and add entries, using
 * keys built from a reflected type name and method name joined by three underscores.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;  //You need define this reference since this is not included by default   

namespace CentralServerWebServices.Helpers
{
  public static class MemoryCacheHelper
  {
    private static MemoryCache _cache = new MemoryCache("WebServicesApiCache");

    public static bool Contains(string key)
    {
      return _cache.Contains(key);
    }

    public static object Get(string key)
    {
      if (_cache.Contains(key))
      {
        return _cache.Get(key);
      }

      // Reading a missing key throws ApplicationException, so callers check Contains first.
      throw new ApplicationException("No key in cache to return!");
    }

    /// <summary>
    /// Returns the value already cached under the key, or null when this call added it; new entries
    /// expire 15 minutes after insertion, however often they are read.
    /// </summary>
    public static object AddOrGetExisting(string key, object cacheValue)
    {
      return _cache.AddOrGetExisting(key, cacheValue, new CacheItemPolicy
      {
        AbsoluteExpiration = DateTime.Now.AddMinutes(15)
      });
    }

    internal static string FormatKeyFromMethod(MethodBase mb)
    {
      return string.Format("{0}___{1}", mb.ReflectedType.Name, mb.Name);
    }
  }
}
