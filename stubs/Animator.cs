// Stands in for UnityEngine.Animator: a record of the state played and the triggers set; no animation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal readonly List<string> Triggers = new List<string>();
        internal string State;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;

        public void Play(string stateName) { State = stateName; }

        public void SetTrigger(string name) { Triggers.Add(name); }
    }

    public class RuntimeAnimatorController : Object { }
}
