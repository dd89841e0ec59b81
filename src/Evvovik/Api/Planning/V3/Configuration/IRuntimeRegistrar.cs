/*
 * Contract for adding probing entries, either a directory path or a full assembly file name.
 */
namespace Evvovik.Api.Planning.V3.Configuration {
  public interface IRuntimeRegistrar {
    void AddProbingPath(string path);
    void AddProbingAssembly(string fullFileName);
  }
}
