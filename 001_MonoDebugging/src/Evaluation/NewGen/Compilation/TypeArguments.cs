/*
 * Holds generic type-argument names for a type and for a method, and either array may be null.
 */
namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  public readonly struct TypeArguments
  {
    public string[] TypeTypeArgs { get; }
    public string[] MethodTypeArgs { get; }

    public TypeArguments(string[]? typeTypeArgs, string[]? methodTypeArgs)
    {
      TypeTypeArgs = typeTypeArgs;
      MethodTypeArgs = methodTypeArgs;
    }
  }
}
