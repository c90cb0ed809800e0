using System;
using System.Collections.Generic;

/// <summary>
/// Sends game events to the listeners registered for the event's type. Listeners may add or remove
/// listeners, or clear them all, while an event is being sent: each send goes over a copy of the
/// list taken when it starts, so a change made by a handler applies from the next event on.
/// </summary>
public class GameEventManager : NormalSingleton<GameEventManager>
{
    private Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();

    /// <summary>
    /// A listener already registered for the type is not added a second time, so it is called
    /// once per event.
    /// </summary>
    public void AddListener<T>(Action<T> listener) where T : GameEvent
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(typeof(T), out list))
        {
            list = new List<Delegate>();
            listeners.Add(typeof(T), list);
        }

        if (!list.Contains(listener))
        {
            list.Add(listener);
        }
    }

    public void RemoveListener<T>(Action<T> listener) where T : GameEvent
    {
        List<Delegate> list;
        if (listeners.TryGetValue(typeof(T), out list))
        {
            list.Remove(listener);
        }
    }

    /// <summary>
    /// Drops every listener of every event type.
    /// </summary>
    public void RemoveAll()
    {
        listeners.Clear();
    }

    /// <summary>
    /// Calls, in the order they were added, the listeners registered for T when the send starts.
    /// </summary>
    public void TriggerEvent<T>(T e) where T : GameEvent
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(typeof(T), out list) || list.Count == 0)
        {
            return;
        }

        var copy = new List<Delegate>(list);
        foreach (Delegate listener in copy)
        {
            ((Action<T>)listener)(e);
        }
    }
}
