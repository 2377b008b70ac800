/*
 * Steps all registered agents at a fixed rate and shows a flow map on a texture. Update calls
 * ProcessAgents once 1/desiredFrameRate seconds have passed. When densityScale is positive, that
 * pass splats each agent's velocity into a grid cell and its eight neighbours and colours each
 * cell by flow direction and strength. It then runs four phases, each over every agent in list
 * order, and uploads the colour buffer to the material's texture. Plot and SampleDensity map world
 * x,z coordinates onto the texture and the grid.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class SRVOCoreSimulator : MonoBehaviour
{
    public int textureWidth;
    public Material mat;
    public Texture2D tex;
    public float textureSize;
    public float densitySize;
    public int densityWidth;
    public float densityScale;
    Vector2[] density;

    public float desiredFrameRate;
    public float DeltaTime;

    public List<SRVOAgent> agents = new List<SRVOAgent>();
    public float stepScale = 1;
    public float colorScale = 0.05f;
    public float qualityCutoff = 0.05f;

    public void AddAgent(SRVOAgent agent)
    {
        agent.simulator = this;
        agents.Add(agent);
    }

    float lastUpdate = -9999;

    public SRVOAgent.VO[] vos = new SRVOAgent.VO[100];

    Color[] colors;
    bool dirtyColors;

    public void Plot(Vector2 p, Color col)
    {
        // World coordinates scale to pixels by width over textureSize; with 256 pixels over 128
        // units, x = 10 maps to pixel 20. Points outside the texture are ignored.
        int x = Mathf.RoundToInt(p.x * tex.width / textureSize);
        int z = Mathf.RoundToInt(p.y * tex.height / textureSize);
        if (x >= 0 && z >= 0 && x < tex.width && z < tex.height)
        {
            dirtyColors = true;
            colors[x + z * tex.width] = col;
        }
    }

    void Start()
    {
        tex = new Texture2D(textureWidth, textureWidth);
        mat.mainTexture = tex;
        colors = new Color[tex.width * tex.height];
        density = new Vector2[densityWidth * densityWidth];
    }

    void Update()
    {
        // lastUpdate starts at -9999, so the first frame always processes.
        if (Time.time - lastUpdate > 1.0f / desiredFrameRate)
        {
            ProcessAgents();
        }
    }

    public Vector2 SampleDensity(Vector2 p)
    {
        // Uses floor, so each cell covers densitySize/densityWidth units; points outside the grid
        // read as zero.
        int x = Mathf.FloorToInt(p.x * densityWidth / densitySize);
        int z = Mathf.FloorToInt(p.y * densityWidth / densitySize);
        if (x >= 0 && z >= 0 && x < densityWidth && z < densityWidth)
        {
            return density[x + z * densityWidth];
        }
        return Vector2.zero;
    }

    static Vector3 To3D(Vector2 p)
    {
        return new Vector3(p.x, 0, p.y);
    }

    public static Color ColorFromHSV(float hue, float saturation, float value)
    {
        // The hue is in degrees and picks one of six 60-degree sectors; negatives wrap, so -90
        // gives floor -2, then 4, with f = 0.5.
        int hi = System.Convert.ToInt32(Mathf.Floor(hue / 60)) % 6;
        if (hi < 0)
            hi += 6;
        float f = hue / 60 - Mathf.Floor(hue / 60);

        float v = value;
        float p = value * (1 - saturation);
        float q = value * (1 - f * saturation);
        float t = value * (1 - (1 - f) * saturation);

        if (hi == 0)
            return new Color(v, t, p);
        else if (hi == 1)
            return new Color(q, v, p);
        else if (hi == 2)
            return new Color(p, v, t);
        else if (hi == 3)
            return new Color(p, q, v);
        else if (hi == 4)
            return new Color(t, p, v);
        else
            return new Color(v, p, q);
    }

    void ProcessAgents()
    {
        if (lastUpdate < 0)
        {
            lastUpdate = -(1.0f / desiredFrameRate);
        }
        // Each tick reports a fixed step of 1/desiredFrameRate, not the real time elapsed.
        DeltaTime = 1.0f / desiredFrameRate;

        if (densityScale > 0)
        {
            for (int i = 0; i < density.Length; i++)
            {
                density[i] = Vector2.zero;
            }

            for (int i = 0; i < agents.Count; i++)
            {
                int x = Mathf.FloorToInt(agents[i].position.x * densityWidth / densitySize);
                int z = Mathf.FloorToInt(agents[i].position.y * densityWidth / densitySize);
                for (int j = 0; j < dx.Length; j++)
                {
                    int nx = x + dx[j];
                    int nz = z + dy[j];
                    if (nx >= 0 && nz >= 0 && nx < densityWidth && nz < densityWidth)
                    {
                        Vector2 vel = agents[i].velocity;
                        float mag = vel.magnitude;
                        if (mag > 0)
                        {
                            // Dividing by the square root of speed leaves a contribution of
                            // sqrt(speed) times the weight; speed 4 adds 2 × densityScale at the
                            // centre and 1 × densityScale to each side cell.
                            density[nx + nz * densityWidth] += dscale[j] * vel * (1f / Mathf.Sqrt(mag)) * densityScale;
                        }
                    }
                }
            }

            dirtyColors = true;
            for (int j = 0; j < density.Length; j++)
            {
                // Hue comes from the flow direction, brightness from four times its strength. Each
                // grid cell writes the colour entry with the same index.
                colors[j] = ColorFromHSV(Mathf.Atan2(density[j].y, density[j].x) * Mathf.Rad2Deg, 1, density[j].magnitude * 4);
            }
        }

        // Separate loops let each phase finish for every agent before the next phase starts on any
        // agent.
        for (int i = 0; i < agents.Count; i++)
        {
            agents[i].UpdateNeighbours();
        }

        for (int i = 0; i < agents.Count; i++)
        {
            agents[i].Buffer();
        }

        for (int i = 0; i < agents.Count; i++)
        {
            agents[i].UpdateMovement();
        }

        for (int i = 0; i < agents.Count; i++)
        {
            agents[i].UpdatePosition();
        }

        lastUpdate = Time.time;

        // The texture is only uploaded once something has been plotted or the density map has been
        // drawn.
        if (dirtyColors)
        {
            tex.SetPixels(colors);
            tex.Apply();
        }
    }

    /// <summary>
    /// Offsets for the centre cell, four side cells and four diagonals, weighted 1, 0.5 and 0.3 in
    /// dscale.
    /// </summary>
    int[] dx = new int[] { 0, -1, 0, 1, 0, -1, -1, 1, 1 };
    int[] dy = new int[] { 0, 0, 1, 0, -1, -1, 1, -1, 1 };
    float[] dscale = new float[] { 1, 0.5f, 0.5f, 0.5f, 0.5f, 0.3f, 0.3f, 0.3f, 0.3f };
}
