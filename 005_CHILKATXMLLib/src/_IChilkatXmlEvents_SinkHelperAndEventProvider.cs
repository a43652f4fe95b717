/*
 * Bridges ParsePercentDone callbacks from a COM event source to .NET delegates through the
 * connection-point protocol. The provider wraps an object cast to IConnectionPointContainer and
 * finds the events connection point on the first handler add. Each added handler gets its own sink
 * helper, which is advised on that point and forwards percent values to the handler. Removing a
 * handler unadvises its sink, and removing the last one releases the connection point so a later
 * add starts over. Add and remove both lock on the provider.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CHILKATXMLLib;

[TypeLibType(TypeLibTypeFlags.FHidden)]
[ClassInterface(ClassInterfaceType.None)]
public sealed class _IChilkatXmlEvents_SinkHelper : _IChilkatXmlEvents
{
    /// <summary>
    /// Stays null until add_ParsePercentDone assigns it, which happens after the sink is already
    /// advised.
    /// </summary>
    public _IChilkatXmlEvents_ParsePercentDoneEventHandler m_ParsePercentDoneDelegate;

    /// <summary>
    /// Cookie returned by Advise; remove_ParsePercentDone needs it to call Unadvise for this sink.
    /// </summary>
    public int m_dwCookie;

    public void ParsePercentDone(int percent)
    {
        // Guards the gap between Advise and the delegate assignment, when a callback could arrive
        // with no handler.
        if (m_ParsePercentDoneDelegate != null)
        {
            m_ParsePercentDoneDelegate(percent);
        }
    }

    internal _IChilkatXmlEvents_SinkHelper()
    {
        m_dwCookie = 0;
        m_ParsePercentDoneDelegate = null;
    }
}

internal sealed partial class _IChilkatXmlEvents_EventProvider : _IChilkatXmlEvents_Event, IDisposable
{
    private IConnectionPointContainer m_ConnectionPointContainer;

    private System.Collections.ArrayList m_aEventSinkHelpers;

    private IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Runs lazily from the first add, and again after the last handler has been removed.
    /// </summary>
    private void Init()
    {
        IConnectionPoint connectionPoint = null;
        Guid eventsGuid = new(new byte[16]
        {
            44,
            3,
            138,
            171,
            164,
            49,
            8,
            71,
            167,
            83,
            129,
            88,
            213,
            181,
            192,
            185
        });
        m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);
        m_ConnectionPoint = connectionPoint;
        m_aEventSinkHelpers = [];
    }

    public void add_ParsePercentDone(_IChilkatXmlEvents_ParsePercentDoneEventHandler handler)
    {
        lock (this)
        {
            if (m_ConnectionPoint == null)
            {
                Init();
            }
            _IChilkatXmlEvents_SinkHelper sinkHelper = new();
            int cookie = 0;
            // The sink is registered with the COM source before its cookie and delegate are
            // stored.
            m_ConnectionPoint.Advise(sinkHelper, out cookie);
            sinkHelper.m_dwCookie = cookie;
            sinkHelper.m_ParsePercentDoneDelegate = handler;
            m_aEventSinkHelpers.Add(sinkHelper);
        }
    }

    public void remove_ParsePercentDone(_IChilkatXmlEvents_ParsePercentDoneEventHandler handler)
    {
        lock (this)
        {
            if (m_aEventSinkHelpers == null)
            {
                return;
            }
            int count = m_aEventSinkHelpers.Count;
            int index = 0;
            if (0 >= count)
            {
                return;
            }
            while (true)
            {
                _IChilkatXmlEvents_SinkHelper sinkHelper = (_IChilkatXmlEvents_SinkHelper)m_aEventSinkHelpers[index];
                // Matches by delegate equality and removes only the first match, so a handler
                // added twice needs two removes.
                if (sinkHelper.m_ParsePercentDoneDelegate != null && sinkHelper.m_ParsePercentDoneDelegate.Equals(handler))
                {
                    m_aEventSinkHelpers.RemoveAt(index);
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    // count is the size before RemoveAt, so a value of 1 means the list is now
                    // empty and the shared connection point is released.
                    if (1 < count)
                    {
                        break;
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    break;
                }
                index++;
                if (index >= count)
                {
                    break;
                }
            }
        }
    }

    event _IChilkatXmlEvents_ParsePercentDoneEventHandler _IChilkatXmlEvents_Event.ParsePercentDone
    {
        add { add_ParsePercentDone(value); }
        remove { remove_ParsePercentDone(value); }
    }

    public _IChilkatXmlEvents_EventProvider(object connectionPointContainer)
    {
        m_ConnectionPointContainer = (IConnectionPointContainer)connectionPointContainer;
    }

    public void Dispose()
    {
        // Runs the instance's non-public Finalize by reflection, then suppresses finalization so
        // it does not run a second time.
        typeof(_IChilkatXmlEvents_EventProvider)
            .GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(this, null);
        GC.SuppressFinalize(this);
    }
}
