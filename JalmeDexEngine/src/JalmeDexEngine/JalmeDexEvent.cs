/*
 * A delegate for calling a handler with arguments, and the event id list.
 */
using System;

namespace JalmeDexEngine
{
    public delegate Object event_invoker(Delegate d, params Object[] args);

    public static class JalmeDexEvent
    {
        public enum EID
        {
            BeforeChangeScene,
        }
    }
}
