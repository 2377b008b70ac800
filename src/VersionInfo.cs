/// <summary>
/// Game version facts. versionLoaded is the version of the save being loaded, so loaders can
/// convert data written by older versions.
/// </summary>
public static class VersionInfo {

    public static string versionLoaded;
}
