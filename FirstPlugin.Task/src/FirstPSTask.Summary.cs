namespace FirstPlugin.Task
{
    using PostSharp.Extensibility;

    /// <summary>
    /// Registers a pipeline step that weaves a greeting into each marked method, then runs the default Task behaviour.
    /// </summary>
    public partial class FirstPSTask : PostSharp.Extensibility.Task
    {
    }
}
