// Stands in for UnityEngine.MonoBehaviour: the base of the game's scripts, with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void Invoke(string methodName, float time) { Engine.Invokes.Add(new Engine.Pending(this, methodName, Time.time + time, -1)); }

        /// <summary>
        /// Any repeatRate is queued here; Unity throws when it is not above 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Invokes.Add(new Engine.Pending(this, methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke() { Engine.Invokes.RemoveAll(p => p.Owner == this); }

        public void CancelInvoke(string methodName) { Engine.Invokes.RemoveAll(p => p.Owner == this && p.Method == methodName); }
    }
}
