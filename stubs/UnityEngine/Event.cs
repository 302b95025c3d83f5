// A stand-in for the Unity engine, written for this project: IMGUI events. Each frame's OnGUI passes
// are a Layout event, one event per host input of the frame, and a Repaint event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Used = 12,

        // Unity 4's older lower-case name.
        keyDown = 4,
    }

    [Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8,
    }

    public sealed class Event
    {
        EventType m_Type;
        Vector2 m_MousePosition;

        public EventType type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// The mouse in screen GUI coordinates, whatever group is open.
        /// </summary>
        internal Vector2 absoluteMousePosition
        {
            get { return m_MousePosition; }
            set { m_MousePosition = value; }
        }

        public Vector2 delta { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public EventModifiers modifiers { get; set; }

        public bool shift
        {
            get { return (modifiers & EventModifiers.Shift) != 0; }
        }

        public bool isKey
        {
            get { return m_Type == EventType.KeyDown || m_Type == EventType.KeyUp; }
        }

        /// <summary>
        /// Marks the event as handled: later controls and OnGUI calls of this pass see Used.
        /// </summary>
        public void Use()
        {
            m_Type = EventType.Used;
        }

        /// <summary>
        /// The event of the OnGUI pass under way; null outside OnGUI.
        /// </summary>
        public static Event current { get; internal set; }

        /// <summary>
        /// The frame loop sets current to each of these in turn and calls every OnGUI.
        /// </summary>
        internal static IEnumerable<Event> FrameEvents()
        {
            List<Event> events = new List<Event>();
            events.Add(Frame(EventType.Layout));
            events.AddRange(Input.TakeEvents());
            events.Add(Frame(EventType.Repaint));

            foreach (Event e in events)
            {
                EventType type = e.type;
                GUIState.BeginPass(e);
                yield return e;
                GUIState.EndPass(e, type);
            }
            current = null;
        }

        static Event Frame(EventType type)
        {
            Event e = new Event();
            e.type = type;
            e.absoluteMousePosition = Input.guiMousePosition;
            e.modifiers = Input.modifiers;
            return e;
        }
    }
}
