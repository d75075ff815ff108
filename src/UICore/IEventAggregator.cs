namespace VirtualCamera.UICore
{
    /// <summary>
    /// Hands out one shared instance per event class.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
