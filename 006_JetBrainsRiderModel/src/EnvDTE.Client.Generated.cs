/*
 * Declares a protocol extension that exposes 27 remote calls for querying and editing an object
 * graph: a host, its solution, the projects and project items in it, and the code elements inside
 * files. Each call is an RdCall. The parameterless constructor picks each call's request and
 * response serializers, and the private constructor marks which responses may be null. The public
 * constructor runs both, then identifies the model and binds it to a protocol for a lifetime,
 * after which the calls can be invoked or handled. The static delegates at the end supply the
 * list, enum and nullable serializers the calls use, and Register hooks in serializer registration
 * for DteRoot's declared types.
 */
using System;
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;
using JetBrains.Rd.Tasks;

 namespace JetBrains.Rider.Model {
/// <summary>
/// <p>Protocol model</p>
/// </summary>
public class DteProtocolModel : RdExtBase {
    /// <summary>
    /// Calls whose request type is Unit carry no argument on the wire, because they are built with
    /// ReadVoid/WriteVoid. This call and the next two answer with one string and are not marked
    /// ValueCanBeNull, unlike the code-element name calls.
    /// </summary>
    private readonly RdCall<Unit, string> _DTE_Name;
    public IRdCall<Unit, string> DTE_Name { get {return _DTE_Name;}}
    private readonly RdCall<Unit, string> _DTE_FileName;
    public IRdCall<Unit, string> DTE_FileName { get {return _DTE_FileName;}}
    private readonly RdCall<Unit, string> _DTE_CommandLineArgs;
    public IRdCall<Unit, string> DTE_CommandLineArgs { get {return _DTE_CommandLineArgs;}}
    private readonly RdCall<Unit, string> _Solution_FileName;
    public IRdCall<Unit, string> Solution_FileName { get {return _Solution_FileName;}}
    /// <summary>
    /// Solution_Count returns an int written with WriteInt. Solution_Item takes an int index and
    /// returns a ProjectModel read by ProjectModel.Read. This model does not check the index
    /// against the count.
    /// </summary>
    private readonly RdCall<Unit, int> _Solution_Count;
    public IRdCall<Unit, int> Solution_Count { get {return _Solution_Count;}}
    private readonly RdCall<int, ProjectModel> _Solution_Item;
    public IRdCall<int, ProjectModel> Solution_Item { get {return _Solution_Item;}}
    /// <summary>
    /// Returns the whole project list in one response, serialized by WriteProjectModelList, instead
    /// of one project per Solution_Item call.
    /// </summary>
    private readonly RdCall<Unit, List<ProjectModel>> _Solution_get_Projects;
    public IRdCall<Unit, List<ProjectModel>> Solution_get_Projects { get {return _Solution_get_Projects;}}
    private readonly RdCall<ProjectModel, string> _Project_get_Name;
    public IRdCall<ProjectModel, string> Project_get_Name { get {return _Project_get_Name;}}
    /// <summary>
    /// An RdCall carries a single request value, so setter calls take a dedicated request type.
    /// They reply with Unit, which tells the caller only that the call completed or failed.
    /// </summary>
    private readonly RdCall<Project_set_NameRequest, Unit> _Project_set_Name;
    public IRdCall<Project_set_NameRequest, Unit> Project_set_Name { get {return _Project_set_Name;}}
    private readonly RdCall<ProjectModel, string> _Project_get_FileName;
    public IRdCall<ProjectModel, string> Project_get_FileName { get {return _Project_get_FileName;}}
    /// <summary>
    /// Also replies with Unit. Its response only signals that the handler finished.
    /// </summary>
    private readonly RdCall<ProjectModel, Unit> _Project_Delete;
    public IRdCall<ProjectModel, Unit> Project_Delete { get {return _Project_Delete;}}
    private readonly RdCall<ProjectItemModel, string> _ProjectItem_get_Name;
    public IRdCall<ProjectItemModel, string> ProjectItem_get_Name { get {return _ProjectItem_get_Name;}}
    private readonly RdCall<ProjectItem_set_NameRequest, Unit> _ProjectItem_set_Name;
    public IRdCall<ProjectItem_set_NameRequest, Unit> ProjectItem_set_Name { get {return _ProjectItem_set_Name;}}
    /// <summary>
    /// Kind and Language responses are enums, encoded by the ReadEnum/WriteEnum delegates
    /// ReadProjectItemKindModel/WriteProjectItemKindModel and ReadLanguageModel/WriteLanguageModel.
    /// </summary>
    private readonly RdCall<ProjectItemModel, ProjectItemKindModel> _ProjectItem_get_Kind;
    public IRdCall<ProjectItemModel, ProjectItemKindModel> ProjectItem_get_Kind { get {return _ProjectItem_get_Kind;}}
    /// <summary>
    /// Returns the child items of a project item, so a nested item tree is walked one level per
    /// call.
    /// </summary>
    private readonly RdCall<ProjectItemModel, List<ProjectItemModel>> _ProjectItem_get_ProjectItems;
    public IRdCall<ProjectItemModel, List<ProjectItemModel>> ProjectItem_get_ProjectItems { get {return _ProjectItem_get_ProjectItems;}}
    private readonly RdCall<ProjectItemModel, LanguageModel> _ProjectItem_get_Language;
    public IRdCall<ProjectItemModel, LanguageModel> ProjectItem_get_Language { get {return _ProjectItem_get_Language;}}
    /// <summary>
    /// Turns a project item into a list of CodeElementModel. Further levels are reached through
    /// CodeElement_get_Children and the other CodeElement calls, which all take a CodeElementModel
    /// as request.
    /// </summary>
    private readonly RdCall<ProjectItemModel, List<CodeElementModel>> _FileCodeModel_get_CodeElements;
    public IRdCall<ProjectItemModel, List<CodeElementModel>> FileCodeModel_get_CodeElements { get {return _FileCodeModel_get_CodeElements;}}
    private readonly RdCall<CodeElementModel, List<CodeElementModel>> _CodeElement_get_Children;
    public IRdCall<CodeElementModel, List<CodeElementModel>> CodeElement_get_Children { get {return _CodeElement_get_Children;}}
    private readonly RdCall<CodeElementModel, Access> _CodeElement_get_Access;
    public IRdCall<CodeElementModel, Access> CodeElement_get_Access { get {return _CodeElement_get_Access;}}
    /// <summary>
    /// Name and FullName use the nullable string serializers and are marked ValueCanBeNull in the
    /// constructor, so a null reply is valid here. Project_get_Name and ProjectItem_get_Name use
    /// the plain string serializer instead.
    /// </summary>
    private readonly RdCall<CodeElementModel, string> _CodeElement_get_Name;
    public IRdCall<CodeElementModel, string> CodeElement_get_Name { get {return _CodeElement_get_Name;}}
    private readonly RdCall<CodeElementModel, string> _CodeElement_get_FullName;
    public IRdCall<CodeElementModel, string> CodeElement_get_FullName { get {return _CodeElement_get_FullName;}}
    /// <summary>
    /// ProjectItem, Parent and Namespace, and the two get_Type calls below, are built with nullable
    /// response serializers, so a null result travels as a valid reply rather than a failure.
    /// </summary>
    private readonly RdCall<CodeElementModel, ProjectItemModel> _CodeElement_get_ProjectItem;
    public IRdCall<CodeElementModel, ProjectItemModel> CodeElement_get_ProjectItem { get {return _CodeElement_get_ProjectItem;}}
    private readonly RdCall<CodeElementModel, CodeElementModel> _CodeElement_get_Parent;
    public IRdCall<CodeElementModel, CodeElementModel> CodeElement_get_Parent { get {return _CodeElement_get_Parent;}}
    /// <summary>
    /// Bases returns a list rather than a single nullable element, so no ValueCanBeNull flag is set
    /// for it.
    /// </summary>
    private readonly RdCall<CodeElementModel, List<CodeElementModel>> _CodeElement_get_Bases;
    public IRdCall<CodeElementModel, List<CodeElementModel>> CodeElement_get_Bases { get {return _CodeElement_get_Bases;}}
    private readonly RdCall<CodeElementModel, CodeElementModel> _CodeElement_get_Namespace;
    public IRdCall<CodeElementModel, CodeElementModel> CodeElement_get_Namespace { get {return _CodeElement_get_Namespace;}}
    /// <summary>
    /// CodeFunction_get_Type and CodeParameter_get_Type share request type, response type and
    /// serializers with Parent and Namespace. Only their constructor position and binding names
    /// tell the four apart.
    /// </summary>
    private readonly RdCall<CodeElementModel, CodeElementModel> _CodeFunction_get_Type;
    public IRdCall<CodeElementModel, CodeElementModel> CodeFunction_get_Type { get {return _CodeFunction_get_Type;}}
    private readonly RdCall<CodeElementModel, CodeElementModel> _CodeParameter_get_Type;
    public IRdCall<CodeElementModel, CodeElementModel> CodeParameter_get_Type { get {return _CodeParameter_get_Type;}}
    /// <summary>
    /// Stores the 27 calls, rejects any null one, flags the calls with nullable responses, and
    /// registers every call in BindableChildren under a fixed name. Parameters are positional and
    /// several share a type. Swapping two same-typed arguments in the caller would still compile,
    /// yet it would store a call in the wrong field and bind it under the wrong name.
    /// </summary>
    private DteProtocolModel (
        RdCall<Unit, string> dTE_Name, 
        RdCall<Unit, string> dTE_FileName, 
        RdCall<Unit, string> dTE_CommandLineArgs, 
        RdCall<Unit, string> solution_FileName, 
        RdCall<Unit, int> solution_Count, 
        RdCall<int, ProjectModel> solution_Item, 
        RdCall<Unit, List<ProjectModel>> solution_get_Projects, 
        RdCall<ProjectModel, string> project_get_Name, 
        RdCall<Project_set_NameRequest, Unit> project_set_Name, 
        RdCall<ProjectModel, string> project_get_FileName, 
        RdCall<ProjectModel, Unit> project_Delete, 
        RdCall<ProjectItemModel, string> projectItem_get_Name, 
        RdCall<ProjectItem_set_NameRequest, Unit> projectItem_set_Name, 
        RdCall<ProjectItemModel, ProjectItemKindModel> projectItem_get_Kind, 
        RdCall<ProjectItemModel, List<ProjectItemModel>> projectItem_get_ProjectItems, 
        RdCall<ProjectItemModel, LanguageModel> projectItem_get_Language, 
        RdCall<ProjectItemModel, List<CodeElementModel>> fileCodeModel_get_CodeElements, 
        RdCall<CodeElementModel, List<CodeElementModel>> codeElement_get_Children, 
        RdCall<CodeElementModel, Access> codeElement_get_Access, 
        RdCall<CodeElementModel, string> codeElement_get_Name, 
        RdCall<CodeElementModel, string> codeElement_get_FullName, 
        RdCall<CodeElementModel, ProjectItemModel> codeElement_get_ProjectItem, 
        RdCall<CodeElementModel, CodeElementModel> codeElement_get_Parent, 
        RdCall<CodeElementModel, List<CodeElementModel>> codeElement_get_Bases, 
        RdCall<CodeElementModel, CodeElementModel> codeElement_get_Namespace, 
        RdCall<CodeElementModel, CodeElementModel> codeFunction_get_Type, 
        RdCall<CodeElementModel, CodeElementModel> codeParameter_get_Type
    ) {
        // Every check runs before any field is assigned, so a null argument makes construction
        // fail with ArgumentNullException naming that parameter and leaves no partly filled model.
        if (dTE_Name == null) throw new System.ArgumentNullException("dTE_Name");
        if (dTE_FileName == null) throw new System.ArgumentNullException("dTE_FileName");
        if (dTE_CommandLineArgs == null) throw new System.ArgumentNullException("dTE_CommandLineArgs");
        if (solution_FileName == null) throw new System.ArgumentNullException("solution_FileName");
        if (solution_Count == null) throw new System.ArgumentNullException("solution_Count");
        if (solution_Item == null) throw new System.ArgumentNullException("solution_Item");
        if (solution_get_Projects == null) throw new System.ArgumentNullException("solution_get_Projects");
        if (project_get_Name == null) throw new System.ArgumentNullException("project_get_Name");
        if (project_set_Name == null) throw new System.ArgumentNullException("project_set_Name");
        if (project_get_FileName == null) throw new System.ArgumentNullException("project_get_FileName");
        if (project_Delete == null) throw new System.ArgumentNullException("project_Delete");
        if (projectItem_get_Name == null) throw new System.ArgumentNullException("projectItem_get_Name");
        if (projectItem_set_Name == null) throw new System.ArgumentNullException("projectItem_set_Name");
        if (projectItem_get_Kind == null) throw new System.ArgumentNullException("projectItem_get_Kind");
        if (projectItem_get_ProjectItems == null) throw new System.ArgumentNullException("projectItem_get_ProjectItems");
        if (projectItem_get_Language == null) throw new System.ArgumentNullException("projectItem_get_Language");
        if (fileCodeModel_get_CodeElements == null) throw new System.ArgumentNullException("fileCodeModel_get_CodeElements");
        if (codeElement_get_Children == null) throw new System.ArgumentNullException("codeElement_get_Children");
        if (codeElement_get_Access == null) throw new System.ArgumentNullException("codeElement_get_Access");
        if (codeElement_get_Name == null) throw new System.ArgumentNullException("codeElement_get_Name");
        if (codeElement_get_FullName == null) throw new System.ArgumentNullException("codeElement_get_FullName");
        if (codeElement_get_ProjectItem == null) throw new System.ArgumentNullException("codeElement_get_ProjectItem");
        if (codeElement_get_Parent == null) throw new System.ArgumentNullException("codeElement_get_Parent");
        if (codeElement_get_Bases == null) throw new System.ArgumentNullException("codeElement_get_Bases");
        if (codeElement_get_Namespace == null) throw new System.ArgumentNullException("codeElement_get_Namespace");
        if (codeFunction_get_Type == null) throw new System.ArgumentNullException("codeFunction_get_Type");
        if (codeParameter_get_Type == null) throw new System.ArgumentNullException("codeParameter_get_Type");
        _DTE_Name = dTE_Name;
        _DTE_FileName = dTE_FileName;
        _DTE_CommandLineArgs = dTE_CommandLineArgs;
        _Solution_FileName = solution_FileName;
        _Solution_Count = solution_Count;
        _Solution_Item = solution_Item;
        _Solution_get_Projects = solution_get_Projects;
        _Project_get_Name = project_get_Name;
        _Project_set_Name = project_set_Name;
        _Project_get_FileName = project_get_FileName;
        _Project_Delete = project_Delete;
        _ProjectItem_get_Name = projectItem_get_Name;
        _ProjectItem_set_Name = projectItem_set_Name;
        _ProjectItem_get_Kind = projectItem_get_Kind;
        _ProjectItem_get_ProjectItems = projectItem_get_ProjectItems;
        _ProjectItem_get_Language = projectItem_get_Language;
        _FileCodeModel_get_CodeElements = fileCodeModel_get_CodeElements;
        _CodeElement_get_Children = codeElement_get_Children;
        _CodeElement_get_Access = codeElement_get_Access;
        _CodeElement_get_Name = codeElement_get_Name;
        _CodeElement_get_FullName = codeElement_get_FullName;
        _CodeElement_get_ProjectItem = codeElement_get_ProjectItem;
        _CodeElement_get_Parent = codeElement_get_Parent;
        _CodeElement_get_Bases = codeElement_get_Bases;
        _CodeElement_get_Namespace = codeElement_get_Namespace;
        _CodeFunction_get_Type = codeFunction_get_Type;
        _CodeParameter_get_Type = codeParameter_get_Type;
        // The seven flagged calls are exactly those built with ReadStringNullable,
        // ReadProjectItemModelNullable or ReadCodeElementModelNullable. Adding a nullable call
        // means changing both its serializer and this flag.
        _CodeElement_get_Name.ValueCanBeNull = true;
        _CodeElement_get_FullName.ValueCanBeNull = true;
        _CodeElement_get_ProjectItem.ValueCanBeNull = true;
        _CodeElement_get_Parent.ValueCanBeNull = true;
        _CodeElement_get_Namespace.ValueCanBeNull = true;
        _CodeFunction_get_Type.ValueCanBeNull = true;
        _CodeParameter_get_Type.ValueCanBeNull = true;
        // The string keys are the names under which each call is identified and bound as a child
        // of this model. They must stay identical on both ends of the protocol for calls to meet
        // their handlers.
        BindableChildren.Add(new KeyValuePair<string, object>("dTE_Name", _DTE_Name));
        BindableChildren.Add(new KeyValuePair<string, object>("dTE_FileName", _DTE_FileName));
        BindableChildren.Add(new KeyValuePair<string, object>("dTE_CommandLineArgs", _DTE_CommandLineArgs));
        BindableChildren.Add(new KeyValuePair<string, object>("solution_FileName", _Solution_FileName));
        BindableChildren.Add(new KeyValuePair<string, object>("solution_Count", _Solution_Count));
        BindableChildren.Add(new KeyValuePair<string, object>("solution_Item", _Solution_Item));
        BindableChildren.Add(new KeyValuePair<string, object>("solution_get_Projects", _Solution_get_Projects));
        BindableChildren.Add(new KeyValuePair<string, object>("project_get_Name", _Project_get_Name));
        BindableChildren.Add(new KeyValuePair<string, object>("project_set_Name", _Project_set_Name));
        BindableChildren.Add(new KeyValuePair<string, object>("project_get_FileName", _Project_get_FileName));
        BindableChildren.Add(new KeyValuePair<string, object>("project_Delete", _Project_Delete));
        BindableChildren.Add(new KeyValuePair<string, object>("projectItem_get_Name", _ProjectItem_get_Name));
        BindableChildren.Add(new KeyValuePair<string, object>("projectItem_set_Name", _ProjectItem_set_Name));
        BindableChildren.Add(new KeyValuePair<string, object>("projectItem_get_Kind", _ProjectItem_get_Kind));
        BindableChildren.Add(new KeyValuePair<string, object>("projectItem_get_ProjectItems", _ProjectItem_get_ProjectItems));
        BindableChildren.Add(new KeyValuePair<string, object>("projectItem_get_Language", _ProjectItem_get_Language));
        BindableChildren.Add(new KeyValuePair<string, object>("fileCodeModel_get_CodeElements", _FileCodeModel_get_CodeElements));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_Children", _CodeElement_get_Children));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_Access", _CodeElement_get_Access));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_Name", _CodeElement_get_Name));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_FullName", _CodeElement_get_FullName));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_ProjectItem", _CodeElement_get_ProjectItem));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_Parent", _CodeElement_get_Parent));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_Bases", _CodeElement_get_Bases));
        BindableChildren.Add(new KeyValuePair<string, object>("codeElement_get_Namespace", _CodeElement_get_Namespace));
        BindableChildren.Add(new KeyValuePair<string, object>("codeFunction_get_Type", _CodeFunction_get_Type));
        BindableChildren.Add(new KeyValuePair<string, object>("codeParameter_get_Type", _CodeParameter_get_Type));
    }
    
    /// <summary>
    /// Builds every call with four delegates: request reader, request writer, response reader and
    /// response writer. For example, Solution_Item gets ReadInt/WriteInt for its int index and
    /// ProjectModel.Read/Write for its result, while Solution_Count uses ReadVoid/WriteVoid because
    /// it has no argument. The list, enum and nullable delegates used here are static fields, which
    /// are initialized before any instance constructor runs.
    /// </summary>
    private DteProtocolModel() : this(
        new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadString, Serializers.WriteString),
        new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadString, Serializers.WriteString),
        new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadString, Serializers.WriteString),
        new RdCall<Unit, string>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadString, Serializers.WriteString),
        new RdCall<Unit, int>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadInt, Serializers.WriteInt),
        new RdCall<int, ProjectModel>(Serializers.ReadInt, Serializers.WriteInt, ProjectModel.Read, ProjectModel.Write),
        new RdCall<Unit, List<ProjectModel>>(Serializers.ReadVoid, Serializers.WriteVoid, ReadProjectModelList, WriteProjectModelList),
        new RdCall<ProjectModel, string>(ProjectModel.Read, ProjectModel.Write, Serializers.ReadString, Serializers.WriteString),
        new RdCall<Project_set_NameRequest, Unit>(Project_set_NameRequest.Read, Project_set_NameRequest.Write, Serializers.ReadVoid, Serializers.WriteVoid),
        new RdCall<ProjectModel, string>(ProjectModel.Read, ProjectModel.Write, Serializers.ReadString, Serializers.WriteString),
        new RdCall<ProjectModel, Unit>(ProjectModel.Read, ProjectModel.Write, Serializers.ReadVoid, Serializers.WriteVoid),
        new RdCall<ProjectItemModel, string>(ProjectItemModel.Read, ProjectItemModel.Write, Serializers.ReadString, Serializers.WriteString),
        new RdCall<ProjectItem_set_NameRequest, Unit>(ProjectItem_set_NameRequest.Read, ProjectItem_set_NameRequest.Write, Serializers.ReadVoid, Serializers.WriteVoid),
        new RdCall<ProjectItemModel, ProjectItemKindModel>(ProjectItemModel.Read, ProjectItemModel.Write, ReadProjectItemKindModel, WriteProjectItemKindModel),
        new RdCall<ProjectItemModel, List<ProjectItemModel>>(ProjectItemModel.Read, ProjectItemModel.Write, ReadProjectItemModelList, WriteProjectItemModelList),
        new RdCall<ProjectItemModel, LanguageModel>(ProjectItemModel.Read, ProjectItemModel.Write, ReadLanguageModel, WriteLanguageModel),
        new RdCall<ProjectItemModel, List<CodeElementModel>>(ProjectItemModel.Read, ProjectItemModel.Write, ReadCodeElementModelList, WriteCodeElementModelList),
        new RdCall<CodeElementModel, List<CodeElementModel>>(CodeElementModel.Read, CodeElementModel.Write, ReadCodeElementModelList, WriteCodeElementModelList),
        new RdCall<CodeElementModel, Access>(CodeElementModel.Read, CodeElementModel.Write, ReadAccess, WriteAccess),
        new RdCall<CodeElementModel, string>(CodeElementModel.Read, CodeElementModel.Write, ReadStringNullable, WriteStringNullable),
        new RdCall<CodeElementModel, string>(CodeElementModel.Read, CodeElementModel.Write, ReadStringNullable, WriteStringNullable),
        new RdCall<CodeElementModel, ProjectItemModel>(CodeElementModel.Read, CodeElementModel.Write, ReadProjectItemModelNullable, WriteProjectItemModelNullable),
        new RdCall<CodeElementModel, CodeElementModel>(CodeElementModel.Read, CodeElementModel.Write, ReadCodeElementModelNullable, WriteCodeElementModelNullable),
        new RdCall<CodeElementModel, List<CodeElementModel>>(CodeElementModel.Read, CodeElementModel.Write, ReadCodeElementModelList, WriteCodeElementModelList),
        new RdCall<CodeElementModel, CodeElementModel>(CodeElementModel.Read, CodeElementModel.Write, ReadCodeElementModelNullable, WriteCodeElementModelNullable),
        new RdCall<CodeElementModel, CodeElementModel>(CodeElementModel.Read, CodeElementModel.Write, ReadCodeElementModelNullable, WriteCodeElementModelNullable),
        new RdCall<CodeElementModel, CodeElementModel>(CodeElementModel.Read, CodeElementModel.Write, ReadCodeElementModelNullable, WriteCodeElementModelNullable)
    ) {}
    

    /// <summary>
    /// A fixed constant returned to the base class as this model's serialization hash. Nothing in
    /// this file derives it.
    /// </summary>
    protected override long SerializationHash {get {return 5483477509085460992L;}}

    /// <summary>
    /// Supplies the base class with the serializer registration routine below.
    /// </summary>
    protected override Action<ISerializers> Register { get { return RegisterDeclaredTypesSerializers; } }


    /// <summary>
    /// Registers DteRoot's declared types through RegisterToplevelOnce, keyed by typeof(DteRoot),
    /// so repeated calls register them only once.
    /// </summary>
    public static void RegisterDeclaredTypesSerializers(ISerializers serializers) {
        serializers.RegisterToplevelOnce(typeof(DteRoot), DteRoot.RegisterDeclaredTypesSerializers);
    }
    
    /// <summary>
    /// Runs the parameterless constructor to create all calls. It then identifies the model with an
    /// id made by mixing the root id with its name, and binds it to the protocol for the given
    /// lifetime. Identify must come before Bind, because binding relies on the ids assigned to the
    /// model and its children.
    /// </summary>
    public DteProtocolModel (Lifetime lifetime, IProtocol protocol) : this() {
        Identify(protocol.Identities, RdId.Root.Mix("DteProtocolModel"));
        Bind(lifetime, protocol, "DteProtocolModel");
    }

    
    /// <summary>
    /// Writes a multi-line dump: the model name, then each call on its own indented line in
    /// declaration order, then a closing parenthesis. The IndentCookie using block restores the
    /// indent before the final ")" is printed.
    /// </summary>
    public override void Print(PrettyPrinter printer) {
        printer.Println("DteProtocolModel (");
        using (printer.IndentCookie()) {
            printer.Print("dTE_Name = "); _DTE_Name.PrintEx(printer); printer.Println();
            printer.Print("dTE_FileName = "); _DTE_FileName.PrintEx(printer); printer.Println();
            printer.Print("dTE_CommandLineArgs = "); _DTE_CommandLineArgs.PrintEx(printer); printer.Println();
            printer.Print("solution_FileName = "); _Solution_FileName.PrintEx(printer); printer.Println();
            printer.Print("solution_Count = "); _Solution_Count.PrintEx(printer); printer.Println();
            printer.Print("solution_Item = "); _Solution_Item.PrintEx(printer); printer.Println();
            printer.Print("solution_get_Projects = "); _Solution_get_Projects.PrintEx(printer); printer.Println();
            printer.Print("project_get_Name = "); _Project_get_Name.PrintEx(printer); printer.Println();
            printer.Print("project_set_Name = "); _Project_set_Name.PrintEx(printer); printer.Println();
            printer.Print("project_get_FileName = "); _Project_get_FileName.PrintEx(printer); printer.Println();
            printer.Print("project_Delete = "); _Project_Delete.PrintEx(printer); printer.Println();
            printer.Print("projectItem_get_Name = "); _ProjectItem_get_Name.PrintEx(printer); printer.Println();
            printer.Print("projectItem_set_Name = "); _ProjectItem_set_Name.PrintEx(printer); printer.Println();
            printer.Print("projectItem_get_Kind = "); _ProjectItem_get_Kind.PrintEx(printer); printer.Println();
            printer.Print("projectItem_get_ProjectItems = "); _ProjectItem_get_ProjectItems.PrintEx(printer); printer.Println();
            printer.Print("projectItem_get_Language = "); _ProjectItem_get_Language.PrintEx(printer); printer.Println();
            printer.Print("fileCodeModel_get_CodeElements = "); _FileCodeModel_get_CodeElements.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_Children = "); _CodeElement_get_Children.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_Access = "); _CodeElement_get_Access.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_Name = "); _CodeElement_get_Name.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_FullName = "); _CodeElement_get_FullName.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_ProjectItem = "); _CodeElement_get_ProjectItem.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_Parent = "); _CodeElement_get_Parent.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_Bases = "); _CodeElement_get_Bases.PrintEx(printer); printer.Println();
            printer.Print("codeElement_get_Namespace = "); _CodeElement_get_Namespace.PrintEx(printer); printer.Println();
            printer.Print("codeFunction_get_Type = "); _CodeFunction_get_Type.PrintEx(printer); printer.Println();
            printer.Print("codeParameter_get_Type = "); _CodeParameter_get_Type.PrintEx(printer); printer.Println();
        }
        printer.Print(")");
    }
    
    /// <summary>
    /// Reuses Print with a SingleLinePrettyPrinter, so the same dump comes back as one line of
    /// text.
    /// </summary>
    public override string ToString() {
        var printer = new SingleLinePrettyPrinter();
        Print(printer);
        return printer.ToString();
    }
    
    /// <summary>
    /// Reader delegates for composite responses. List wraps an element reader to read a whole list,
    /// ReadEnum reads an enum value, and NullableClass wraps a reader so the value may also be read
    /// as null.
    /// </summary>
    public static CtxReadDelegate<List<ProjectModel>> ReadProjectModelList = SerializersEx.List<ProjectModel>(ProjectModel.Read);
    public static CtxReadDelegate<ProjectItemKindModel> ReadProjectItemKindModel = Serializers.ReadEnum<ProjectItemKindModel>;
    public static CtxReadDelegate<List<ProjectItemModel>> ReadProjectItemModelList = SerializersEx.List<ProjectItemModel>(ProjectItemModel.Read);
    public static CtxReadDelegate<LanguageModel> ReadLanguageModel = Serializers.ReadEnum<LanguageModel>;
    public static CtxReadDelegate<List<CodeElementModel>> ReadCodeElementModelList = SerializersEx.List<CodeElementModel>(CodeElementModel.Read);
    public static CtxReadDelegate<Access> ReadAccess = Serializers.ReadEnum<Access>;
    public static CtxReadDelegate<string> ReadStringNullable = SerializersEx.NullableClass<string>(Serializers.ReadString);
    public static CtxReadDelegate<ProjectItemModel> ReadProjectItemModelNullable = SerializersEx.NullableClass<ProjectItemModel>(ProjectItemModel.Read);
    public static CtxReadDelegate<CodeElementModel> ReadCodeElementModelNullable = SerializersEx.NullableClass<CodeElementModel>(CodeElementModel.Read);
    
    /// <summary>
    /// Writer counterparts of the readers above. Each call pairs one reader with one writer, for
    /// example ReadCodeElementModelList with WriteCodeElementModelList for
    /// CodeElement_get_Children, so each writer must encode exactly what its paired reader decodes.
    /// </summary>
    public static CtxWriteDelegate<List<ProjectModel>> WriteProjectModelList = SerializersEx.List<ProjectModel>(ProjectModel.Write);
    public static CtxWriteDelegate<ProjectItemKindModel> WriteProjectItemKindModel = Serializers.WriteEnum<ProjectItemKindModel>;
    public static CtxWriteDelegate<List<ProjectItemModel>> WriteProjectItemModelList = SerializersEx.List<ProjectItemModel>(ProjectItemModel.Write);
    public static CtxWriteDelegate<LanguageModel> WriteLanguageModel = Serializers.WriteEnum<LanguageModel>;
    public static CtxWriteDelegate<List<CodeElementModel>> WriteCodeElementModelList = SerializersEx.List<CodeElementModel>(CodeElementModel.Write);
    public static CtxWriteDelegate<Access> WriteAccess = Serializers.WriteEnum<Access>;
    public static CtxWriteDelegate<string> WriteStringNullable = SerializersEx.NullableClass<string>(Serializers.WriteString);
    public static CtxWriteDelegate<ProjectItemModel> WriteProjectItemModelNullable = SerializersEx.NullableClass<ProjectItemModel>(ProjectItemModel.Write);
    public static CtxWriteDelegate<CodeElementModel> WriteCodeElementModelNullable = SerializersEx.NullableClass<CodeElementModel>(CodeElementModel.Write);
}
}
