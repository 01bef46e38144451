/*
 * Checks the version that a freshly loaded copy of the PDF assembly reports, with and without the
 * INSTALLER_APP_VERSION environment variable. Start sets the variable, loads the assembly into its
 * own load context, reads App.Version and GlobalSettings.currentAppVersion by reflection, then
 * restores the variable. The test expects both values to match in each case.
 */
using System;
using System.Runtime.Loader;
using PDF;
using Xunit;

namespace Tests
{
    public class AppTests
    {
        /// <summary>
        /// Loads a fresh copy of the PDF assembly, as a new process would, and reads App.Version and
        /// GlobalSettings.currentAppVersion from it.
        /// </summary>
        private static string[] Start(string? installerVersion)
        {
            var old = Environment.GetEnvironmentVariable("INSTALLER_APP_VERSION");
            try
            {
                Environment.SetEnvironmentVariable("INSTALLER_APP_VERSION", installerVersion);
                // A separate collectible context loads a new copy of the assembly, so its static
                // values are set up again under the current variable rather than reused from the
                // copy already loaded.
                var assembly = new AssemblyLoadContext(null, isCollectible: true)
                    .LoadFromAssemblyPath(typeof(App).Assembly.Location);
                return new[]
                {
                    (string)assembly.GetType("PDF.App")!.GetProperty("Version")!.GetValue(null)!,
                    (string)assembly.GetType("PDF.GlobalSettings")!.GetField("currentAppVersion")!.GetValue(null)!,
                };
            }
            finally
            {
                // Restoring in finally keeps later tests from seeing the changed variable, even if
                // loading or reflection throws.
                Environment.SetEnvironmentVariable("INSTALLER_APP_VERSION", old);
            }
        }

        [Fact]
        public void Version_IsOneByDefault_InstallerVersionOverridesIt_AndGlobalSettingsCopiesIt()
        {
            Assert.Equal(new[] { "1.0.0", "1.0.0" }, Start(null));
            Assert.Equal(new[] { "2.3.4", "2.3.4" }, Start("2.3.4"));
        }
    }
}
