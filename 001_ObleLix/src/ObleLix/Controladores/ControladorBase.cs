namespace ObleLix.Controladores
{
    /// <summary>
    /// Base of the screen controllers: Init prepares the controller, Show puts its page on screen.
    /// </summary>
    public abstract class ControladorBase
    {
        public ControladorBase()
        {
        }

        public virtual void Init()
        {
        }

        internal virtual void Show()
        {
        }

        protected virtual void createPages()
        {
        }
    }
}
