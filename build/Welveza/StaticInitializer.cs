/// <summary>
/// The static constructor runs Initialize once before first use; calling Initialize directly runs
/// it again.
/// </summary>
internal class StaticInitializer
{
  static StaticInitializer()
  {
    StaticInitializer.Initialize();
  }

  internal static void Initialize()
  {
    ig2VLpJ25LLn0ChEBO.ViewHost.rA4BaTMo03();
  }
}
