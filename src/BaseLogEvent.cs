namespace Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging
{
    /// <summary>
    /// A named event id under the OID of the module that logs it. A subclass sets the three
    /// values once through Init on its own instances.
    /// </summary>
    public abstract class BaseLogEvent
    {
        protected int originator;
        protected int eventId;
        protected string name;

        /// <summary>
        /// Keeps the three values and returns this instance.
        /// </summary>
        public BaseLogEvent Init(int originator, int eventId, string name)
        {
            this.originator = originator;
            this.eventId = eventId;
            this.name = name;
            return this;
        }
    }
}
