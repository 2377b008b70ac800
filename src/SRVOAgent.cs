using UnityEngine;

/// <summary>
/// One agent of SRVOCoreSimulator, which steps it in four passes (neighbours, buffer, movement,
/// position); SRVOController sets its tuning fields each frame.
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

    public void UpdateNeighbours()
    {
        throw new System.NotImplementedException();
    }

    public void Buffer()
    {
        throw new System.NotImplementedException();
    }

    public void UpdateMovement()
    {
        throw new System.NotImplementedException();
    }

    public void UpdatePosition()
    {
        throw new System.NotImplementedException();
    }

    public class VO
    {
    }
}
