/*
 * Scans every method of every type in the module being processed and, on each method whose
 * attribute's constructor belongs to a type printed as the MyMethodAttribute name, injects IL:
 * five no-op instructions, then a call to Console.WriteLine(string) with a fixed greeting. The
 * matched attribute is then removed from the method, and the writer is detached and disposed.
 * After all types are walked, the base task's result is returned.
 */
using System;
using System.Collections.Generic;

using PostSharp.Extensibility;

using PostSharp.CodeModel;

namespace FirstPlugin.Task
{
    public partial class FirstPSTask: PostSharp.Extensibility.Task
    {
        public override bool Execute()
        {
            ModuleDeclaration module = base.Project.Module;

            foreach (TypeDefDeclaration type in module.Types)
            {
                foreach (MethodDefDeclaration method in type.Methods)
                {
                    foreach (CustomAttributeDeclaration attribute in method.CustomAttributes)
                    {
                        // The comparison uses the printed form of the type with its assembly name
                        // in brackets, so only that exact spelling triggers injection.
                        if (attribute.Constructor.DeclaringType.ToString() == "[FirstPSPlugin]FirstPSPlugin.MyMethodAttribute")
                        {
                            InstructionWriter writer = new InstructionWriter();

                            try
                            {
                                // A fresh sequence is created in the method body and added to its
                                // root block, giving the writer a place to emit into.
                                InstructionSequence sequence = method.MethodBody.CreateInstructionSequence();
                                method.MethodBody.RootInstructionBlock.AddInstructionSequence(sequence, NodePosition.After, null);

                                writer.AttachInstructionSequence(sequence);

                                /////In the following lines, 
                                /////we are filling the scope of the instruction sequence with the instructions' opcode

                                writer.EmitInstruction(OpCodeNumber.Nop);
                                writer.EmitInstruction(OpCodeNumber.Nop);
                                writer.EmitInstruction(OpCodeNumber.Nop);
                                writer.EmitInstruction(OpCodeNumber.Nop);
                                writer.EmitInstruction(OpCodeNumber.Nop);

                                AssemblyRefDeclaration mscorlib = base.Project.Module.FindMscorlib();
                                TypeRefDeclaration console = mscorlib.FindType("System.Console", BindingOptions.Default);

                                // Only the first WriteLine overload whose single parameter prints
                                // as string is used; if none matches, only the no-ops are emitted.
                                foreach (MethodRefDeclaration writeLineMethod in console.MethodRefs.GetByName("WriteLine"))
                                {
                                    if (writeLineMethod.Signature.ParameterTypes.Count == 1 && writeLineMethod.Signature.ParameterTypes[0].ToString() == "string")
                                    {
                                        writer.EmitInstructionString(OpCodeNumber.Ldstr, "Hello Postsharp!");
                                        writer.EmitInstructionMethod(OpCodeNumber.Call, writeLineMethod);

                                        break;
                                    }
                                }

                                // Removing the matched attribute means the marker no longer stays
                                // on the method.
                                method.CustomAttributes.Remove(attribute);

                                writer.DetachInstructionSequence(true);
                            }
                            finally
                            {
                                if (writer != null)
                                {
                                    writer.Dispose();
                                }
                            }

                            // Stops scanning this method's attributes after the first match, so
                            // each method is injected at most once.
                            break;
                        }
                    }
                }
            }

            // The base task's return value decides the overall result.
            return base.Execute();
        }
    }
}
