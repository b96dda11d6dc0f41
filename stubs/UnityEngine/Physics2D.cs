// Stand-in for Unity's 2D physics triggers (Collider2D, BoxCollider2D; engine), for the console player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        [NonSerialized] internal Rect lastBox;
        [NonSerialized] internal int lastStep = -2;

        internal abstract Vector2 BoxSize { get; }

        internal Rect WorldBox()
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position;
            Vector2 size = BoxSize;
            // The box ignores rotation and offset, unlike Unity's BoxCollider2D.
            float w = Math.Abs(size.x * s.x), h = Math.Abs(size.y * s.y);
            return new Rect(c.x - w / 2f, c.y - h / 2f, w, h);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 BoxSize { get { return size; } }
    }

    internal static partial class Engine
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static int physicsStep;

        // Each collider is tested with the box it swept since the last step, so a fast one can't pass through another.
        static void PhysicsStep()
        {
            physicsStep++;
            List<Collider2D> live = colliders.FindAll(c => !c.destroyed && c.en && c.go.hierActive);
            Rect[] swept = new Rect[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D c = live[i];
                Rect now = c.WorldBox();
                Rect prev = c.lastStep == physicsStep - 1 ? c.lastBox : now;
                swept[i] = Rect.MinMaxRect(Math.Min(now.xMin, prev.xMin), Math.Min(now.yMin, prev.yMin), Math.Max(now.xMax, prev.xMax), Math.Max(now.yMax, prev.yMax));
                c.lastBox = now;
                c.lastStep = physicsStep;
            }
            var touching = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // A trigger on either side is enough here, whereas Unity also needs a
                    // Rigidbody2D on one of the pair to send trigger messages.
                    if (!(a.isTrigger || b.isTrigger) || !swept[i].Overlaps(swept[j]))
                        continue;
                    touching.Add((a, b));
                    if (!contacts.Contains((a, b)))
                        entered.Add((a, b));
                }
            contacts = touching;
            foreach (var (a, b) in entered)
            {
                // Only OnTriggerEnter2D is sent; Unity also sends OnTriggerStay2D and
                // OnTriggerExit2D.
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        // Colliders not seen by the last step start their sweep where they stand before this frame's Updates.
        static void MarkNewColliders()
        {
            foreach (Collider2D c in colliders)
                if (c.lastStep != physicsStep && !c.destroyed && c.en && c.go.hierActive)
                {
                    c.lastBox = c.WorldBox();
                    c.lastStep = physicsStep;
                }
        }

        static void SendTrigger(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour mb in self.GetComponents<MonoBehaviour>())
                Call(mb, "OnTriggerEnter2D", other);
        }
    }
}
