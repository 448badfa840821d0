/*
 * Build<T> places no constraint on T and takes no arguments.
 */
namespace DPA.Core.SolutionComponents
{
  public interface ISolutionScopeComponent
  {
    T Build<T>();
  }
}
