/// <summary>
/// Holds the bundle identifier as a static and the version as an instance field.
/// </summary>
public class CurrentBundleVersion
{
	public static readonly string bundleIdentifier = "com.zallarel.StratoPro";
	public readonly string version = "1.0";
}
