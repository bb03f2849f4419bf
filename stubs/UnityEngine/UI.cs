// Stand-in for the Unity engine (not Unity's code): UI elements, UnityEvents and the EventSystem.
// Nothing is drawn; the host prints texts and clicks buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();

        // A listener as a scene's inspector sets it: a method of an object, by name, with fixed arguments.
        // Unlike AddListener's, it is copied with the object, pointed at the copy.
        public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));

        internal UnityEventBase CopyWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = persistent.Select(p => (remap(p.target), p.method, p.args.Select(a => a is Object o ? remap(o) : a).ToArray())).ToList();
            copy.ClearRuntime();
            return copy;
        }
        protected abstract void ClearRuntime();

        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (var (target, method, fixedArgs) in persistent.ToList())
            {
                if (target == null) continue;
                object[] args = fixedArgs.Length > 0 ? fixedArgs : dynamicArgs;
                if (target is MonoBehaviour m) { Engine.Call(m, method, args); continue; }
                MethodInfo info = target.GetType().GetMethods().FirstOrDefault(mi => mi.Name == method && mi.GetParameters().Length == args.Length)
                    ?? target.GetType().GetMethods().First(mi => mi.Name == method && mi.GetParameters().Length == 0);
                info.Invoke(target, info.GetParameters().Length == 0 ? new object[0] : args);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction c in calls.ToList()) c(); }
        protected override void ClearRuntime() => calls = new List<UnityAction>();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> c in calls.ToList()) c(arg0); }
        protected override void ClearRuntime() => calls = new List<UnityAction<T0>>();
    }
}

namespace UnityEngine.EventSystems
{
    // The pointer handlers a scene sets on an object; the host's `hover` calls onPointerEnter.
    public class EventTrigger : Behaviour
    {
        public UnityEngine.Events.UnityEvent onPointerEnter = new UnityEngine.Events.UnityEvent();
    }

    public class EventSystem
    {
        /// <summary>
        /// Always the same instance here, never null; Unity's is null while no EventSystem is
        /// active.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        // What the pointer last clicked; the host sets it.
        public GameObject currentSelectedGameObject;
        /// <summary>
        /// Only stores the object here; Unity's also sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public override string Describe() => $"text=\"{text}\" color={color}";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public override string Describe() => $"sprite={sprite?.name} color={color}{(enabled ? "" : " off")}";
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// A plain field here: any value is kept and no event fires, unlike Unity's Slider, which
        /// clamps to its range and invokes onValueChanged.
        /// </summary>
        public float value;
        public override string Describe() => $"value={value:0.#}";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public override string Describe() => interactable ? "button" : "button not interactable";
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
        public override string Describe() => "isOn=" + on;
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        int chosen;
        public int value
        {
            get => chosen;
            // Stores any int here; Unity's Dropdown clamps the value to the range of its options.
            set { if (chosen == value) return; chosen = value; onValueChanged.Invoke(value); }
        }
        public override string Describe() => "value=" + chosen;
    }
}
