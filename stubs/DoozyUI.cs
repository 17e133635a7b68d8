// Stand-in for Doozy UI (DoozyUI): UIElement windows that show and hide, instantly or with an animation of a
// short unscaled time, and raise their in/out animation finished events when it ends.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace DoozyUI
{
    // A move animation: the side an element slides in from or out to.
    [System.Serializable]
    public class Move
    {
        public enum MoveDirection
        {
            Left,
            Right
        }

        public MoveDirection moveDirection = MoveDirection.Left;
    }

    // The animations an element plays when it shows (inAnimations) or hides (outAnimations).
    [System.Serializable]
    public class Anim
    {
        public Move move = new Move();
    }

    public class UIElement : MonoBehaviour
    {
        // How long an animated (not instant) show or hide takes, in unscaled seconds.
        public const float AnimationDuration = 0.4f;

        private class Pending
        {
            public UIElement element;
            public bool showing;
            public float endTime;
        }

        private static List<Pending> pending = new List<Pending>();
        private static bool hooked;

        public Anim inAnimations = new Anim();
        public Anim outAnimations = new Anim();

        public UnityEvent OnInAnimationsFinish = new UnityEvent();
        public UnityEvent OnOutAnimationsFinish = new UnityEvent();

        // Elements start hidden; their GameObject stays active either way.
        public bool isVisible;

        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        public void Show(bool instantAction = false)
        {
            isVisible = true;
            Play(true, instantAction);
        }

        public void Hide(bool instantAction = false)
        {
            isVisible = false;
            Play(false, instantAction);
        }

        // Starts the in (showing) or out animation, replacing any this element still has running.
        private void Play(bool showing, bool instantAction)
        {
            pending.RemoveAll(p => p.element == this);
            if (instantAction)
            {
                Finish(showing);
                return;
            }
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
            }
            // The end time takes no duration from inAnimations or outAnimations: every animated
            // show or hide lasts AnimationDuration here, while in Doozy UI each animation has its
            // own configured duration.
            pending.Add(new Pending { element = this, showing = showing, endTime = Time.unscaledTime + AnimationDuration });
        }

        private void Finish(bool showing)
        {
            if (showing)
            {
                OnInAnimationsFinish.Invoke();
            }
            else
            {
                OnOutAnimationsFinish.Invoke();
            }
        }

        // Ends the animations whose time is up, on unscaled time so a paused game still opens and closes windows.
        private static void Tick()
        {
            if (pending.Count == 0)
            {
                return;
            }
            float now = Time.unscaledTime;
            foreach (Pending p in pending.ToArray())
            {
                if (p.endTime > now || !pending.Contains(p))
                {
                    continue;
                }
                pending.Remove(p);
                if (p.element != null)
                {
                    p.element.Finish(p.showing);
                }
            }
        }
    }
}

// Declared for the game's using directive; nothing in it is used. A namespace without a type is not written to the
// assembly, so it holds one internal marker type for the game's `using` to find.
namespace Doozy.Engine.Soundy
{
    internal static class NamespaceMarker
    {
    }
}
