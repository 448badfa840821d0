/*
 * Declares an internal DynamicDependency attribute and its member-kind flags enum inside
 * System.Diagnostics.CodeAnalysis; the attribute only stores the flags and type given to its
 * constructor and exposes them through read-only properties.
 */
namespace System.Diagnostics.CodeAnalysis;

internal class DynamicDependencyAttribute : Attribute {
    private DynamicallyAccessedMemberTypes _memberType;
    /// <summary>
    /// Declared nullable although the constructor parameter is not; the Type getter returns
    /// whatever was passed in.
    /// </summary>
    private Type? _type;

    [System.Diagnostics.DebuggerNonUserCode]
    public DynamicDependencyAttribute(DynamicallyAccessedMemberTypes MemberType, Type Type) {
        this._memberType = MemberType;
        this._type = Type;
    }
    [System.Diagnostics.DebuggerNonUserCode]
    public Type? Type { [System.Diagnostics.DebuggerNonUserCode]  get => this._type; }
    [System.Diagnostics.DebuggerNonUserCode]
    public DynamicallyAccessedMemberTypes MemberType { [System.Diagnostics.DebuggerNonUserCode]  get => this._memberType; }
}

/// <summary>
/// Specifies the types of members that are dynamically accessed.
///
/// This enumeration has a <see cref="FlagsAttribute" /> attribute that allows a
/// bitwise combination of its member values.
/// </summary>
[Flags]
[Serializable]
internal enum DynamicallyAccessedMemberTypes {
    /// <summary>
    /// -1 has every bit set, so All covers each flag below.
    /// </summary>
    All = -1,
    None = 0x00000000,
    PublicParameterlessConstructor = 0x00000001,
    /// <summary>
    /// 0x3 | 0x1 is 0x3, so PublicConstructors also includes the PublicParameterlessConstructor
    /// bit.
    /// </summary>
    PublicConstructors = 0x00000003 | PublicParameterlessConstructor,
    NonPublicConstructors = 0x00000004,
    PublicMethods = 0x00000008,
    NonPublicMethods = 0x00000010,
    PublicFields = 0x00000020,
    NonPublicFields = 0x00000040,
    PublicNestedTypes = 0x00000080,
    NonPublicNestedTypes = 0x00000100,
    PublicProperties = 0x00000200,
    NonPublicProperties = 0x00000400,
    PublicEvents = 0x00000800,
    NonPublicEvents = 0x00001000,
    Interfaces = 0x00002000,
}
