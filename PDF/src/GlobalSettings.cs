/*
 * Supplies the app name, file version and a version string taken from an environment variable when
 * it is set.
 */
namespace PDF
{
    public static class App
    {
        public static string Version { get; set; } =
            System.Environment.GetEnvironmentVariable("INSTALLER_APP_VERSION") ?? "1.0.0";

        public const string AssemblyFileVersion = "1.0.0.0";
        public const string AppName = "PDFWinner";
    }

    public static class GlobalSettings
    {
        /// <summary>
        /// Read once when GlobalSettings initializes, so later assignments to App.Version do not
        /// change it.
        /// </summary>
        public static string currentAppVersion = App.Version;
    }
}
