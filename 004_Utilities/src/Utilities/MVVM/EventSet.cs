/*
 * Maps each event key to one combined multicast delegate, so storage exists only for events that
 * have handlers. Add, Remove, Raise and Exists all lock the dictionary. Raise reads the delegate
 * under the lock but invokes it outside, so handlers run without the lock held. EventKey has no
 * members, so its instances act as keys compared by reference.
 */
using System;
using System.Collections.Generic;

namespace Utilities.MVVM
{
    public class EventKey
    {

    }

    public class EventSet<TEventKey>
    {
        private readonly Dictionary<TEventKey, Delegate> m_events =
        new Dictionary<TEventKey, Delegate>();

        public void Add(TEventKey eventKey, Delegate handler)
        {
            // Requests the lock, blocking the current thread
            lock (m_events)
            {
                Delegate d;
                m_events.TryGetValue(eventKey, out d);
                // For a new key TryGetValue leaves d null, and Delegate.Combine(null, handler)
                // returns the handler alone. Adding the same handler twice makes it run twice.
                m_events[eventKey] = Delegate.Combine(d, handler);
            }
        }

        public void Remove(TEventKey eventKey, Delegate handler)
        {
            lock (m_events)
            {
                Delegate d;
                if (m_events.TryGetValue(eventKey, out d))
                {
                    d = Delegate.Remove(d, handler);

                    // Delegate.Remove returns null once the last handler is gone. The entry is
                    // then deleted, so Exists reports false.
                    if (d != null)
                    {
                        m_events[eventKey] = d;
                    }
                    else
                    {
                        m_events.Remove(eventKey);
                    }
                }
            }

        }

        public void Raise(TEventKey eventKey, object sender, EventArgs e)
        {
            Delegate d;
            lock (m_events)
            {
                m_events.TryGetValue(eventKey, out d);
            }
            if (d != null)
            {
                // DynamicInvoke binds by reflection, so stored delegates must accept (sender, e).
                // An exception thrown by a handler arrives wrapped in TargetInvocationException.
                d.DynamicInvoke(sender, e);
            }
        }

        public bool Exists(TEventKey eventKey)
        {
            lock (m_events)
            {
                return m_events.ContainsKey(eventKey);
            }
        }
    }

    public sealed class EventSet : EventSet<EventKey>
    {

    }
}
