// Stand-in for PostSharp's extensibility API: only the members that the plug-in calls.
using System.Collections.Generic;

using PostSharp.CodeModel;

namespace PostSharp.Extensibility
{
    public interface IRequirePostSharp
    {
        PostSharpRequirements GetPostSharpRequirements();
    }

    public class PostSharpRequirements
    {
        public ICollection<string> PlugIns { get; } = new List<string>();

        public ICollection<string> Tasks { get; } = new List<string>();

        public bool VariesWithInstance { get; set; }
    }

    public class Task
    {
        public Project Project { get; internal set; }

        public virtual bool Execute() => true;
    }

    public class Project(ModuleDeclaration module)
    {
        public ModuleDeclaration Module => module;
    }
}
