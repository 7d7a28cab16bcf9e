/*
 * Contract for building NuGet package repositories from a source string.
 */
using NuGet;

namespace DortaTor.Csa.Interfaces
{
  public interface IRepositoryFactory
  {
    bool RepositoriesSupportInstall { get; }

    IPackageRepository CreateRepository(string source);
  }
}
