// Stand-in for the water physics asset: FluidVolume is a body of water given by the box collider on its object
// (its top is the surface); each fixed step it tells the bodies' colliders that enter or leave it
// (OnFluidVolumeEnter/OnFluidVolumeExit with a FluidVolumeMessage). BuoyancyForce lifts a rigidbody by the part
// of its box collider below the surface: WeightFactor times the body's weight (shared among the body's
// BuoyancyForce components) when fully under, and slows it by DragScalar and AngularDragScalar while in water.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FluidVolumeMessage
{
    public FluidVolume fluidVolume;
    public Collider collider;
}

public class FluidVolume : MonoBehaviour
{
    public float density = 1000f;
    readonly HashSet<Collider> inside = new HashSet<Collider>();

    BoxCollider Box => GetComponent<BoxCollider>();

    public static IEnumerable<FluidVolume> All() => FindObjectsOfType<FluidVolume>();

    /// The point moved onto the water's surface (straight up or down).
    public Vector3 ProjectPointOntoSurface(Vector3 p)
    {
        BoxCollider b = Box;
        if (b == null) return new Vector3(p.x, transform.position.y, p.z);
        return new Vector3(p.x, b.transform.TransformPoint(b.center + Vector3.up * b.size.y * 0.5f).y, p.z);
    }

    /// Whether a point is inside the water's box.
    public bool Contains(Vector3 p)
    {
        BoxCollider b = Box;
        if (b == null) return p.y <= transform.position.y;
        Vector3 l = b.transform.InverseTransformPoint(p) - b.center, h = b.size * 0.5f;
        return Mathf.Abs(l.x) <= h.x && Mathf.Abs(l.y) <= h.y && Mathf.Abs(l.z) <= h.z;
    }

    void FixedUpdate()
    {
        var now = new HashSet<Collider>();
        foreach (Rigidbody rb in FindObjectsOfType<Rigidbody>())
            foreach (Collider c in rb.GetComponentsInChildren<Collider>())
                if (c.enabled && Contains(c.bounds.center)) now.Add(c);
        foreach (Collider c in now.Where(c => !inside.Contains(c)).ToList())
            c.gameObject.SendMessage("OnFluidVolumeEnter", new FluidVolumeMessage { fluidVolume = this, collider = c }, SendMessageOptions.DontRequireReceiver);
        foreach (Collider c in inside.Where(c => c && !now.Contains(c)).ToList())
            c.gameObject.SendMessage("OnFluidVolumeExit", new FluidVolumeMessage { fluidVolume = this, collider = c }, SendMessageOptions.DontRequireReceiver);
        inside.Clear();
        inside.UnionWith(now);
    }
}

public class BuoyancyForce : MonoBehaviour
{
    public BoxCollider BuoyancyCollider;
    public float WeightFactor = 1f, DragScalar = 1f, AngularDragScalar = 1f;
    Rigidbody body;

    public void setRigidbody(Rigidbody rb) => body = rb;

    /// The part (0..1) of the collider's box below the surface of the water it is in.
    public float Submerged()
    {
        if (BuoyancyCollider == null) return 0;
        Bounds b = BuoyancyCollider.bounds;
        foreach (FluidVolume v in FluidVolume.All())
        {
            if (!v.Contains(new Vector3(b.center.x, v.ProjectPointOntoSurface(b.center).y - 0.001f, b.center.z))) continue;
            float surface = v.ProjectPointOntoSurface(b.center).y;
            return b.size.y <= 0 ? (b.center.y < surface ? 1 : 0) : Mathf.Clamp01((surface - b.min.y) / b.size.y);
        }
        return 0;
    }

    void FixedUpdate()
    {
        Rigidbody rb = body ?? GetComponentInParent<Rigidbody>();
        if (rb == null || rb.isKinematic) return;
        float f = Submerged();
        if (f <= 0) return;
        int share = rb.GetComponentsInChildren<BuoyancyForce>().Length;
        Vector3 at = BuoyancyCollider.bounds.center;
        rb.AddForceAtPosition(-Physics.gravity * rb.mass * WeightFactor * f / Mathf.Max(1, share), at);
        rb.AddForceAtPosition(-rb.GetPointVelocity(at) * DragScalar * f * rb.mass / Mathf.Max(1, share), at);
        rb.AddTorque(-rb.angularVelocity * AngularDragScalar * f * rb.mass / Mathf.Max(1, share));
    }
}
