/*
 * A wheel on its suspension, as a component on the wheel's mount (a child of the model's body).
 * The wheel rolls along the mount's local Z axis, its axle is the local X axis, and it hangs down
 * the local -Y axis by up to suspensionTravel. Each fixed step a ray from the mount, radius plus
 * suspensionTravel long, finds the ground (the body's own colliders and triggers aside); the
 * spring (springRate per metre of compression, plus springPreload metres when fully extended) and
 * the damper push the body up from there. The wheel's spin (its inertia from mass and radius) is
 * driven by axisTorque, held by axisBrake and dragged along by the ground; the slip between its
 * rim and the ground, forward and sideways, gives the grip forces through FrictionCurve, scaled by
 * the load and by the friction coefficients (the slip coefficients scale the slip). RPM is the
 * spin; SuspensionTravel the suspension's full travel; visualWheel, when set, is moved down the
 * suspension and turned with the spin.
 */
using System;
using UnityEngine;

public class UniversalWheel : MonoBehaviour
{
    public float mass = 1;
    public float radius = 0.1f;
    public float suspensionTravel = 0.05f;
    public float springRate = 100;
    public float springPreload;
    public float damping = 5;
    public float axisTorque;
    public float axisBrake;
    public float forwardFrictionCoef = 1;
    public float forwardSlipCoef = 1;
    public float sidewayFrictionCoef = 1;
    public float sidewaySlipCoef = 1;
    // set from the car's channels (WheelDataNew.UpdateWheel)
    public bool param1;
    public bool param2;
    public Rigidbody rigidBody;
    public Transform visualWheel;
    public float RPM;

    static FrictionCurve curve = new FrictionCurve(new Vector4(0.714f, 1.4f, 1f, -0.2f));
    float omega;
    float spin;
    bool visualSet;
    Vector3 visualPos;
    Quaternion visualRot;

    public float SuspensionTravel
    {
        get { return suspensionTravel; }
    }

    public bool GetGroundHit(out RaycastHit hit)
    {
        hit = new RaycastHit();
        RaycastHit[] hits = Physics.RaycastAll(transform.position, -transform.up, radius + suspensionTravel);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.isTrigger || (rigidBody != null && hits[i].collider.attachedRigidbody == rigidBody))
            {
                continue;
            }
            hit = hits[i];
            return true;
        }
        return false;
    }

    void FixedUpdate()
    {
        if (rigidBody == null)
        {
            return;
        }
        float dt = Time.fixedDeltaTime;
        float inertia = 0.5f * mass * radius * radius;
        RaycastHit hit;
        float extension = suspensionTravel;
        if (!GetGroundHit(out hit))
        {
            omega += axisTorque * dt / inertia;
            brake(axisBrake * dt / inertia);
            updateVisual(extension);
            return;
        }
        extension = Math.Max(0, hit.distance - radius);
        Vector3 up = transform.up;
        Vector3 center = transform.position - up * extension;
        Vector3 v = rigidBody.GetPointVelocity(center);

        float compression = suspensionTravel + radius - hit.distance;
        float load = springRate * (compression + springPreload) - damping * Vector3.Dot(v, up);
        if (load < 0)
        {
            load = 0;
        }

        Vector3 forward = Vector3.ProjectOnPlane(transform.forward, hit.normal).normalized;
        Vector3 side = Vector3.ProjectOnPlane(transform.right, hit.normal).normalized;
        float vForward = Vector3.Dot(v, forward);
        float vSide = Vector3.Dot(v, side);

        // the ground's pull on the spin, taken as the friction curve's slope at no slip so that a
        // light wheel settles in one step
        float stiffness = forwardFrictionCoef * load * forwardSlipCoef * curve.d * curve.c * curve.b;
        float effInertia = inertia + dt * stiffness * radius * radius;
        float fForward = grip(omega * radius - vForward, forwardFrictionCoef, forwardSlipCoef, load);
        omega += (axisTorque - fForward * radius) * dt / effInertia;
        brake(axisBrake * dt / effInertia);
        fForward = grip(omega * radius - vForward, forwardFrictionCoef, forwardSlipCoef, load);
        float fSide = -grip(vSide, sidewayFrictionCoef, sidewaySlipCoef, load);

        rigidBody.AddForceAtPosition(up * load + forward * fForward + side * fSide, center);
        updateVisual(extension);
    }

    void brake(float change)
    {
        if (Math.Abs(omega) <= change)
        {
            omega = 0;
        }
        else
        {
            omega -= Math.Sign(omega) * change;
        }
        RPM = omega * 60 / (2 * Mathf.PI);
    }

    static float grip(float slip, float frictionCoef, float slipCoef, float load)
    {
        return Math.Sign(slip) * frictionCoef * load * curve.GetFriction(Math.Abs(slip) * slipCoef);
    }

    void updateVisual(float extension)
    {
        if (visualWheel == null)
        {
            return;
        }
        if (!visualSet)
        {
            visualSet = true;
            visualPos = transform.InverseTransformPoint(visualWheel.position);
            visualRot = Quaternion.Inverse(transform.rotation) * visualWheel.rotation;
        }
        spin = (spin + RPM * 6 * Time.fixedDeltaTime) % 360;
        visualWheel.position = transform.TransformPoint(visualPos) - transform.up * extension;
        visualWheel.rotation = transform.rotation * Quaternion.Euler(spin, 0, 0) * visualRot;
    }
}
