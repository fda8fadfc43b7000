namespace System.Runtime.Versioning
{
	/// <summary>
	/// .NET 5's platform marker, which .NET Framework 4.8 lacks; it only documents the platform.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	internal sealed class SupportedOSPlatformAttribute : Attribute
	{
		public SupportedOSPlatformAttribute(string platformName)
		{
		}
	}
}
