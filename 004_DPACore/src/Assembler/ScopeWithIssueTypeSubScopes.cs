/*
 * Gives a scope one child scope per issue type, each child built on this scope's builder with its
 * own IssueType registered as an instance. Derived scopes register per-type components into a
 * child through GetIssueTypeScopeBuilder, and RegisterIssueTypeServiceLocator later gathers one T
 * from every child into a single locator.
 */
using System.Collections.Generic;
using System.Linq;
using BeatyBit.Armature.Core;
using DPA.Core.Model;
using JetBrains.Annotations;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Assembler
{
  public class ScopeWithIssueTypeSubScopes : StandardScope
  {
    /// <summary>
    /// Keyed by issue type; its keys are fixed by the constructor and never change afterwards.
    /// </summary>
    private readonly Dictionary<IssueType, IssueTypeScope> myIssueTypeSessionScopes;

    class IssueTypeScope : StandardScope
    {
      /// <summary>
      /// Takes the parent's Builder, so a service not registered here is looked up in the enclosing
      /// scope.
      /// </summary>
      public IssueTypeScope([NotNull] Lifetime lifetime,
                            [CanBeNull] Builder parentBuilder,
                            IssueType issueType)
        : base(lifetime, parentBuilder)
      {
        // ReSharper disable once PossibleNullReferenceException
        Builder.Treat<IssueType>().AsInstance(issueType);
      }
    }

    protected ScopeWithIssueTypeSubScopes(Lifetime lifetime,
                                          [NotNull] params Builder[] parentBuilders)
      : base(lifetime, parentBuilders)
    {
      myIssueTypeSessionScopes = EnumEx.GetValues<IssueType>().ToDictionary(
        a => a,
        a => new IssueTypeScope(lifetime, Builder, a));
    }

    protected ScopeWithIssueTypeSubScopes(Lifetime lifetime,
                                          ICollection<IssueType> enabledInspections,
                                          [NotNull] params Builder[] parentBuilders)
      : base(lifetime, parentBuilders)
    {
      // Only the given issue types get a child scope; ToDictionary throws if the collection
      // repeats an issue type.
      myIssueTypeSessionScopes = enabledInspections.ToDictionary(
        a => a,
        a => new IssueTypeScope(lifetime, Builder, a));
    }

    public void RegisterIssueTypeServiceLocator<T>(Lifetime lifetime)
    {
      // The dictionary is built inside the factory, so each child's T is resolved only when the
      // locator is first built; child registrations must be in place by then.
      Builder.Treat<IIssueTypeServiceLocator<T>>()
        .AsCreatedWith(() => new IssueTypeServiceLocator<T>(
          myIssueTypeSessionScopes.ToDictionary(
            key => key.Key,
            value => value.Value.Builder.Build<T>())))
        .AsSingleton(lifetime);
    }

    public StandardScope GetIssueTypeScopeBuilder(IssueType issueType)
    {
      // Throws KeyNotFoundException for an issue type that has no child scope, such as one not in
      // the enabled collection.
      return myIssueTypeSessionScopes[issueType];
    }
  }
}
