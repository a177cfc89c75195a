using System;

/// <summary>
/// What this build is, for the version watermark.
/// </summary>
public class BuildInfo
{
	static BuildInfo instance;

	public static BuildInfo Instance
	{
		get {
			if (instance == null) {
				instance = new BuildInfo();
			}
			return instance;
		}
	}

	/// <summary>
	/// The game assembly's version, e.g. "1.0.0".
	/// </summary>
	public string PrettyVersion { get; private set; }

	BuildInfo()
	{
		Version version = typeof(BuildInfo).Assembly.GetName().Version;
		PrettyVersion = version.Revision > 0 ? version.ToString(4) : version.ToString(3);
	}
}
