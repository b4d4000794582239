/*
 * Method-only attribute that, through IRequirePostSharp, asks PostSharp to load the
 * "FirstPlugin.Task" plug-in and run its "FirstPlugin.Task.MyMethod" task.
 */
using System;
using PostSharp.Extensibility;

namespace FirstPSPlugin
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class MyMethodAttribute : Attribute, IRequirePostSharp
    {
        public PostSharpRequirements GetPostSharpRequirements()

        {

            PostSharpRequirements requirements = new PostSharpRequirements();

            requirements.PlugIns.Add("FirstPlugin.Task");

            requirements.Tasks.Add("FirstPlugin.Task.MyMethod");

            // Every instance builds identical requirements, so they are marked as not varying per
            // attribute instance.
            requirements.VariesWithInstance = false;

            return requirements;

        }
    }
}
