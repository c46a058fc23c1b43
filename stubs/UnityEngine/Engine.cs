// Stand-in for the Unity engine (not Unity's code): the frame loop, time, input, trigger contacts
// and the log. Its state is static, as one engine's is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // Pairs of colliders that are in contact now.
        private static readonly HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        // Starts a fresh world: no objects, time 0, no keys held.
        public static void NewWorld()
        {
            GameObject.all.Clear();
            contacts.Clear();
            Time.time = 0;
            Input.held = new HashSet<KeyCode>();
            Input.heldBefore = new HashSet<KeyCode>();
        }

        // Awake on every behaviour not yet awoken, then Start on every one not yet started.
        public static void Wake()
        {
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours.Where(behaviour => !behaviour.awoken))
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        }

        // One frame with these keys held: new behaviours wake, active ones update, then contacts.
        public static void Frame(IEnumerable<KeyCode> keys)
        {
            Input.heldBefore = Input.held;
            Input.held = new HashSet<KeyCode>(keys);
            Time.time += Time.deltaTime;
            Wake();
            foreach (MonoBehaviour behaviour in Behaviours().Where(behaviour => behaviour.gameObject.activeSelf))
            {
                Send(behaviour, "Update");
            }
            CheckContacts();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return GameObject.all.SelectMany(gameObject => gameObject.components.OfType<MonoBehaviour>()).ToList();
        }

        // Calls a message method by name, private ones too, as the engine does.
        private static void Send(Component component, string message, params object[] arguments)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        // A pair that starts to overlap while one side has a simulated Rigidbody2D enters contact,
        // and both objects get OnTriggerEnter2D with the other's collider.
        private static void CheckContacts()
        {
            List<BoxCollider2D> colliders = GameObject.all.Where(gameObject => gameObject.activeSelf)
                .SelectMany(gameObject => gameObject.components.OfType<BoxCollider2D>()).ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider2D first = colliders[i];
                    BoxCollider2D second = colliders[j];
                    if (!(IsSimulated(first) || IsSimulated(second)) || !first.Overlaps(second))
                    {
                        contacts.Remove((first, second));
                    }
                    else if (contacts.Add((first, second)))
                    {
                        SendTriggerEnter(first.gameObject, second);
                        SendTriggerEnter(second.gameObject, first);
                    }
                }
            }
        }

        private static bool IsSimulated(Collider2D collider)
        {
            Rigidbody2D body = collider.GetComponent<Rigidbody2D>();
            return body != null && body.simulated;
        }

        private static void SendTriggerEnter(GameObject gameObject, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, "OnTriggerEnter2D", other);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => 1f / 60;
    }

    public enum KeyCode
    {
        A,
        D,
        Space
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !heldBefore.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !held.Contains(key) && heldBefore.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
