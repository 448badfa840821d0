namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  /// <summary>
  /// A method named by its type's full name ("Namespace.Type+Nested") and its own name.
  /// </summary>
  public readonly struct TypeFqnAndMethodName
  {
    public TypeFqnAndMethodName(string typeFqn, string methodName)
    {
      TypeFqn = typeFqn;
      MethodName = methodName;
    }

    public string TypeFqn { get; }
    public string MethodName { get; }

    public override string ToString() => TypeFqn + "." + MethodName;
  }
}
