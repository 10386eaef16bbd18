using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanvaRen.Tests
{
    /// <summary>
    /// Points the stand-ins' data folder at a fresh temporary folder before any test runs; the
    /// library's paths join folders with "\\", so file names are built the same way here.
    /// </summary>
    internal static class TestData
    {
        public static readonly string AppData = Path.Combine(Path.GetTempPath(), "lanvaren-tests-" + Guid.NewGuid().ToString("N")) + "/";

        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("LANVAREN_APPDATA", AppData);
        }
    }
}
