// Stand-in of the Unity engine: trigger physics. Colliders are spheres; once a frame every pair of
// enabled colliders on active objects that overlaps sends OnTriggerEnter/Stay/Exit to the scripts
// of both objects, never between colliders of one GameObject nor between ignored layers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 center;
        public float radius = 0.5f;
        public bool isTrigger;
        public bool enabled = true;
        internal Vector3 worldCenter => transform.position + transform.rotation * center;
    }

    public class SphereCollider : Collider { }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Adds the motion straight to the position with no collision or sliding, unlike Unity's
        /// CharacterController.Move, which stops and slides against colliders.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (enabled) transform.position += motion;
        }
    }

    public static class Physics
    {
        private static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (System.Math.Min(layer1, layer2), System.Math.Max(layer1, layer2));
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        internal static void Step()
        {
            var colliders = Engine.registered.OfType<Collider>().Where(c => c && c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Unity also needs a Rigidbody or CharacterController on one of the pair
                    // before it sends trigger messages; this stub needs neither.
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    int la = a.gameObject.layer, lb = b.gameObject.layer;
                    if (ignored.Contains((System.Math.Min(la, lb), System.Math.Max(la, lb)))) continue;
                    if (Vector3.Distance(a.worldCenter, b.worldCenter) <= a.radius + b.radius) now.Add((a, b));
                }
            foreach (var (a, b) in now)
                Send(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
                if (a && b) Send(a, b, "OnTriggerExit");
            touching = now;
        }

        private static void Send(Collider a, Collider b, string message)
        {
            if (a && b) a.SendMessage(message, b);
            if (a && b) b.SendMessage(message, a);
        }
    }
}
