// Stand-in for the PostSharp weaver: PostSharp.exe INPUT OUTPUT runs the tasks that INPUT's attributes require.
using System;
using System.IO;
using System.Linq;
using System.Xml;

using Mono.Cecil;
using PostSharp.CodeModel;
using PostSharp.Extensibility;

namespace PostSharp
{
    public static class Weaver
    {
        public static int Main(string[] args)
        {
            ModuleDefinition module = ModuleDefinition.ReadModule(args[0]);

            // Attribute types and plug-ins are found in this folder.
            PostSharpRequirements[] requirements = module.GetTypes().SelectMany(type => type.Methods).SelectMany(method => method.CustomAttributes)
                .Select(attribute => Type.GetType(attribute.AttributeType.FullName + ", " + attribute.AttributeType.Scope.Name))
                .Where(type => typeof(IRequirePostSharp).IsAssignableFrom(type))
                .Select(type => ((IRequirePostSharp)Activator.CreateInstance(type)).GetPostSharpRequirements()).ToArray();
            foreach (string plugIn in requirements.SelectMany(requirement => requirement.PlugIns).Distinct())
            {
                XmlDocument document = new XmlDocument();
                document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugIn + ".psplugin"));
                // Tasks run in the order this file lists them, and every other attribute and child
                // of TaskType is ignored, unlike PostSharp, which orders tasks by their phases and
                // dependencies.
                foreach (XmlElement taskType in document.GetElementsByTagName("TaskType"))
                {
                    if (requirements.Any(requirement => requirement.Tasks.Contains(taskType.GetAttribute("Name"))))
                    {
                        Task task = (Task)Activator.CreateInstance(Type.GetType(taskType.GetAttribute("Implementation"), true));
                        task.Project = new Project(new ModuleDeclaration(module));
                        if (!task.Execute())
                        {
                            return 1;
                        }
                    }
                }
            }

            module.Write(args[1]);
            return 0;
        }
    }
}
