/*
 * Collects the assemblies that define the classes a metadata type mentions, by walking the type as
 * a visitor. Arrays, pointers, references, tuples and function pointers recurse into their parts.
 * Class types recurse into their generic arguments and then add their own assembly. Unknown types,
 * type parameters and boxed types add nothing. All results go into one HashSet, so an assembly
 * that is reached several times appears once.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Win32.DFA.ReferencedAssembliesCollectors
{
  public class AssemblyCollectorTypeVisitor : IMetadataTypeVisitor
  {
    public static ICollection<IMetadataAssembly> Visit(
      [JetBrains.Annotations.NotNull] IMetadataType type)
    {
      // A fresh visitor for each call keeps the results for separate types apart.
      var visitor = new AssemblyCollectorTypeVisitor();
      type.Accept(visitor);
      return visitor.myAssemblies;
    }

    public void VisitUnknownType([JetBrains.Annotations.NotNull] IMetadataType unknownType)
    {
      //no assemblies 
    }

    public void VisitArrayType([JetBrains.Annotations.NotNull] IMetadataArrayType arrayType)
    {
      arrayType.ElementType.Accept(this);
    }

    public void VisitClassType([JetBrains.Annotations.NotNull] IMetadataClassType classType)
    {
      foreach (IMetadataType arg in classType.Arguments)
      {
        arg.Accept(this);
      }
      // For List<Foo> this adds Foo's assembly first and then List's.
      myAssemblies.Add(classType.Type.Assembly);
    }

    public void VisitTupleType([JetBrains.Annotations.NotNull] IMetadataTupleType tupleType)
    {
      tupleType.UnderlyingType.Accept(this);
    }

    public void VisitPointerType([JetBrains.Annotations.NotNull] IMetadataPointerType pointerType)
    {
      pointerType.Type.Accept(this);
    }

    public void VisitReferenceType([JetBrains.Annotations.NotNull] IMetadataReferenceType referenceType)
    {
      referenceType.Type.Accept(this);
    }

    public void VisitTypeParameterReferenceType(
      [JetBrains.Annotations.NotNull] IMetadataTypeParameterReferenceType typeParameterReferenceType)
    {
      //no assemblies 
    }

    public void VisitFunctionPointer(
      [JetBrains.Annotations.NotNull] IMetadataFunctionPointerType functionPointerType)
    {
      // The return type and every parameter type of the signature are visited.
      functionPointerType.MethodSignature.ReturnType.Accept(this);
      foreach (IMetadataType type in functionPointerType.MethodSignature.ParameterTypes)
      {
        type.Accept(this);
      }
    }

    public void VisitBoxedType([JetBrains.Annotations.NotNull] IMetadataBoxedType boxedType)
    {
      //no assemblies
    }

    private readonly HashSet<IMetadataAssembly> myAssemblies = new HashSet<IMetadataAssembly>();
  }
}
