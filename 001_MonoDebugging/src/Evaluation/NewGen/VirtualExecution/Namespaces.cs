// Namespaces the interpreter files import for members kept elsewhere in the engine.
namespace Mono.Debugging.Evaluation.ILBase.InterpreterExecutionContext { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.ILBase.MetadataSpecial.ReturnValueInfo { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.RuntimeBase.VirtualExecution { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.NewGen.Serialization { internal static class NamespaceMarker { } }
namespace Mono.Debugging.ObjectValues { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.Extensions { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Extensions { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.Utils { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.SpecialMethods { internal static class NamespaceMarker { } }
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.AssemblyLoading { internal static class NamespaceMarker { } }
