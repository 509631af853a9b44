/*
 * Gives each test a fresh temporary folder and points XDG_CONFIG_HOME at an appdata folder inside
 * it, clearing the variable and deleting the folder on Dispose. The variable is process-wide, so
 * the assembly attribute below turns off parallel test runs to keep tests from overwriting each
 * other's setting.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh folder per test, with this user's application data redirected into it.
    /// </summary>
    public sealed class TestFolder : IDisposable
    {
        public readonly string Path;

        public TestFolder(string Parent = null)
        {
            Path = System.IO.Path.Combine(Parent ?? System.IO.Path.GetTempPath(), "ehtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            // Only the variable is set here; the appdata folder itself is not created.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(Path, "appdata"));
        }

        public string Sub(string Name)
        {
            return Directory.CreateDirectory(System.IO.Path.Combine(Path, Name)).FullName;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Directory.Delete(Path, true);
        }
    }
}
