/*
 * Drives one crowd agent from a scene object. Start creates an SRVOAgent, registers it with the
 * first SRVOCoreSimulator found in the scene, and aims it at a fixed point 20 units ahead. Each
 * LateUpdate steers the agent toward that point and syncs position between the transform and the
 * agent. It then turns the object toward its movement and copies the inspector settings onto the
 * agent.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.RVO;

public class SRVOController : MonoBehaviour
{
    SRVOAgent agent;
    public bool debug;
    public float radius = 5;

    public float maxSpeed = 5;
    public float agentTimeHorizon = 1;
    public float neighbourDistance = 5;
    public bool freeTransform;
    public Transform velocityTarget;
    public Transform desiredVelocityTarget;

    Vector3 globalTarget;
    Vector3 fwd;
    RVOController rvoController;

    List<Vector3> positionTrace = new List<Vector3>();

    public void Start()
    {
        agent = new SRVOAgent();
        (FindObjectOfType(typeof(SRVOCoreSimulator)) as SRVOCoreSimulator).AddAgent(agent);
        rvoController = GetComponent<RVOController>();
        // Lifts the object by a random amount between 0 and 1 unit; the agent only uses x and z,
        // so this changes height alone.
        transform.position = transform.position + Vector3.up * Random.value * 1;
        agent.position = new Vector2(transform.position.x, transform.position.z);
        fwd = transform.forward;
        globalTarget = transform.position + transform.forward * 20;
        agent.desiredVelocity = To2D(transform.forward * 2);
        positionTrace.Add(transform.position);
    }

    public void LateUpdate()
    {
        // If Start has not run yet, it runs here, so the agent and the first trail point exist
        // before being used.
        if (agent == null)
        {
            Start();
        }
        // A trail point is added once the object moves more than a fifth of its radius from the
        // last one; with radius 5 that is 1 unit, compared squared to avoid a square root.
        if ((transform.position - positionTrace[positionTrace.Count - 1]).sqrMagnitude > radius * radius * 0.2f * 0.2f)
        {
            positionTrace.Add(transform.position);
        }

        for (int i = 0; i < positionTrace.Count - 1; i++)
        {
            Debug.DrawLine(positionTrace[i], positionTrace[i + 1], Color.grey);
        }

        // Steers toward the global target at no more than 3 units; the freeTransform branch below
        // replaces this value.
        agent.desiredVelocity = Vector2.ClampMagnitude(To2D(globalTarget - transform.position), 3.0f);

        Vector3 prevpos = transform.position;
        // With freeTransform or an RVOController, the transform drives the agent; otherwise the
        // agent's simulated position drives the transform, keeping its own height.
        if (freeTransform)
        {
            agent.position = new Vector2(transform.position.x, transform.position.z);
            agent.velocity = To2D(velocityTarget.position - transform.position);
            agent.desiredVelocity = To2D(desiredVelocityTarget.position - transform.position);
        }
        else if (rvoController != null)
        {
            agent.position = new Vector2(transform.position.x, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(agent.position.x, transform.position.y, agent.position.y);
        }

        Vector3 diff = transform.position - prevpos;

        if (diff != Vector3.zero)
        {
            // The blend grows with the step length, capped at 0.2; a 0.1 step at deltaTime 0.02
            // gives 0.02 × 12 × 0.1 × 5 = 0.12.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(diff), Time.deltaTime * 12 * Mathf.Min(diff.magnitude, 0.2f) * 5);
        }

        // Copied every frame so inspector edits reach the agent while running.
        agent.radius = radius;
        agent.maxSpeed = maxSpeed;
        agent.agentTimeHorizon = agentTimeHorizon;
        agent.debug = debug;
        agent.neighbourDistance = neighbourDistance;
    }

    Vector2 To2D(Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }
}
