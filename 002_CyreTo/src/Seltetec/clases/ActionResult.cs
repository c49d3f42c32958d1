namespace Seltetec.clases
{
    /// <summary>
    /// An Error that carries the value produced by the action in ReturnObject.
    /// </summary>
    public class ActionResult : Error
    {
        public object getReturnObject()
        {
            return ReturnObject;
        }
    }
}
