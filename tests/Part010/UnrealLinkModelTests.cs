/*
 * Exercises two rd protocol models end to end. The first test drives the solution's RdRiderModel
 * through host text commands, subscribes to its signals and properties, and reads back what the
 * host printed. It then calls the front end's copy of FilterLinkCandidates to get the backend
 * handler's answer. The second test binds two RdEditorModel instances over a paired protocol and
 * checks properties, signals, calls and the live coding extension in both directions.
 */
using System.Collections.Generic;
using System.IO;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using RiderPlugin.UnrealLink.Model;
using RiderPlugin.UnrealLink.Model.BackendUnreal;
using RiderPlugin.UnrealLink.Model.FrontendBackend;
using Xunit;

namespace Tests.Part010
{
  public class UnrealLinkModelTests
  {
    [Fact]
    public void RiderModelCrossesBetweenTheBackendAndTheHostFrontEnd()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var output = new StringWriter();
      var host = new Host.HostCommands(shell, solution, output);
      var model = solution.GetProtocolSolution().GetRdRiderModel();
      var navigated = new List<MethodReference>();
      // Collects each NavigateToMethod fire so that the host's 'model fire' command below can be
      // checked against the parsed MethodReference.
      model.NavigateToMethod.Advise(definition.Lifetime, navigated.Add);
      // The handler answers with one file path echoing the first request's data and one unresolved
      // entry; the later Sync sends exactly one request, so requests[0] exists.
      model.FilterLinkCandidates.Set(requests => new ILinkResponse[]
        { new LinkResponseFilePath(requests[0].Data), new LinkResponseUnresolved() });

      host.Run("model set RdRiderModel.EditorId 7");
      // The argument text 'AActor,Tick' must become a MethodReference with class AActor and method
      // Tick, as the assertion on navigated expects.
      host.Run("model fire RdRiderModel.NavigateToMethod AActor,Tick");
      model.IsConnectedToUnrealEditor.Value = true;
      model.UnrealLog.Fire(new UnrealLogEvent(new FString("LogTemp"), new FString("Log"), new FString("Hello")));
      host.Run("model print RdRiderModel.editorId");

      Assert.Equal(7, model.EditorId.Value);
      Assert.Equal(new[] { new MethodReference(new UClass(new FString("AActor")), new FString("Tick")) }, navigated);
      Assert.Equal(new[]
      {
        "< SolutionModel.solution.rdRiderModel.isConnectedToUnrealEditor = True",
        "< SolutionModel.solution.rdRiderModel.unrealLog = UnrealLogEvent { Category = LogTemp, Verbosity = Log, Text = Hello }",
        "RdProperty `SolutionModel.solution.rdRiderModel.editorId` = 7"
      }, output.ToString().TrimEnd().Split(System.Environment.NewLine));
      // The response array keeps each element's type across the wire.
      var frontend = shell.Container.GetComponent<ProtocolHost>().FrontendSolutionModel.GetCurrentSolution().GetRdRiderModel();
      // The cast to IRdCall gives the synchronous Sync used below; Equal passes only if the answer
      // keeps the LinkResponseFilePath and LinkResponseUnresolved types.
      var filter = (IRdCall<List<LinkRequest>, ILinkResponse[]>) frontend.FilterLinkCandidates;
      Assert.Equal(new ILinkResponse[] { new LinkResponseFilePath(new FString("Source/Game.cpp")), new LinkResponseUnresolved() },
        filter.Sync(new List<LinkRequest> { new(new FString("Source/Game.cpp")) }));
    }

    [Fact]
    public void EditorModelAndItsLiveCodingExtensionCrossBetweenBackendAndEditor()
    {
      using var definition = Lifetime.Define();
      // CreatePair yields two connected protocols, and a model built on each side pairs with its
      // counterpart, so changes on one are seen on the other.
      var (backend, editor) = Protocol.CreatePair(definition.Lifetime);
      var rider = new RdEditorModel(definition.Lifetime, backend);
      var unreal = new RdEditorModel(definition.Lifetime, editor);
      var plays = new List<int>();
      ((RdSignal<int>) unreal.FindChild("requestPlayFromRider")).Advise(definition.Lifetime, plays.Add);
      ((IRdEndpoint<FString, FString>) unreal.GetPathNameByPath).Set(path => path.Data.StartsWith("/Game") ? new FString(path.Data + ".Asset") : null);
      // Counts lC_Compile signals. The LC_IsCompiling endpoint below answers true once at least
      // one has arrived, so LC_Compile must be called before the Sync.
      var compiles = 0;
      ((RdSignal<Unit>) unreal.GetLiveCodingModel().FindChild("lC_Compile")).Advise(definition.Lifetime, _ => compiles++);
      ((IRdEndpoint<Unit, bool>) unreal.GetLiveCodingModel().LC_IsCompiling).Set(_ => compiles > 0);

      ((RdProperty<ConnectionInfo>) unreal.ConnectionInfo).Value = new ConnectionInfo("Shooter", "5.3");
      rider.RequestPlayFromRider(2);
      rider.GetLiveCodingModel().LC_Compile();

      Assert.Equal(new ConnectionInfo("Shooter", "5.3"), rider.ConnectionInfo.Value);
      Assert.Equal(new[] { 2 }, plays);
      Assert.True(rider.GetLiveCodingModel().LC_IsCompiling.Sync(Unit.Instance));
      // Paths starting with /Game get '.Asset' appended, so /Game/Map becomes /Game/Map.Asset,
      // while /Engine/Map gets null back.
      Assert.Equal(new FString("/Game/Map.Asset"), rider.GetPathNameByPath.Sync(new FString("/Game/Map")));
      Assert.Null(rider.GetPathNameByPath.Sync(new FString("/Engine/Map")));
      Assert.Contains("connectionInfo = RdProperty `RdEditorModel.connectionInfo` = ConnectionInfo { ProjectName = Shooter, EngineVersion = 5.3 }", rider.ToString());
    }
  }
}
