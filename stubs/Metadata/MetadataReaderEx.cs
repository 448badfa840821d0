// Stand-in for the metadata reader (JetBrains.Metadata.Reader.API) as part 005 asks it: the methods
// a method implements explicitly, the IL offset of a sequence point, and rebuilding a type name
// (class, array, pointer, by-ref) into another type with a transformer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataMethodImplementsEx
  {
    extension(IMetadataMethod method)
    {
      /// <summary>The full names of the methods this one overrides or implements explicitly.</summary>
      public IReadOnlyList<string> ImplementedMethods =>
        method is CecilMethod cecil ? cecil.Definition.Overrides.Select(o => o.FullName).ToList() : new List<string>();
    }
  }
}

namespace JetBrains.Metadata.IL
{
  public static class DebugSequencePointEx
  {
    extension(JetBrains.Metadata.Debug.DebugSequencePoint point)
    {
      public int Offset => point.IlOffset;
    }
  }
}

namespace JetBrains.Metadata.Reader.API
{
  /// <summary>A custom modifier of a type in a signature (modopt, modreq).</summary>
  public interface IMetadataTypeModifier
  {
  }

  /// <summary>Rebuilds a type bottom up: the derived class says what each kind of type becomes.</summary>
  public abstract class MetadataTypeTransformerBase<T>
  {
    private readonly IMetadataType[] myTypeArguments;
    private readonly IMetadataType[] myMethodArguments;

    protected MetadataTypeTransformerBase(IMetadataType[] typeArguments, IMetadataType[] methodArguments)
    {
      myTypeArguments = typeArguments;
      myMethodArguments = methodArguments;
    }

    protected abstract T CreateArray(T elementType, uint rank, int[] lowerBounds, uint[] sizes, IMetadataTypeModifier[] modifiers, bool pinned);
    protected abstract T CreatePointer(T underlyingType, IMetadataTypeModifier[] modifiers, bool pinned);
    protected abstract T CreateReference(T underlyingType, IMetadataTypeModifier[] modifiers, bool pinned);
    protected abstract T CreateClass(IMetadataTypeInfo classInfo, T[] genericTypeArguments);

    /// <summary>A type parameter becomes its argument given to the transformer; it stays itself when none was given.</summary>
    protected virtual T CreateTypeParameter(IMetadataTypeParameterReferenceType type)
    {
      var arguments = type.TypeParameter.Kind == TypeParameterKind.Method ? myMethodArguments : myTypeArguments;
      var index = (int) type.TypeParameter.Index;
      return index < arguments.Length ? Transform(arguments[index]) : default;
    }

    public T Transform(IMetadataType type)
    {
      switch (type)
      {
        case IMetadataClassType classType:
          return CreateClass(classType.Type, classType.Arguments.Select(Transform).ToArray());
        case IMetadataArrayType arrayType:
          return CreateArray(Transform(arrayType.ElementType), arrayType.Rank, new int[0], new uint[0], new IMetadataTypeModifier[0], false);
        case IMetadataPointerType pointerType:
          return CreatePointer(Transform(pointerType.Type), new IMetadataTypeModifier[0], false);
        case IMetadataReferenceType referenceType:
          return CreateReference(Transform(referenceType.Type), new IMetadataTypeModifier[0], false);
        case IMetadataTypeParameterReferenceType parameterType:
          return CreateTypeParameter(parameterType);
        default:
          throw new NotSupportedException($"Type {type.FullName} can't be transformed");
      }
    }
  }

  public static class MetadataTypeTransformEx
  {
    public static T Transform<T>(this IMetadataType type, MetadataTypeTransformerBase<T> transformer) => transformer.Transform(type);

    extension(IMetadataType type)
    {
      /// <summary>The assembly a parsed or loaded class type names, null for other types.</summary>
      public string AssemblyQualification => (type as IMetadataClassType)?.Type.DeclaringAssemblyName?.FullName;
    }

    extension(IMetadataTypeInfo typeInfo)
    {
      public string AssemblyQualifiedName =>
        typeInfo.DeclaringAssemblyName == null ? typeInfo.FullyQualifiedName : typeInfo.FullyQualifiedName + ", " + typeInfo.DeclaringAssemblyName.FullName;
    }
  }

  /// <summary>Makes class, array, pointer and by-ref types; custom modifiers and pinning are not kept.</summary>
  public static class MetadataTypeFactory
  {
    public static IMetadataType CreateClassType(IMetadataTypeInfo typeInfo, IMetadataType[] arguments, IMetadataTypeModifier[] modifiers, bool pinned) =>
      new ClassType(typeInfo, arguments);

    public static IMetadataType CreateArrayType(IMetadataType elementType, uint rank, uint[] sizes, int[] lowerBounds, IMetadataTypeModifier[] modifiers, bool pinned) =>
      new ArrayType(elementType, rank);

    public static IMetadataType CreatePointerType(IMetadataType underlyingType, IMetadataTypeModifier[] modifiers, bool pinned) => new PointerType(underlyingType);

    public static IMetadataType CreateReferenceType(IMetadataType underlyingType, IMetadataTypeModifier[] modifiers, bool pinned) => new ReferenceType(underlyingType);

    public static IMetadataType CreateTypeParameterReferenceType(IMetadataTypeParameter parameter, IMetadataTypeModifier[] modifiers, bool pinned) =>
      new TypeParameterReferenceType(parameter);
  }
}
