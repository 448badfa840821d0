using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.RuntimeEventProcessing;
using Xunit;

namespace Tests.Part005
{
  public static class DfaDebuggee
  {
    public static int Pick(int x)
    {
      var big = x > 10;
      if (big)
        return 1;
      else
        return 2;
    }
  }

  public class DfaTests
  {
    /// <summary>The class as the front end prepares it: <see cref="DfaDebuggee"/> with tracker calls, lines relative to Pick.</summary>
    private const string Prepared = @"namespace Tests.Part005
{
  public static class DfaDebuggee
  {
    public static int Pick(int x)
    {
      var big = x > 10;
      if (___GeneratedEvaluationAssembly___Tracker.AddFalseHint_0(new[] {0}, 3, 10) && big && ___GeneratedEvaluationAssembly___Tracker.DropFalseHintAddTrueHint_0(new[] {0}, 3, 10))
      {
        ___GeneratedEvaluationAssembly___Tracker.GrayOutAddAssumption_0(new[] {0}, new[] {5}, new[] {6}, new[] {6}, new[] {17});
        return 1;
      }
      ___GeneratedEvaluationAssembly___Tracker.GrayOutAddAssumption_0(new[] {0}, new[] {4}, new[] {8}, new[] {4}, new[] {17});
      return 2;
    }
  }
}";

    private static string ThisFile([CallerFilePath] string path = null) => path;

    [Theory]
    [InlineData(20, true, 5)]
    [InlineData(3, false, 4)]
    public void KnownConditionGraysTheBranchNotTakenAndHintsItsValue(int x, bool big, int grayLine)
    {
      using var lifetime = Lifetime.Define();
      var process = new CorDebugProcess();
      var thread = process.AddThread(7);
      var appDomain = new CorDebugAppDomain(process, 1, "root");
      var session = new CorDebuggerSession(lifetime.Lifetime, process);
      var processor = session.GetComponent<CorRuntimeEventProcessor>();
      processor.CreateProcessW(process);
      processor.CreateAppDomain(process, appDomain);
      var assembly = typeof(DfaDebuggee).Assembly;
      var userModule = new CorDebugModule(new CorDebugAssembly(appDomain, "Tests"), assembly.Location, assembly.ManifestModule.ModuleVersionId);
      processor.LoadModule(appDomain, userModule);
      foreach (var runtime in new[] { typeof(object).Assembly.Location, Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "System.Runtime.dll") })
        processor.LoadModule(appDomain, new CorDebugModule(new CorDebugAssembly(appDomain, Path.GetFileNameWithoutExtension(runtime)), runtime, Guid.NewGuid()));
      Assert.True(session.QueuedTasks.WaitForIdle(TimeSpan.FromSeconds(10)));

      // Paused on the if of Pick, with big already computed.
      var function = userModule.GetFunctionFromToken((uint) typeof(DfaDebuggee).GetMethod(nameof(DfaDebuggee.Pick)).MetadataToken);
      var sourceLines = File.ReadAllLines(ThisFile());
      var methodLine = Array.FindIndex(sourceLines, l => l.Contains("public static int Pick(int x)")) + 1;
      var ifPoint = session.AppDomainsManager.GetOrCreateModuleInfo(userModule).Reader.GetMethod(function.GetToken()).SequencePoints
        .First(p => p.StartLine == methodLine + 3);
      var frame = new CorDebugILFrame(function, (uint) ifPoint.IlOffset)
      {
        Arguments = new ICorDebugValue[] { new CorDebugGenericValue(x) },
        Locals = new ICorDebugValue[] { new CorDebugGenericValue(big) }
      };
      thread.ActiveFrame = frame;

      var preparedLines = Prepared.Split('\n');
      var ifLine = Array.FindIndex(preparedLines, l => l.Contains("if ("));
      var info = new TypeRepresentationInfoForDFA
      {
        PreparedCurrentFileClassInfo = Prepared, RemappedLine = ifLine, RemappedColumn = preparedLines[ifLine].IndexOf("if ("),
        StartMethodLineInOriginalFile = methodLine, LastNodeId = 1
      };
      var results = new List<string>();
      var signal = new Signal<DFAResult>();
      signal.Advise(lifetime.Lifetime, r =>
      {
        results.AddRange(r.GraySpanInfos.Select(s => $"gray {s.StartLine}:{s.StartColumn}-{s.EndLine}:{s.EndColumn}"));
        results.AddRange(r.DFAHintInfos.Select(h => $"hint {h.Line}:{h.Column}={h.Value}"));
      });

      var options = new EvaluationOptions { DFATimeout = 30000 };
      session.GetComponent<IDFAManager>().DoDFA(new CorStackFrame(frame, 0, session), options, info, lifetime.Lifetime, signal);

      var grayEnd = grayLine == 5 ? $"{methodLine + 6}:17" : $"{methodLine + 4}:17";
      var grayStart = grayLine == 5 ? $"{methodLine + 5}:6" : $"{methodLine + 4}:8";
      Assert.Equal(new[] { $"hint {methodLine + 3}:10={big}", $"gray {grayStart}-{grayEnd}" }.OrderBy(s => s), results.OrderBy(s => s));
    }
  }
}
