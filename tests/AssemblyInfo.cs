using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The Unity stand-in is one engine per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    // The game reads the repository's StreamingAssets/, wherever the tests are built.
    [ModuleInitializer]
    internal static void UseRepositoryData()
    {
        Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(SourceFile())), "StreamingAssets");
    }

    static string SourceFile([CallerFilePath] string path = "") => path;
}
