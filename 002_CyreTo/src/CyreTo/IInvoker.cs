namespace CyreTo
{
    /// <summary>
    /// Marks the object that sends the commands (ConnectionAgent).
    /// </summary>
    public interface IInvoker
    {
    }
}
