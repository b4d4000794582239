// Stand-in for PostSharp's code model: thin wrappers over Mono.Cecil, only the members that the plug-in calls.
using System.Collections.Generic;
using System.Linq;

using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;

namespace PostSharp.CodeModel
{
    public enum NodePosition
    {
        After
    }

    public enum BindingOptions
    {
        Default
    }

    public static class OpCodeNumber
    {
        public static readonly OpCode Nop = OpCodes.Nop, Ldstr = OpCodes.Ldstr, Call = OpCodes.Call;
    }

    public class ModuleDeclaration(ModuleDefinition module)
    {
        public IEnumerable<TypeDefDeclaration> Types => module.GetTypes().Select(type => new TypeDefDeclaration(type));

        public AssemblyRefDeclaration FindMscorlib() => new AssemblyRefDeclaration(module, module.AssemblyReferences.First(assembly => assembly.Name == "mscorlib"));
    }

    public class TypeDefDeclaration(TypeDefinition type)
    {
        public IEnumerable<MethodDefDeclaration> Methods => type.Methods.Select(method => new MethodDefDeclaration(method));
    }

    public class MethodDefDeclaration(MethodDefinition method)
    {
        public CustomAttributeDeclarationCollection CustomAttributes => new CustomAttributeDeclarationCollection(method.CustomAttributes);

        public MethodBodyDeclaration MethodBody => new MethodBodyDeclaration(method.Body);
    }

    public class CustomAttributeDeclarationCollection(Collection<CustomAttribute> attributes)
        : List<CustomAttributeDeclaration>(attributes.Select(attribute => new CustomAttributeDeclaration(attribute)))
    {
        /// <summary>
        /// This removes the attribute from the method's Cecil collection but not from this list,
        /// which keeps the wrappers made when CustomAttributes was read, unlike a PostSharp
        /// collection, whose Remove also drops the item from the collection itself.
        /// </summary>
        public new void Remove(CustomAttributeDeclaration attribute) => attributes.Remove(attribute.Attribute);
    }

    public class CustomAttributeDeclaration(CustomAttribute attribute)
    {
        internal CustomAttribute Attribute => attribute;

        public MethodRefDeclaration Constructor => new MethodRefDeclaration(attribute.Constructor);
    }

    public class AssemblyRefDeclaration(ModuleDefinition module, AssemblyNameReference assembly)
    {
        // With BindingOptions.Default, a new reference where the module has none.
        public TypeRefDeclaration FindType(string name, BindingOptions options)
        {
            int dot = name.LastIndexOf('.');
            return new TypeRefDeclaration(module.GetTypeReferences().FirstOrDefault(type => type.FullName == name && type.Scope == assembly)
                ?? new TypeReference(name.Substring(0, dot), name.Substring(dot + 1), module, assembly));
        }
    }

    public class TypeRefDeclaration(TypeReference type)
    {
        private static readonly string[] intrinsicNames = "void bool char int8 uint8 int16 uint16 int32 uint32 int64 uint64 float32 float64 string".Split(' ');

        public MethodRefDeclarationCollection MethodRefs => new MethodRefDeclarationCollection(type);

        // IL's name: a keyword (MetadataType from Void to String), else [Assembly]Namespace.Name, or Namespace.Name in the module.
        public override string ToString() => type.MetadataType <= MetadataType.String ? intrinsicNames[type.MetadataType - MetadataType.Void]
            : type.Scope is AssemblyNameReference assembly ? "[" + assembly.Name + "]" + type.FullName : type.FullName;
    }

    public class MethodRefDeclarationCollection(TypeReference type)
    {
        // Only those that the module holds: none is created.
        public IEnumerable<MethodRefDeclaration> GetByName(string name) => type.Module.GetMemberReferences().OfType<MethodReference>()
            .Where(method => method.Name == name && method.DeclaringType.FullName == type.FullName && method.DeclaringType.Scope == type.Scope)
            .Select(method => new MethodRefDeclaration(method));
    }

    public class MethodRefDeclaration(MethodReference method)
    {
        internal MethodReference Method => method;

        public TypeRefDeclaration DeclaringType => new TypeRefDeclaration(method.DeclaringType);

        public MethodSignature Signature => new MethodSignature(method.Parameters.Select(parameter => new TypeRefDeclaration(parameter.ParameterType)).ToList());
    }

    public class MethodSignature(IList<TypeRefDeclaration> parameterTypes)
    {
        public IList<TypeRefDeclaration> ParameterTypes => parameterTypes;
    }

    public class MethodBodyDeclaration(MethodBody body)
    {
        public InstructionBlock RootInstructionBlock => new InstructionBlock(body);

        public InstructionSequence CreateInstructionSequence() => new InstructionSequence(body);
    }

    public class InstructionBlock(MethodBody body)
    {
        // The sequence goes after every instruction of the block but its closing ret.
        public void AddInstructionSequence(InstructionSequence sequence, NodePosition position, InstructionSequence reference) => sequence.Next = body.Instructions.Last();
    }

    public class InstructionSequence(MethodBody body)
    {
        internal Instruction Next { get; set; }

        internal void Add(Instruction instruction) => body.GetILProcessor().InsertBefore(this.Next, instruction);
    }

    public class InstructionWriter
    {
        private InstructionSequence sequence;

        public void AttachInstructionSequence(InstructionSequence sequence) => this.sequence = sequence;

        public void EmitInstruction(OpCode code) => this.sequence.Add(Instruction.Create(code));

        public void EmitInstructionString(OpCode code, string value) => this.sequence.Add(Instruction.Create(code, value));

        public void EmitInstructionMethod(OpCode code, MethodRefDeclaration method) => this.sequence.Add(Instruction.Create(code, method.Method));

        public void DetachInstructionSequence(bool commit) => this.sequence = null;

        public void Dispose() => this.sequence = null;
    }
}
