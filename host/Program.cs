// The IDE host's part: starts the shell over the part assemblies, opens the solution folder given
// on the command line, and reads lines from standard input that play the user and the front end.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace Host
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      using var definition = Lifetime.Define("Host");
      var shell = StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
      Console.WriteLine($"Solution '{solution.Name}' opened");
      var commands = new HostCommands(shell, solution, Console.Out);
      string line;
      while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        commands.Run(line);
      return 0;
    }

    /// <summary>The shell over every part and stand-in assembly beside the host.</summary>
    public static Shell StartShell(Lifetime lifetime)
    {
      var directory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
      var assemblies = Directory.GetFiles(directory, "*.dll")
        .Where(path => char.IsDigit(Path.GetFileName(path)[0]) || path.EndsWith(".Stub.dll"))
        .Select(path => Assembly.Load(AssemblyName.GetAssemblyName(path)));
      return new Shell(lifetime, assemblies);
    }
  }

  public class HostCommands
  {
    private readonly Shell myShell;
    private readonly SolutionImpl mySolution;
    private readonly TextWriter myOut;

    public HostCommands(Shell shell, SolutionImpl solution, TextWriter output)
    {
      myShell = shell;
      mySolution = solution;
      myOut = output;
    }

    public void Run(string line)
    {
      var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0) return;
      try
      {
        switch (words[0])
        {
          case "set":
            SettingsEntry(words[1], out var store, out var entry);
            store.SetValue(entry, words.Length > 2 ? words[2] : "");
            myOut.WriteLine($"{words[1]} = {store.GetValue(entry)}");
            break;
          case "get":
            SettingsEntry(words[1], out store, out entry);
            myOut.WriteLine($"{words[1]} = {store.GetValue(entry)}");
            break;
          default:
            myOut.WriteLine($"Unknown command '{words[0]}'");
            break;
        }
      }
      catch (Exception e)
      {
        myOut.WriteLine($"Error: {e.GetBaseException().Message}");
      }
    }

    /// <summary>Finds "Key.Entry" among the settings keys of the part assemblies.</summary>
    private void SettingsEntry(string name, out IContextBoundSettingsStore store, out MemberInfo entry)
    {
      var dot = name.LastIndexOf('.');
      var key = myShell.Assemblies.SelectMany(a => a.GetTypes())
        .First(t => t.Name == name.Substring(0, dot) && t.GetCustomAttribute<SettingsKeyAttribute>() != null);
      entry = key.GetMember(name.Substring(dot + 1)).Single();
      store = mySolution.GetComponent<ISettingsStore>().BindToContextTransient(ContextRange.ApplicationWide);
    }
  }
}
