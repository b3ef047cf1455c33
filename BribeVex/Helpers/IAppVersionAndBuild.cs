namespace BribeVex.Helpers
{
    /// <summary>
    /// Platform contract for the installed app's version name and build number.
    /// </summary>
    public interface IAppVersionAndBuild
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}
