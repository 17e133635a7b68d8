// Stand-in for Unity's Animator and StateMachineBehaviour: an animator with one state of one second that runs the
// state machine behaviours attached to it — enter when it becomes active and enabled, update every frame with the
// normalized time growing by one per second (unscaled time), exit when it is disabled or deactivated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public float length;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        const float StateLength = 1f;

        // The behaviours of the animator's one state, run in this order.
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        [NonSerialized] float normalizedTime;
        [NonSerialized] bool inState;

        public T AddBehaviour<T>() where T : StateMachineBehaviour, new()
        {
            var b = ScriptableObject.CreateInstance<T>();
            behaviours.Add(b);
            return b;
        }

        AnimatorStateInfo StateInfo()
        {
            return new AnimatorStateInfo { normalizedTime = normalizedTime, length = StateLength };
        }

        void OnEnable()
        {
            normalizedTime = 0f;
            inState = true;
            foreach (var b in behaviours.ToArray())
                if (b != null) b.OnStateEnter(this, StateInfo(), 0);
        }

        void Update()
        {
            if (!inState) return;
            // Unscaled time keeps the state running while timeScale is 0; Unity's Animator in its
            // default Normal update mode follows scaled time and stops.
            normalizedTime += Time.unscaledDeltaTime / StateLength;
            foreach (var b in behaviours.ToArray())
                if (b != null) b.OnStateUpdate(this, StateInfo(), 0);
        }

        void OnDisable()
        {
            if (!inState) return;
            inState = false;
            // Being destroyed (or torn down with the scene) is no state exit.
            if (dying || destroyed || go == null || go.dying) return;
            foreach (var b in behaviours.ToArray())
                if (b != null) b.OnStateExit(this, StateInfo(), 0);
        }
    }
}
