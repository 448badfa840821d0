/*
 * Gathers the assemblies referenced by a method's outermost declaring type and by the method's
 * body. Member signatures, field and event types and the named arguments of custom attributes are
 * resolved to IMetadataAssembly through AssemblyCollectorTypeVisitor. Attribute types are recorded
 * only as AssemblyNameInfo. The body pass looks at local variable types and at the operands of
 * method, generic method and field instructions. Collect merges both passes into one
 * DfaCollectedAssembliesResult.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.Compilation;

namespace Mono.Debugging.Win32.DFA.ReferencedAssembliesCollectors
{
  public class ReferencedAssembliesCollector
  {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "SuggestVarOrType_BuiltInTypes")]
    public static DfaCollectedAssembliesResult Collect(IMetadataMethod method, CorDebuggerSession session,
      MethodBody body)
    {
      // The loop moves outward until a type has no declaring type. For a method in Outer.Inner,
      // current ends at Outer, so the members that get scanned are those of the top type.
      IMetadataTypeInfo current = method.DeclaringType;
      for (; current.DeclaringType != null; current = current.DeclaringType)
      {
        //could be that we're in nested type
        //we need to collect also the top type
      }

      var methodInfoAssemblies = Visit(Assertion.NotNull(current, "current").ToClassType());
      var bodyAssemblies = Visit(body);
      // Body results are merged into the type result in place. The body pass always returns an
      // empty attribute-name set, so only its assemblies add anything.
      methodInfoAssemblies.AssemblyNameInfo.UnionWith(bodyAssemblies.AssemblyNameInfo);
      methodInfoAssemblies.Assemblies.UnionWith(bodyAssemblies.Assemblies);
      return methodInfoAssemblies;
    }

    /// <summary>
    /// Runs a fresh collector over a type and wraps its assembly set and attribute-name set in one
    /// result.
    /// </summary>
    private static DfaCollectedAssembliesResult Visit(IMetadataType type)
    {
      var referencedAssembliesCollector = new ReferencedAssembliesCollector(type);
      referencedAssembliesCollector.Visit();
      return new DfaCollectedAssembliesResult(referencedAssembliesCollector.myAssemblies,
        referencedAssembliesCollector.myAttributeAssemblies);
    }

    private readonly IMetadataType myType;
    private readonly HashSet<IMetadataAssembly> myAssemblies;
    private readonly HashSet<AssemblyNameInfo> myAttributeAssemblies;

    public ReferencedAssembliesCollector(IMetadataType type)
    {
      myType = type;
      myAssemblies = new HashSet<IMetadataAssembly>();
      myAttributeAssemblies = new HashSet<AssemblyNameInfo>();
    }

    public void Visit()
    {
      // Only class types have members to scan; any other type leaves both sets empty.
      if (myType is IMetadataClassType classType)
      {
        //visit methods
        foreach (IMetadataMethod method in classType.Type.GetMethods())
        {
          // The return type and each parameter type add their assemblies, and the HashSet drops
          // duplicates.
          ICollection<IMetadataAssembly> returnTypeAssemblies = AssemblyCollectorTypeVisitor.Visit(method.ReturnValue.Type);
          myAssemblies.AddRange(returnTypeAssemblies);
          IMetadataType[] param = method.Parameters.Select(x => x.Type).ToArray();
          foreach (var iMetadataType in param)
          {
            ICollection<IMetadataAssembly> assemblies = AssemblyCollectorTypeVisitor.Visit(iMetadataType);
            myAssemblies.AddRange(assemblies);
          }

          // Attributes on the method itself are gathered too, as they are for fields and events
          // below.
          CollectAttributes(method);
        }

        //visit fields
        foreach (IMetadataField field in classType.Type.GetFields())
        {
          ICollection<IMetadataAssembly> assemblies = AssemblyCollectorTypeVisitor.Visit(field.Type);
          myAssemblies.AddRange(assemblies);
          CollectAttributes(field);
        }

        //visit events
        foreach (IMetadataEvent @event in classType.Type.GetEvents())
        {
          ICollection<IMetadataAssembly> eventType = AssemblyCollectorTypeVisitor.Visit(@event.Type);
          myAssemblies.AddRange(eventType);
          CollectAttributes(@event);
        }
      }
    }

    /// <summary>
    /// The member type of each named attribute argument adds its assemblies. Every applied
    /// attribute adds the name of the assembly that declares its type, which goes into the separate
    /// attribute set.
    /// </summary>
    private void CollectAttributes(IMetadataEntity metadataEntity)
    {
      foreach (IMetadataCustomAttribute customAttribute in metadataEntity.CustomAttributes)
      {
        foreach (IMetadataAttributeNamedArgument namedArgument in customAttribute.NamedArguments)
        {
          ICollection<IMetadataAssembly> assemblies = AssemblyCollectorTypeVisitor.Visit(namedArgument.MemberType);
          myAssemblies.AddRange(assemblies);
        }
      }

      foreach (MetadataTypeReference typeName in metadataEntity.CustomAttributesTypeNames)
      {
        myAttributeAssemblies.Add(typeName.AssemblyName);
      }
    }

    /// <summary>
    /// Accepts any IMetadataType and merges whatever AssemblyCollectorTypeVisitor finds into the
    /// given set; for example, Foo[] adds Foo's assembly.
    /// </summary>
    private static void CollectMetadataClassType(IMetadataType type, HashSet<IMetadataAssembly> assemblies)
    {
      ICollection<IMetadataAssembly> assembliesForType = AssemblyCollectorTypeVisitor.Visit(type);
      assemblies.AddRange(assembliesForType);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "IdentifierTypo")]
    public static DfaCollectedAssembliesResult Visit(MethodBody methodBody)
    {
      var assemblies = new HashSet<IMetadataAssembly>();
      foreach (IMethodBodyLocalVariable localVariable in methodBody.LocalVariables)
      {
        CollectMetadataClassType(localVariable.Type, assemblies);
      }


      foreach (Instruction instruction in methodBody.Instructions)
      {
        // Only three operand kinds are inspected. Other operands, such as constants, strings or
        // branch targets, add nothing.
        switch (instruction.Operand)
        {
          // For a plain method reference, the owning type and each parameter type are scanned.
          case MethodSpecification methodSpecification:
            CollectMetadataClassType(methodSpecification.OwnerType, assemblies);
            foreach (IMetadataParameter parameter in Assertion.NotNull(methodSpecification.Method, "methodSpecification.Method")
              .Parameters)
            {
              CollectMetadataClassType(parameter.Type, assemblies);
            }

            break;
          // For a generic method instantiation, the owner, every generic argument (for example
          // string in M<string>) and each parameter type are scanned.
          case MethodInstantiation methodInstantiation:
            CollectMetadataClassType(methodInstantiation.MethodSpecification.OwnerType, assemblies);
            foreach (IMetadataType type in methodInstantiation.GenericArguments)
            {
              CollectMetadataClassType(type, assemblies);
            }

            foreach (IMetadataParameter parameter in Assertion.NotNull(methodInstantiation.MethodSpecification.Method,
                "methodInstantiation.MethodSpecification.Method")
              .Parameters)
            {
              CollectMetadataClassType(parameter.Type, assemblies);
            }

            break;
          // For a field reference, only the owning type is scanned, not the field's own type.
          case FieldSpecification fieldSpecification:
            CollectMetadataClassType(fieldSpecification.OwnerType, assemblies);
            break;
        }
      }


      // A body yields no attribute assembly names, so an empty set is returned for them.
      return new DfaCollectedAssembliesResult(assemblies, new HashSet<AssemblyNameInfo>());
    }
  }
}
