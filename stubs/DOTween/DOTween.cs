// Small working replacement of the DOTween calls that the scripts make (own code, not DOTween's):
// tweens and sequences, advanced each frame by a behaviour on the engine stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        Linear
    }

    public static class DOTween
    {
        private const string updaterName = "[DOTween]";

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Resumes every tween with this id.
        public static void Play(object id)
        {
            SetPlaying(id, true);
        }

        // Pauses every tween with this id.
        public static void Pause(object id)
        {
            SetPlaying(id, false);
        }

        private static void SetPlaying(object id, bool isPlaying)
        {
            foreach (Tween tween in Updater().tweens)
            {
                if (Equals(tween.id, id))
                {
                    tween.isPlaying = isPlaying;
                }
            }
        }

        // The behaviour that advances the current world's tweens, made by the first tween.
        internal static DOTweenUpdater Updater()
        {
            GameObject host = GameObject.Find(updaterName);
            if (host == null)
            {
                host = new GameObject(updaterName);
                host.AddComponent<DOTweenUpdater>();
            }
            return host.GetComponent<DOTweenUpdater>();
        }
    }

    internal class DOTweenUpdater : MonoBehaviour
    {
        // The tweens playing on their own; those in a sequence are moved by it.
        internal readonly List<Tween> tweens = new List<Tween>();

        private void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.isPlaying && tween.Step(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
