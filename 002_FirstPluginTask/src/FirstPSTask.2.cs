namespace FirstPlugin.Task
{
    using PostSharp.Extensibility;

    /// <summary>
    /// Registers a pipeline step that only runs the default Task behaviour.
    /// </summary>
    public class FirstPSTask : global::PostSharp.Extensibility.Task
    {
        public override bool Execute()
        {
            // Returning the base result keeps the default step's success or failure.
            return base.Execute();
        }
    }
}
