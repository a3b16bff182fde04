namespace Dranonor
{
    // A CommandTask starts Idle (its field is never set before Run), so Idle is the default.
    public enum CommandTaskState
    {
        /// <summary>
        /// Members take the values 0, 1 and 2 in declaration order, so inserting one shifts the
        /// values after it.
        /// </summary>
        Idle,
        Running,
        Completed,
    }
}
