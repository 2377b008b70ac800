using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One agent of SRVOCoreSimulator, which steps it in four passes (neighbours, buffer, movement,
/// position); SRVOController sets its tuning fields each frame. Unlike NRVOAgent, which solves
/// half-planes, the movement pass searches the velocity space, sampling a cost around the
/// desired velocity.
/// </summary>
public class SRVOAgent
{
    public SRVOCoreSimulator simulator;

    public Vector2 position;

    public Vector2 velocity;

    public Vector2 desiredVelocity;

    public float agentTimeHorizon;

    public float neighbourDistance;

    public float radius;

    public float maxSpeed;

    public bool debug;

    List<SRVOAgent> neighbours = new List<SRVOAgent>();

    Vector2 bufferVelocity;

    public void UpdateNeighbours()
    {
        neighbours.Clear();

        // Every agent is checked, and the agent itself is always in its own list, as in NRVOAgent.
        float sqr = neighbourDistance * neighbourDistance;
        for (int i = 0; i < simulator.agents.Count; i++)
        {
            if ((simulator.agents[i].position - position).sqrMagnitude <= sqr)
                neighbours.Add(simulator.agents[i]);
        }
    }

    public void Buffer()
    {
        bufferVelocity = velocity;
    }

    /// <summary>
    /// Fills the simulator's vos with one velocity obstacle per neighbour (as many as it holds),
    /// then searches from the cheaper of the desired velocity and the crowd's flow here: it tries
    /// eight steps around the best velocity so far, takes the cheapest that is better, and halves
    /// the step when none is, until the step is under qualityCutoff.
    /// </summary>
    public void UpdateMovement()
    {
        int count = 0;
        for (int i = 0; i < neighbours.Count && count < simulator.vos.Length; i++)
        {
            SRVOAgent other = neighbours[i];
            if (other == this) continue;

            if (simulator.vos[count] == null)
                simulator.vos[count] = new VO();
            // Each agent takes half of the avoidance, so the obstacle's apex is the mean velocity.
            simulator.vos[count].Set((bufferVelocity + other.bufferVelocity) * 0.5f, other.position - position, radius + other.radius);
            count++;
        }

        Vector2 best = Vector2.ClampMagnitude(desiredVelocity, maxSpeed);
        float bestCost = Cost(best, count);
        Vector2 flow = Vector2.ClampMagnitude(simulator.SampleDensity(position), maxSpeed);
        float flowCost = Cost(flow, count);
        if (flowCost < bestCost)
        {
            best = flow;
            bestCost = flowCost;
        }

        float step = maxSpeed * simulator.stepScale;
        for (int iteration = 0; iteration < 100 && step > simulator.qualityCutoff; iteration++)
        {
            Vector2 next = best;
            float nextCost = bestCost;
            for (int i = 0; i < 8; i++)
            {
                float angle = i * Mathf.PI / 4;
                Vector2 sample = Vector2.ClampMagnitude(best + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * step, maxSpeed);
                float cost = Cost(sample, count);
                if (cost < nextCost)
                {
                    next = sample;
                    nextCost = cost;
                }
            }

            if (nextCost < bestCost)
            {
                best = next;
                bestCost = nextCost;
            }
            else
            {
                step *= 0.5f;
            }
        }

        velocity = best;
    }

    /// <summary>
    /// A velocity's distance from desiredVelocity, plus each obstacle's penalty. With debug, each
    /// sample is plotted at position + v, from white (cheap) to red at 1 / colorScale.
    /// </summary>
    float Cost(Vector2 v, int count)
    {
        float cost = (v - desiredVelocity).magnitude;
        for (int i = 0; i < count; i++)
        {
            cost += simulator.vos[i].Penalty(v, agentTimeHorizon, simulator.DeltaTime);
        }

        if (debug)
            simulator.Plot(position + v, Color.Lerp(Color.white, Color.red, cost * simulator.colorScale));
        return cost;
    }

    public void UpdatePosition()
    {
        // This uses the simulator's fixed step, not the frame time.
        position += velocity * simulator.DeltaTime;
    }

    /// <summary>
    /// A neighbour's reciprocal velocity obstacle: the velocities that would meet it within the
    /// time horizon if it took the other half of the change.
    /// </summary>
    public class VO
    {
        Vector2 apex;
        Vector2 relativePosition;
        float combinedRadius;

        public void Set(Vector2 apex, Vector2 relativePosition, float combinedRadius)
        {
            this.apex = apex;
            this.relativePosition = relativePosition;
            this.combinedRadius = combinedRadius;
        }

        /// <summary>
        /// 0 outside the obstacle. Inside, combinedRadius / t − combinedRadius / timeHorizon for a
        /// meeting after t seconds, which grows as the meeting nears. Agents that already overlap
        /// pay for any speed short of parting within one step.
        /// </summary>
        public float Penalty(Vector2 v, float timeHorizon, float deltaTime)
        {
            Vector2 relativeVelocity = (v - apex) * 2;
            float distance = relativePosition.magnitude;
            if (distance < combinedRadius)
            {
                return Mathf.Max(0, Vector2.Dot(relativeVelocity, relativePosition / distance) + (combinedRadius - distance) / deltaTime);
            }

            // The first time t at which |relativeVelocity * t − relativePosition| = combinedRadius.
            float along = Vector2.Dot(relativeVelocity, relativePosition);
            float speedSqr = relativeVelocity.sqrMagnitude;
            float discriminant = along * along - speedSqr * (distance * distance - combinedRadius * combinedRadius);
            if (along <= 0 || discriminant < 0)
                return 0;

            float t = (along - Mathf.Sqrt(discriminant)) / speedSqr;
            return t < timeHorizon ? combinedRadius / t - combinedRadius / timeHorizon : 0;
        }
    }
}
