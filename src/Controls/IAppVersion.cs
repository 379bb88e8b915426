namespace ElvaRa.Controls
{
    /// <summary>
    /// The installed app's version and build number.
    /// </summary>
    public interface IAppVersion
    {
        string GetVersion();
        int GetBuild();
    }
}
