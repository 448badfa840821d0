/*
 * Tests two protocol ends joined in one process: a model bound to the backend end sends calls, and
 * a second model bound to the front end answers them through handlers set on its endpoints. The
 * first test checks that a call sent before any handler exists still completes, that synchronous
 * calls return the handlers' results, and which calls may answer null. The second test checks that
 * an exception in a handler reaches the caller as a fault, and that ending the caller's lifetime
 * cancels the call and ends the handler's lifetime too.
 */
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using Xunit;

namespace Tests.Part006
{
  public class DteProtocolModelTests
  {
    [Fact]
    public void CallsStartedOnTheBackendAreAnsweredByTheFrontEnd()
    {
      using var definition = Lifetime.Define();
      // CreatePair returns two connected protocols under one lifetime, so each call made through
      // the backend model is answered by the endpoint of the same name on the frontend model.
      var (backend, frontend) = Protocol.CreatePair(definition.Lifetime);
      var caller = new DteProtocolModel(definition.Lifetime, backend);
      // A request sent before the other end is bound and its handler set waits for them.
      var pending = caller.DTE_Name.Start(definition.Lifetime, Unit.Instance).AsTask();
      // The answering model is only created here, after the request above was sent, so the first
      // assertion shows that such a request is held until it can be served.
      var dte = new DteProtocolModel(definition.Lifetime, frontend);
      ((IRdEndpoint<Unit, string>) dte.DTE_Name).Set(_ => "Rider");
      ((IRdEndpoint<ProjectModel, string>) dte.Project_get_Name).Set(project => "Project" + project.Id);
      ((IRdEndpoint<Unit, List<ProjectModel>>) dte.Solution_get_Projects).Set(_ => new List<ProjectModel> { new(1), new(2) });
      ((IRdEndpoint<CodeElementModel, Access>) dte.CodeElement_get_Access).Set(_ => Access.Protected);
      ((IRdEndpoint<CodeElementModel, CodeElementModel>) dte.CodeElement_get_Parent).Set(element => element.Id == 0 ? null : new CodeElementModel(element.Id - 1));
      ((IRdEndpoint<ProjectModel, string>) dte.Project_get_FileName).Set(_ => null);

      // Result blocks until the deferred request from above is answered by the handler set
      // afterwards.
      Assert.Equal("Rider", pending.Result);
      // The handler appends the project's Id to "Project", so project 3 gives "Project3".
      Assert.Equal("Project3", caller.Project_get_Name.Sync(new ProjectModel(3)));
      Assert.Equal(new[] { new ProjectModel(1), new ProjectModel(2) }, caller.Solution_get_Projects.Sync(Unit.Instance));
      Assert.Equal(Access.Protected, caller.CodeElement_get_Access.Sync(new CodeElementModel(5)));
      // The parent handler returns a model with Id minus one, so element 5 gives element 4, and
      // element 0 gives null.
      Assert.Equal(new CodeElementModel(4), caller.CodeElement_get_Parent.Sync(new CodeElementModel(5)));
      Assert.Null(caller.CodeElement_get_Parent.Sync(new CodeElementModel(0)));
      // Only the calls marked as nullable may answer null; other nulls fault the call.
      Assert.Throws<RdFault>(() => caller.Project_get_FileName.Sync(new ProjectModel(1)));
      Assert.Contains("project_get_Name = RdCall `DteProtocolModel.project_get_Name`", caller.ToString());
    }

    [Fact]
    public void AFaultOrAnEndedLifetimeEndsTheCallOnBothEnds()
    {
      using var definition = Lifetime.Define();
      var (backend, frontend) = Protocol.CreatePair(definition.Lifetime);
      var caller = new DteProtocolModel(definition.Lifetime, backend);
      var dte = new DteProtocolModel(definition.Lifetime, frontend);
      // Starts as Eternal, so the IsAlive checks below only mean something once the handler has
      // stored the call's own lifetime.
      var answering = Lifetime.Eternal;
      ((IRdEndpoint<ProjectModel, Unit>) dte.Project_Delete).Set((lifetime, project) =>
      {
        answering = lifetime;
        // A negative Id throws from the handler, while any other Id returns a task that never
        // completes, so the call stays open until its lifetime ends.
        return project.Id < 0 ? throw new System.ArgumentException("No project " + project.Id) : new System.Threading.Tasks.TaskCompletionSource<Unit>().Task;
      });

      // The handler's exception message is carried over as the message of the RdFault.
      Assert.Equal("No project -1", Assert.Throws<RdFault>(() => caller.Project_Delete.Sync(new ProjectModel(-1))).Message);
      // Nested under the test's lifetime so that terminating it ends only this one call.
      var call = Lifetime.Define(definition.Lifetime);
      var task = caller.Project_Delete.Start(call.Lifetime, new ProjectModel(1)).AsTask();
      Assert.True(answering.IsAlive);
      call.Terminate();
      // Terminating the caller's lifetime cancels its task and also ends the lifetime the handler
      // received on the answering end.
      Assert.True(task.IsCanceled);
      Assert.False(answering.IsAlive);
    }
  }
}
