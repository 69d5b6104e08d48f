using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
    /// <summary>Every test game rolls the same dice, as a run with GAME_RANDOM_SEED does.</summary>
    [ModuleInitializer]
    internal static void FixTheRandomSeed() => System.Environment.SetEnvironmentVariable("GAME_RANDOM_SEED", "0");
}
