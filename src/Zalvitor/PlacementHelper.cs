/*
 * Moves objects so that their combined render bounds rest on a chosen point, either on the ground
 * plane at y = 0 or on top of whatever a downward sphere cast hits first. DropTarget sets out the
 * drag protocol. OnAttachablePlacementStart and OnAttachablePlacementEnd bracket a drag, HitTest
 * checks whether a pointer ray reaches the target, Place positions the dragged object, and Attach
 * commits it. HangingTarget snaps objects that have an Attachable component to a node. Ground
 * positions an object only inside the PlacementCollider boxes, then piles it or drops it to the
 * plane.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Zalvitor {
    static class PlacementHelper {
        public static Bounds GetObjectBounds(GameObject obj) {
            // Renderer bounds are merged with Encapsulate. Aggregate has no seed, so it throws
            // InvalidOperationException when no renderer passes the filter.
            return obj.GetComponentsInChildren<Renderer>()
                                            .Where(x => { return x.GetComponent<ParticleSystem>() == null && x.GetComponent<RopeRenderer>() == null && x.name != "PlacementHelper"; })
                                            .Select(r => { return r.bounds; })
                                            .Aggregate((b1, b2) => { b1.Encapsulate(b2); return b1; });
        }

        public static void CalculateBoundsAndSetPlacementPosition(GameObject obj, Vector3 hitPosition) {
            Bounds bounds = GetObjectBounds(obj);

            // get distance from center to origin
            Vector3 offset = bounds.center - obj.transform.position;

            // set y-axis to bounding box extents
            obj.transform.position = new Vector3(hitPosition.x - offset.x, hitPosition.y - offset.y + bounds.extents.y, hitPosition.z - offset.z);
        }

        public static bool PlaceObjectOnPlane(GameObject obj, Vector3 target) {
            // The ray starts 20 units above the target and points down. The y = 0 plane is reached
            // only when target.y is above -20; otherwise the object is not moved.
            target.y += 20.0f;

            Ray ray = new Ray(target, -Vector3.up);

            float distance;

            Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
            if (groundPlane.Raycast(ray, out distance)) {
                Vector3 hitPosition = ray.GetPoint(distance);
                CalculateBoundsAndSetPlacementPosition(obj, hitPosition);
            }

            return true;
        }

        /// <summary>
        /// Used to drop hits on the object's own colliders, so the pile cast never lands an object
        /// on itself.
        /// </summary>
        static bool IsPlacementObject(Collider collider, GameObject placementObject) {
            Collider[] colliders = placementObject.GetComponentsInChildren<Collider>();
            if (colliders.Contains(collider)) {
                return true;
            }

            return false;
        }

        public static bool PileObject(Vector3 target, GameObject placementObject) {
            Vector3 start = new Vector3(target.x, target.y + 20.0f, target.z);
            Vector3 end = new Vector3(target.x, target.y - 20.0f, target.z);

            Bounds bounds = GetObjectBounds(placementObject);
            // The sphere radius is the larger of the x and z half-extents, so the cast roughly
            // covers the object's footprint. The cast starts 20 units above the target and points
            // straight down.
            RaycastHit[] hits = Physics.SphereCastAll(start, Mathf.Max(bounds.extents.x, bounds.extents.z), (end - start).normalized, Mathf.Infinity);

            var r = hits.Where(x => { return IsPlacementObject(x.collider, placementObject) == false; })
                        .OrderBy(x => { return x.distance; });

            if (r.Any()) {
                // The hits are sorted by distance, so this is the nearest hit that is not on the
                // object itself.
                RaycastHit hit = r.FirstOrDefault();

                // Landing on the kick-buttons layer is refused. Ground.Place then falls back to
                // the ground plane.
                if (hit.collider.gameObject.layer == GameMode.KICKBUTTONS_LAYER) {
                    return false;
                }

                CalculateBoundsAndSetPlacementPosition(placementObject, hit.point);
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Each target must support all five calls. Ground treats the start and end hooks as no-ops and
    /// never attaches.
    /// </summary>
    public abstract class DropTarget {
        public abstract void OnAttachablePlacementStart();
        public abstract void OnAttachablePlacementEnd();
        public abstract bool HitTest(Ray ray, int layers);
        public abstract void Place(Ray ray, GameObject gameObject, int layers);
        public abstract bool Attach(GameObject gameObject);
    }

    public class HangingTarget : DropTarget {
        GameObject attachmentNode;

        public HangingTarget(GameObject attachmentNode) {
            this.attachmentNode = attachmentNode;
            // Hides the helper straight away, so its collider is disabled and HitTest cannot
            // succeed until OnAttachablePlacementStart enables it.
            OnAttachablePlacementEnd();
        }

        public override void OnAttachablePlacementStart() {
            // dont show helper when pendulum gadget is moving
            if (attachmentNode.GetComponent<HingeJoint>() == null) {
                attachmentNode.GetComponent<BoxCollider>().enabled = true;
                attachmentNode.GetComponent<MeshRenderer>().enabled = true;
            }
        }

        public override void OnAttachablePlacementEnd() {
            attachmentNode.GetComponent<MeshRenderer>().enabled = false;
            attachmentNode.GetComponent<BoxCollider>().enabled = false;
        }

        private bool HitTestObject(Ray ray, int layers, out float distance) {
            distance = 0;
            bool hit = false;
            RaycastHit hitInfo;
            // The ray counts only when the nearest collider on the given layers is the node
            // itself. Any object in front of the node blocks it.
            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layers) && hitInfo.collider.gameObject == attachmentNode) {
                distance = hitInfo.distance;
                hit = true;
            }

            return hit;
        }

        public override bool HitTest(Ray ray, int layers) {
            float distance;
            return HitTestObject(ray, layers, out distance);
        }

        public override void Place(Ray ray, GameObject gameObject, int layers) {
            Attachable att = gameObject.GetComponent<Attachable>();
            if (att != null && attachmentNode.GetComponent<HingeJoint>() == null) {
                // Snaps the object to the node position plus the Attachable's own offset. The ray
                // is not used.
                gameObject.transform.position = attachmentNode.transform.position + att.attachmentOffset;
            }
        }

        public override bool Attach(GameObject gameObject) {
            Attachable att = gameObject.GetComponent<Attachable>();
            if (att != null && attachmentNode.GetComponent<HingeJoint>() == null) {
                // Returns false, and leaves the object unattached, when it has no Attachable or
                // the node has a HingeJoint.
                att.AttachTo(attachmentNode);
                return true;
            }

            return false;
        }
    }

    public class Ground : DropTarget {
        public override void OnAttachablePlacementStart() {
        }

        public override void OnAttachablePlacementEnd() {
        }

        bool HitTestPlane(Ray ray, out float distance) {
            distance = 0;
            Vector3 hitPoint = Vector3.zero;
            bool hit = false;
            Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
            if (groundPlane.Raycast(ray, out distance)) {
                hitPoint = ray.GetPoint(distance);
                hit = true;
            }

            return hit;
        }

        private bool HitTestObjects(Ray ray, int layers, out float distance) {
            distance = 0;
            bool hit = false;
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layers)) {
                distance = hitInfo.distance;
                hit = true;
            }

            return hit;
        }

        public override bool Attach(GameObject gameObject) {
            return false;
        }

        public override bool HitTest(Ray ray, int layers) {
            float distance1;
            float distance2;

            // The || short-circuits, so objects are only raycast when the ground plane is missed,
            // for example when the ray points upward.
            return HitTestPlane(ray, out distance1) || HitTestObjects(ray, layers, out distance2);
        }

        public override void Place(Ray ray, GameObject gameObject, int layers) {
            float distance = 0;
            if (HitTestPlane(ray, out distance)) {
                Vector3 hitPoint = ray.GetPoint(distance);
                // The plane hit point must fall inside one of the PlacementCollider child boxes.
                // Otherwise the object is left where it was. Only the first matching box is used.
                GameObject placementCollider = GameObject.Find("PlacementCollider");
                BoxCollider[] colliders = placementCollider.GetComponentsInChildren<BoxCollider>();
                foreach (BoxCollider col in colliders) {
                    if (col.bounds.Contains(hitPoint)) {
                        PlacementHelper.CalculateBoundsAndSetPlacementPosition(gameObject, hitPoint);

                        // Bounds are recomputed after the first move, so their center is the drop
                        // point used for the pile or plane step.
                        Bounds bounds = PlacementHelper.GetObjectBounds(gameObject);

                        // debug bounding box visual
                        Game.Instance.dbgBounds = bounds;

                        ObjectData od = gameObject.GetComponent<ObjectData>();
                        if (od.groundPlacementOnly) {
                            PlacementHelper.PlaceObjectOnPlane(gameObject, bounds.center);
                        }
                        else if (!PlacementHelper.PileObject(bounds.center, gameObject)) {
                            PlacementHelper.PlaceObjectOnPlane(gameObject, bounds.center);
                        }

                        break;
                    }
                }
            }
        }
    }
}
