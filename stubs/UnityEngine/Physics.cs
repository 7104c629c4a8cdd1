// Stand-in for Unity's physics: Physics.Raycast against MeshColliders, and a CharacterController that only stops on the ground below it.
using System;

namespace UnityEngine {
    [Flags]
    public enum CollisionFlags {
        /// <summary>
        /// Unity's CollisionFlags also has Sides (1) and Above (2). The stub has neither, so Move
        /// can report only None or Below.
        /// </summary>
        None = 0,
        Below = 4
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
    }

    public class MeshCollider : Collider {
        public Mesh sharedMesh;

        // World-space copy of the mesh, rebuilt when the mesh or the transform changes.
        internal Vector3[] world;
        internal Vector3 min, max;
        Mesh cachedMesh;
        int cachedVersion;
        Vector3 cachedPos, cachedScale;
        Quaternion cachedRot;

        internal void UpdateCache() {
            Transform t = transform;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            // Edits to the mesh are picked up here through its version. Unity's MeshCollider keeps
            // the shape it baked when sharedMesh was assigned until sharedMesh is assigned again.
            if (world != null && ReferenceEquals(cachedMesh, sharedMesh) && cachedVersion == sharedMesh.version
                && pos.Equals(cachedPos) && scale.Equals(cachedScale) && rot.Equals(cachedRot)) return;
            cachedMesh = sharedMesh;
            cachedVersion = sharedMesh.version;
            cachedPos = pos;
            cachedScale = scale;
            cachedRot = rot;
            Vector3[] local = sharedMesh.verticesRaw;
            world = new Vector3[local.Length];
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < local.Length; i++) {
                Vector3 w = pos + rot * Vector3.Scale(local[i], scale);
                world[i] = w;
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
        }
    }

    public static class Physics {
        /// <summary>
        /// Unlike Unity's overloads, none here takes a layer mask or trigger option, so every
        /// active, enabled MeshCollider is tested.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        // Nearest front-facing triangle (Unity's winding: clockwise seen from the front) of an
        // active, enabled MeshCollider; back faces are not hit, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            Ray ray = new Ray(origin, dir);
            float best = maxDistance;
            bool hit = false;
            foreach (GameObject go in Engine.objects.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components) {
                    MeshCollider mc = c as MeshCollider;
                    // Only MeshColliders are tested here, so a CharacterController or any other
                    // Collider is never hit. Unity's raycasts hit colliders of every type.
                    if (mc is null || mc.destroyed || !mc.enabled || mc.sharedMesh is null) continue;
                    mc.UpdateCache();
                    float enter;
                    Bounds box = new Bounds();
                    box.SetMinMax(mc.min, mc.max);
                    if (mc.world.Length == 0 || !box.IntersectRay(ray, out enter) || enter > best) continue;
                    int[] tris = mc.sharedMesh.trianglesRaw;
                    Vector3[] v = mc.world;
                    for (int i = 0; i + 2 < tris.Length; i += 3) {
                        Vector3 v0 = v[tris[i]], e1 = v[tris[i + 1]] - v0, e2 = v[tris[i + 2]] - v0;
                        Vector3 p = Vector3.Cross(dir, e2);
                        float det = Vector3.Dot(e1, p);
                        if (det < 1e-8f) continue;
                        float inv = 1 / det;
                        Vector3 s = origin - v0;
                        float u = Vector3.Dot(s, p) * inv;
                        if (u < 0 || u > 1) continue;
                        Vector3 q = Vector3.Cross(s, e1);
                        float w = Vector3.Dot(dir, q) * inv;
                        if (w < 0 || u + w > 1) continue;
                        float t = Vector3.Dot(e2, q) * inv;
                        if (t < 0 || t > best) continue;
                        best = t;
                        hit = true;
                        hitInfo.point = origin + dir * t;
                        hitInfo.normal = Vector3.Cross(e1, e2).normalized;
                        hitInfo.distance = t;
                        hitInfo.collider = mc;
                        hitInfo.transform = mc.transform;
                    }
                }
            }
            return hit;
        }
    }

    // Moves its transform; the only collision is with the ground: moving down, it stops on the first
    // MeshCollider surface under its bottom (center.y - height/2), found by a ray cast down from just
    // above that bottom. With no surface below it does not go down.
    public class CharacterController : Collider {
        const float Skin = 0.1f;

        public float height = 2;
        public Vector3 center = Vector3.zero;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public CollisionFlags Move(Vector3 motion) {
            Transform t = transform;
            Vector3 start = t.position;
            Vector3 target = start + motion;
            CollisionFlags flags = CollisionFlags.None;
            isGrounded = false;
            if (motion.y <= 0) {
                float oldBottom = start.y + center.y - height / 2;
                float newBottom = target.y + center.y - height / 2;
                RaycastHit hit;
                Vector3 origin = new Vector3(target.x + center.x, oldBottom + Skin, target.z + center.z);
                if (Physics.Raycast(origin, Vector3.down, out hit)) {
                    if (newBottom <= hit.point.y + 1e-4f) {
                        target.y += hit.point.y - newBottom;
                        flags |= CollisionFlags.Below;
                        isGrounded = true;
                    }
                } else {
                    target.y = start.y;
                }
            }
            t.position = target;
            velocity = Time.deltaTime > 0 ? (target - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }
    }
}
