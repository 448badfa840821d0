namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  /// <summary>
  /// A method named by its type's full name ("Namespace.Type+Nested") and its own name.
  /// </summary>
  public readonly record struct TypeFqnAndMethodName(string TypeFqn, string MethodName)
  {
    public override string ToString() => TypeFqn + "." + MethodName;
  }
}
