namespace UnifiedTools_CS
{
    /// <summary>
    /// One planned step of a resource copy: New copies Source to Target, Conflict backs Target up
    /// and overwrites it, Remove backs Target up and deletes it (Source is null).
    /// </summary>
    public class CopyOperation
    {
        public enum OperationResult
        {
            New,
            Conflict,
            Remove
        }

        public string Source { get; set; }
        public string Target { get; set; }
        public OperationResult Operation { get; set; }

        public CopyOperation(string source, string target, OperationResult operation)
        {
            Source = source;
            Target = target;
            Operation = operation;
        }
    }
}
