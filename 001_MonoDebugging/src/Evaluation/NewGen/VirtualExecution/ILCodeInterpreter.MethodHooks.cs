/*
 * Emulates selected framework and helper calls inside the IL interpreter, so evaluation code can
 * run without calling into the target process. The fixed-arity wrappers pack their stack values
 * into an array in argument order and forward it to CallMethodOnDebuggerRuntime, some adding the
 * target's culture. TryHookMethodsWithoutInvoke is the dispatcher. It tries delegate Invoke, the
 * DFA helper identity calls, multi-dimensional array Get/Set, and finally
 * MethodHookingUtils.TryHook, in that order. Thread, culture and size queries all read the shared
 * myInterpreterContext.
 */
using System;
using System.Globalization;
using System.Linq;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Serialization;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Utils;
using Mono.Debugging.HelperServices.GeneratedEvaluationAssemblies.ValueProviders;
using Mono.Debugging.ObjectValues;
using Mono.DebuggingHelp.Launch;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl.CollectionReaders;
using JetBrains.Metadata.Reader.Impl.CollectionReadersHolders;
using JetBrains.Metadata.Reader.Impl.Coders;
using JetBrains.Metadata.Reader.Impl.Tables;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using JetBrains.Util.Extension;
using MethodInfo = JetBrains.Metadata.Reader.Impl.Tables.MethodInfo;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
	public partial class ILCodeInterpreter
	{
		private partial class MethodHooks
		{
			/// <summary>
			/// Packs the three arguments into a parameter array in their original order for the
			/// debugger-runtime call, without passing a culture.
			/// </summary>
			private static IInterpreterStackValue CallMethodOnDebuggerRuntime3(MethodHooks hooks,
				MethodInstantiation m,
				IInterpreterStackValue parameter0,
				IInterpreterStackValue parameter1,
				IInterpreterStackValue parameter2)
			{
				return CallMethodOnDebuggerRuntime(hooks,
					m,
					parameters: new[]
					{
						parameter0, parameter1, parameter2
					});
			}

			private static IInterpreterStackValue CallMethodOnDebuggerRuntime4(MethodHooks hooks,
				MethodInstantiation m,
				IInterpreterStackValue parameter0,
				IInterpreterStackValue parameter1,
				IInterpreterStackValue parameter2,
				IInterpreterStackValue parameter3)
			{
				return CallMethodOnDebuggerRuntime(hooks,
					m,
					parameters: new[]
					{
						parameter0, parameter1, parameter2, parameter3
					});
			}

			/// <summary>
			/// Like the plain wrappers, but also passes the culture resolved for the target with no
			/// explicit provider value.
			/// </summary>
			private static IInterpreterStackValue CallMethodOnDebuggerRuntimeWithCulture1(MethodHooks methodHooks,
				MethodInstantiation m,
				IInterpreterStackValue parameter0)
			{
				return CallMethodOnDebuggerRuntime(methodHooks,
					m,
					cultureInfo: methodHooks.GetTargetCultureInfo(),
					parameters: new[]
					{
						parameter0
					});
			}

			private static IInterpreterStackValue CallMethodOnDebuggerRuntimeWithCulture2(MethodHooks methodHooks,
				MethodInstantiation m,
				IInterpreterStackValue parameter0,
				IInterpreterStackValue parameter1)
			{
				return CallMethodOnDebuggerRuntime(methodHooks,
					m,
					cultureInfo: methodHooks.GetTargetCultureInfo(),
					parameters: new[]
					{
						parameter0, parameter1
					});
			}

			/// <summary>
			/// Builds an address to element 0 of the array. The element size comes from SizeOf of
			/// the element type, so later pointer arithmetic on the reference steps by whole
			/// elements.
			/// </summary>
			public static IInterpreterStackValue MemoryMarshalGetArrayDataReference(MethodHooks hooks,
				MethodInstantiation m,
				SZArrayStackValue szArray)
			{
				return AddressStackValue.CreateArrayElementValue(szArray,
					offset: 0,
					(int)hooks.SizeOf(szArray.ElementType),
					hooks.myInterpreterContext);
			}

			public static IInterpreterStackValue System_IntPtr_OpExplicit(MethodHooks hooks,
				MethodInstantiation methodInstantiation,
				IInterpreterStackValue thisValue)
			{
				// The cast throws if the value is not a PrimitiveStackValue. Convert.ToInt64
				// widens any boxed integral width, so a 32-bit value becomes a 64-bit address.
				var address = Convert.ToInt64(((PrimitiveStackValue)thisValue).Value);

				// The resulting address value is typed as native int (ElementType.I).
				return AddressStackValue.CreateValueWithAddress(
					pointerType: hooks.Interpreter.KnownTypesProvider.GetKnownType(ElementType.I),
					hooks.myInterpreterContext,
					address: address);
			}

			/// <summary>
			/// Returns the same thread object from the context as
			/// SystemThreadingThread_GetCurrentThreadNative.
			/// </summary>
			public static IInterpreterStackValue SystemThreadingThread_GetCurrentThread(MethodHooks methodHooks,
				MethodInstantiation methodInstantiation)
			{
				return methodHooks.myInterpreterContext.GetCurrentThreadObject();
			}

			public static IInterpreterStackValue SystemThreadingThread_GetDomainID(MethodHooks methodHooks,
				MethodInstantiation methodInstantiation)
			{
				return methodHooks.myInterpreterContext.GetAppDomainId();
			}

			public static IInterpreterStackValue SystemThreadingThread_get_ManagedThreadId(MethodInstantiation
					methodInstantiation,
				ObjectStackValue threadObject)
			{
				// Looks up the backing field by the exact name "_managedThreadId". First throws
				// InvalidOperationException if the thread's type has no such field.
				var field = ((IMetadataClassType)threadObject.Type).Type.GetFields().First(x => x.Name == "_managedThreadId");
				var fieldspec = new FieldSpecification(field, (IMetadataClassType)threadObject.Type);
				return (PrimitiveStackValue)threadObject.GetField(fieldspec);
			}

			/// <summary>
			/// Copies the thread's m_CurrentCulture field through the by-ref safeCulture slot and
			/// always reports true. The result does not depend on appDomainId or isUI.
			/// </summary>
			public static IInterpreterStackValue SystemThreadingThread_nativeGetSafeCulture(
				MethodInstantiation methodInstantiation,
				ObjectStackValue currentThread, IInterpreterStackValue appDomainId, IInterpreterStackValue isUI,
				AddressStackValue safeCulture)
			{
				// Generic arguments are substituted so the boolean result carries the instantiated
				// return type.
				var returnType =
					methodInstantiation.MethodSpecification.Method.ReturnValue.Type.SubstituteGenericArguments(
						methodInstantiation);
				var fieldref = new FieldSpecification(((IMetadataClassType)currentThread.Type).Type.GetFields().First(x =>
					x.Name == "m_CurrentCulture"));

				var fieldValue = currentThread.GetField(fieldref);
				// Writes through the address, so the caller's local receives the culture object.
				safeCulture.SetByRef(fieldValue);
				return new PrimitiveStackValue(value: true, returnType);
			}

			public static IInterpreterStackValue SystemThreadingThread_GetCurrentThreadNative(MethodHooks methodHooks,
				MethodInstantiation methodInstantiation)
			{
				return methodHooks.myInterpreterContext.GetCurrentThreadObject();
			}

			public static IInterpreterStackValue ToStringOnPrimitives_IFormatProvider(MethodHooks methodHooks,
				MethodInstantiation methodInstantiation,
				AddressStackValue primitiveAsAddress, IInterpreterStackValue provider)
			{
				// The provider is replaced by the culture resolved from it and wrapped as a
				// debugger-runtime object that keeps the provider's declared type.
				var pars = new IInterpreterStackValue[] { primitiveAsAddress, new DebuggerRuntimeObjectStackValue(
					methodHooks.GetTargetCultureInfo(provider), provider.Type)};

				var withCulture = MethodHookingUtils.CallMethodOnDebuggerRuntime(methodInstantiation,
					pars,
					out var exception,
					methodHooks.myInterpreterContext);
				// If the runtime call threw, the exception value is returned in place of the
				// result.
				return exception ?? withCulture;
			}

			public static IInterpreterStackValue ToStringOnPrimitives_FormatString_IFormatProvider(MethodHooks
					methodHooks,
				MethodInstantiation methodInstantiation,
				AddressStackValue primitiveAsAddress, IInterpreterStackValue format, IInterpreterStackValue provider)
			{
				// A null provider is passed through unchanged, so the runtime call also receives
				// null rather than a resolved culture.
				var pars = new IInterpreterStackValue[]
				{
					primitiveAsAddress, format,
					provider is NullStackValue
						? provider
						: new DebuggerRuntimeObjectStackValue(methodHooks.GetTargetCultureInfo(provider),
							provider.Type)
				};

				var withCulture =
					MethodHookingUtils.CallMethodOnDebuggerRuntime(methodInstantiation,
						pars,
						out var exception,
						methodHooks.myInterpreterContext);
				return exception ?? withCulture;
			}

			/// <summary>
			/// Returns null if any format argument is not a string, or if the resource name is not
			/// in the known mscorlib list. Either way, no value is produced.
			/// </summary>
			private static StringStackValue GetResourceValue(
				string resourceName,
				MethodInstantiation methodInstantiation,
				MethodHooks hooks,
				SZArrayStackValue formatArray = null
			)
			{
				object[] argsValue = null;
				var withArgs = formatArray != null;
				if (formatArray != null)
				{
					argsValue = new object[formatArray.Length];
					for (int i = 0; i < formatArray.Length; i++)
					{
						if (formatArray.GetElementValue(i) is not StringStackValue formatArgsStackValue)
							return null;

						argsValue[i] = formatArgsStackValue.Value;
					}
				}

				var returnType = methodInstantiation.MethodSpecification.Method.ReturnValue.Type;
				CultureInfo cultureInfo = hooks.GetTargetCultureInfo();
				if (SystemEnvironmentMethodHooks.KnownMSCorLibResourcesNames.Contains(resourceName))
				{
					// Switches the current culture for the block, so both the resource lookup and
					// string.Format with CultureInfo.CurrentCulture use the target's culture.
					using (CultureCookie.SetCulture(cultureInfo))
					{
						var rawResult = ResourcesProvider.GetResourceString(resourceName);

						// For example, a raw string "{0} missing" with args ["x"] yields "x
						// missing". Without an args array, the raw string is returned as is.
						return new StringStackValue(
							withArgs ? string.Format(CultureInfo.CurrentCulture, rawResult, argsValue) : rawResult,
							returnType);
					}
				}

				return null;
			}

			/// <summary>
			/// Returns true when the call was handled. In that case, result holds the value, or
			/// newInterpLaunched is set when a new interpreter frame will produce it.
			/// </summary>
			public bool TryHookMethodsWithoutInvoke(
				MethodInstantiation methodInstantiation,
				IInterpreterStackValue[] argStackValues,
				out IInterpreterStackValue result,
				out bool newInterpLaunched)
			{
				result = null;
				newInterpLaunched = false;
				// When target invocation is allowed, nothing is hooked here and the caller handles
				// the call another way.
				if (myInterpreterContext.Options.AllowTargetInvoke)
					return false;

				var method = methodInstantiation.MethodSpecification.Method;
				if (methodInstantiation.MethodSpecification.OwnerType.IsDelegate() && method.Name == "Invoke")
				{
					// For delegate Invoke, argument 0 is replaced by the delegate's target value
					// and the delegate's method is started in the interpreter. result stays null.
					var targetDelegateValue = (IDelegateInterpreterStackValue)argStackValues[0];
					argStackValues[0] = targetDelegateValue.TargetValue;
					Interpreter.StartMethodViaInterpreterNoRecursion(targetDelegateValue.MethodInstantiation,
						argStackValues);
					newInterpLaunched = true;
					return true;
				}

				// In DFA mode, the helper methods act as identity and return their first argument
				// unchanged.
				if (IValueFetchOptionsEx.IsDFA(myInterpreterContext.Options)
				    && IsDfaAssemblies(method))
				{
					result = argStackValues[0];
					return true;
				}

				if (TryHookMultiDimArrayMethods(methodInstantiation, argStackValues, out result))
					return true;

				return MethodHookingUtils.TryHook(this,
					myInterpreterContext.EvaluationOptions,
					methodInstantiation,
					argStackValues,
					out result);
			}

			/// <summary>
			/// Matches exactly two generated helpers, DFAHelper.AsOriginal and Tracker.As, by full
			/// type name and method name.
			/// </summary>
			public static bool IsDfaAssemblies(IMetadataMethod method)
			{
				return (method.DeclaringType.FullyQualifiedName ==
				        "___GeneratedEvaluationAssembly___RoslynDFACompiler__Helper.DFAHelper" &&
				        method.Name == "AsOriginal")
				       || (method.DeclaringType.FullyQualifiedName == "___GeneratedEvaluationAssembly___Tracker" &&
				           method.Name == "As");
			}

			public bool TryHookMultiDimArrayMethods(
				MethodInstantiation methodInstantiation,
				IInterpreterStackValue[] argStackValues,
				out IInterpreterStackValue result)

			{
				result = null;
				if (methodInstantiation.MethodSpecification.Method is IMetadataArrayMethod arrayMethod)
				{
					var name = arrayMethod.Name;
					if (name == "Get")
					{
						// Argument 0 is the array and the rest are indices. For example, a[1,2]
						// arrives as [arr, 1, 2].
						result = ArrayMethodsHooks.MultiDimArray_Get(
							(MultiDimArray)argStackValues[0],
							argStackValues.Skip(1).Cast<PrimitiveStackValue>().ToArray());
						return true;
					}
					else if (name == "Set")
					{
						// Set excludes both the array and the trailing value from the indices. For
						// example, [arr, 1, 2, v] gives indexes [1, 2] and value v.
						var indexes = argStackValues.Skip(1).Take(argStackValues.Length - 2).Cast<PrimitiveStackValue>()
							.ToArray();
						var setValue = argStackValues.Last();
						result = ArrayMethodsHooks.MultiDimArray_Set(
							this,
							(MultiDimArray)argStackValues[0],
							indexes,
							setValue);
						return true;
					}
				}

				// Any other array method name, and any non-array method, returns false with a null
				// result.
				return false;
			}


			private uint SizeOf(IMetadataType metadataType) => ILCodeInterpreter.SizeOf(myInterpreterContext, metadataType);


			/// <summary>
			/// A null argument asks for the target's default culture instead of one derived from a
			/// provider value.
			/// </summary>
			private CultureInfo
				GetTargetCultureInfo(IInterpreterStackValue cultureInfoAsInterpreterValue = null) =>
				MethodHookingUtils.GetTargetCultureInfo(this, myInterpreterContext, cultureInfoAsInterpreterValue);
		}
	}
}
