// Stand-in for FairyGUI's events: listeners with or without a context, bubbling from an object up to its parents.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventContext
    {
        public object sender { get; internal set; }
        public object data;
    }

    public class EventListener
    {
        readonly List<Delegate> calls = new List<Delegate>();
        readonly object owner;
        public EventListener(object owner) { this.owner = owner; }

        // As in FairyGUI, adding the same delegate twice keeps one.
        public void Add(EventCallback0 callback) { calls.Remove(callback); calls.Add(callback); }
        public void Add(EventCallback1 callback) { calls.Remove(callback); calls.Add(callback); }
        public void Remove(EventCallback0 callback) => calls.Remove(callback);
        public void Remove(EventCallback1 callback) => calls.Remove(callback);
        public void Clear() => calls.Clear();

        internal void Invoke(EventContext context)
        {
            context.sender = owner;
            foreach (var d in calls.ToArray())
                if (d is EventCallback0 c0) c0(); else ((EventCallback1)d)(context);
        }

        internal void Call() => Invoke(new EventContext());
    }
}
