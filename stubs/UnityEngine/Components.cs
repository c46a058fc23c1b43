// Stand-in for the Unity engine (not Unity's code): the components the scripts use, holding
// their state; nothing is drawn or played.
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float aspect;
        public float orthographicSize;
    }

    public class AudioClip
    {
        public string name;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play here only sets the flag, which stays set until Stop; in Unity, Play starts the clip
        /// and isPlaying turns false by itself once a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
    }

    public class Collider2D : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        // Offset and size are scaled by the absolute localScale; localPosition is the place.
        internal bool Overlaps(BoxCollider2D other)
        {
            return Math.Abs(Center().x - other.Center().x) < (Size().x + other.Size().x) / 2
                && Math.Abs(Center().y - other.Center().y) < (Size().y + other.Size().y) / 2;
        }

        private Vector2 Center()
        {
            Vector3 scale = transform.localScale;
            return new Vector2(transform.localPosition.x + offset.x * Math.Abs(scale.x), transform.localPosition.y + offset.y * Math.Abs(scale.y));
        }

        private Vector2 Size()
        {
            Vector3 scale = transform.localScale;
            return new Vector2(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y));
        }
    }
}
