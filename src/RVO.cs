/*
 * Simulates reciprocal collision avoidance for agents moving on the XZ plane. NRVOCoreSimulator
 * steps all registered NRVOAgent objects at a fixed rate, in four passes: gather neighbours,
 * snapshot velocities, choose new velocities, then move. UpdateMovement turns each neighbour into
 * a half-plane of allowed velocities and takes the allowed velocity closest to desiredVelocity. If
 * no velocity is allowed, it loosens every half-plane by a binary-searched amount. NRVOController
 * creates an agent and registers it with the first simulator it finds. Each frame it copies its
 * settings into the agent and syncs the agent's position with its transform.
 */
#pragma warning disable 162

using System;
using System.Linq;
using System.Collections.Generic;
using Pathfinding;
using Pathfinding.RVO;
using Pathfinding.WindowsStore;
using UnityEngine;

public class NRVOAgent
{
	public NRVOCoreSimulator simulator;

	public Vector2 position;

	public Vector2 velocity;

	public Vector2 desiredVelocity;

	public float agentTimeHorizon;

	public float neighbourDistance;

	public float radius;

	public float maxSpeed;

	public bool debug;

	/// <summary>
	/// The agent itself is at distance zero, so it always ends up in this list; UpdateMovement
	/// skips it.
	/// </summary>
	private List<NRVOAgent> neighbours = new List<NRVOAgent>();


	/// <summary>
	/// Snapshot taken by Buffer before any agent runs UpdateMovement, so neighbours read pre-step
	/// velocities whatever order agents are processed in.
	/// </summary>
	public Vector2 bufferVelocity;



	/// <summary>
	/// Compares squared distances against the squared radius to avoid square roots; an agent
	/// exactly at neighbourDistance is included.
	/// </summary>
	public void UpdateNeighbours()
	{
		neighbours.Clear();

		float sqr = neighbourDistance * neighbourDistance;
		for (int i = 0; i < simulator.agents.Count; i++)
		{
			float magn = (simulator.agents[i].position-position).sqrMagnitude;
			if (magn <= sqr) neighbours.Add(simulator.agents[i]);
		}
	}

	public void UpdatePosition()
	{
		position += velocity*simulator.DeltaTime;
	}

	static Vector3 To3D (Vector2 p)
	{
		return new Vector3(p.x, 0, p.y);
	}

	void DrawCircle (Vector2 _p, float radius, Color col)
	{
		DrawCircle (_p, radius, 0, Mathf.PI*2, col);
	}

	/// <summary>
	/// Lowers a0 by whole turns until it is not above a1, then draws the arc in 40 segments. For
	/// example, a0 = 3π/2 and a1 = π/2 become a0 = -π/2, giving the half-circle through angle 0.
	/// </summary>
	void DrawCircle (Vector2 _p, float radius, float a0, float a1, Color col)
	{
		Vector3 p = To3D(_p);
		while (a0 > a1) a0 -= Mathf.PI*2;

		Vector3 prev = new Vector3(Mathf.Cos(a0)*radius, 0, Mathf.Sin(a0)*radius);
		for (int i = 0; i <= 40; i++)
		{
			Vector3 cur = new Vector3(Mathf.Cos(Mathf.Lerp (a0,a1,i/40.0f))*radius, 0, Mathf.Sin(Mathf.Lerp (a0,a1,i/40.0f))*radius);
			Debug.DrawLine(p+prev, p+cur, col);
			prev = cur;
		}
	}

	/// <summary>
	/// minimumAngle points from the circle centre toward origin, and Acos(radius / distance) is the
	/// half-angle to the tangent points. For example, radius 1 at distance 2 gives 60°. When origin
	/// lies inside the circle the ratio exceeds 1 and the half-angle is 0.
	/// </summary>
	void DrawVO (Vector2 circleCenter, float radius, Vector2 origin)
	{
		float minimumAngle = Mathf.Atan2((origin-circleCenter).y,(origin-circleCenter).x);
		float placeholder = radius / (origin - circleCenter).magnitude;
		float maximumAngle = placeholder <= 1.0f ? Mathf.Abs(Mathf.Acos(placeholder)) : 0;

		DrawCircle(circleCenter, radius, minimumAngle-maximumAngle, minimumAngle+maximumAngle, Color.black);

		Vector2 p1 = new Vector2(Mathf.Cos(minimumAngle-maximumAngle),Mathf.Sin(minimumAngle-maximumAngle))*radius;
		Vector2 p2 = new Vector2(Mathf.Cos(minimumAngle+maximumAngle),Mathf.Sin(minimumAngle+maximumAngle))*radius;
		Vector2 p1normal = -new Vector2(-p1.y, p1.x);
		Vector2 p2normal = new Vector2(-p2.y, p2.x);

		p1 += circleCenter;
		p2 += circleCenter;

		Debug.DrawRay(To3D(p1), To3D(p1normal).normalized*100, Color.black);
		Debug.DrawRay(To3D(p2), To3D(p2normal).normalized*100, Color.black);
	}

	void DrawCross (Vector2 p, float size = 1)
	{
		DrawCross (p, Color.white, size);
	}

	void DrawCross (Vector2 p, Color col, float size = 1)
	{
		size *= 0.5f;
		Debug.DrawLine(new Vector3(p.x, 0, p.y)-Vector3.right*size, new Vector3(p.x, 0, p.y)+Vector3.right*size, col);
		Debug.DrawLine(new Vector3(p.x, 0, p.y)-Vector3.forward*size, new Vector3(p.x, 0, p.y)+Vector3.forward*size, col);
	}

	public void Buffer()
	{
		bufferVelocity = velocity;
	}

	/// <summary>
	/// With direction d, the tangent is d turned 90° counterclockwise. The cross test in
	/// ClosestOnHull reduces to dot(p - point, d), so the allowed side is where d points.
	/// </summary>
	struct HalfPlane
	{
		public Vector2 point;
		public Vector2 tangent;

		public HalfPlane (Vector2 point, Vector2 direction)
		{
			this.point = point;
			this.tangent = new Vector2(-direction.y, direction.x);
		}

		public void Draw (Color col)
		{
			// Draws the boundary 20 tangent lengths each way; the short ray marks the allowed
			// side, since (tg.y, -tg.x) is 20·d.
			Vector2 tg = tangent * 20;
			Vector2 p1 = point-tg;
			Vector2 p2 = point+tg;

			Debug.DrawLine(To3D(p1), To3D(p2), col);
			Vector2 rot90 = new Vector2(tg.y, -tg.x)*0.01f;
			Debug.DrawRay(To3D(point), To3D(rot90), Color.Lerp (col, Color.white, 0.5f));
		}
	}

	/// <summary>
	/// Builds one half-plane per neighbour in relative-velocity space, scaled by
	/// 1/agentTimeHorizon. Each plane's point sits halfway from the current relative velocity to
	/// the nearest velocity-obstacle boundary point, so each of the two agents takes half the
	/// correction.
	/// </summary>
	public void UpdateMovement()
	{
		List<HalfPlane> halfPlanes = new List<HalfPlane>();

		Vector2 originalVelocity = velocity;

		float invTimeHorizon = 1.0f / agentTimeHorizon;
		// Largest pushback or relative speed seen; the fallback search uses 1.2 times this as its
		// upper bound.
		float maxVelocityMagn = 0;

		for(int i = 0; i < neighbours.Count; i++)
		{
			NRVOAgent other = neighbours[i];
			if (other == this) continue;

			Vector2 otherVelocity = other.bufferVelocity;
			float combinedRadius = radius+other.radius;
			float combinedRadiusInvTimeHorizon = combinedRadius * invTimeHorizon;
			
			Vector2 relativePosition = other.position-position;
			float relativePositionMagn = relativePosition.magnitude;
			
			// This agent's velocity is still unchanged at this point, so it equals its own
			// bufferVelocity.
			Vector2 relativeVelocity = originalVelocity-otherVelocity;

			if (relativePositionMagn < combinedRadius) {
				//when monsters are on top of each other.
				//this means their velocities will cancel out to zero and
				//noone will move along the line.
				//So move them along the closest point on the relative VO
				//which is the control point at the center
				relativePosition *= 1.0f / simulator.DeltaTime;
				
				//This assumes that the point (0,0) is inside the RVO we are sampling against
				relativePositionMagn *= 1.0f / simulator.DeltaTime;

				Vector2 dirToCutting = (relativeVelocity-relativePosition);
				float distanceToCut = dirToCutting.magnitude;
				dirToCutting /= distanceToCut;

				//Deep inside
				float allowedPushback = combinedRadius * (1.0f/simulator.DeltaTime) - distanceToCut;

				maxVelocityMagn = Math.Max(allowedPushback, maxVelocityMagn);

				Vector2 pushbackVector = dirToCutting * allowedPushback;

				Vector2 bp1 = dirToCutting;

				halfPlanes.Add(new HalfPlane(pushbackVector*0.5f + originalVelocity, bp1));
				if (debug) {
					halfPlanes[halfPlanes.Count-1].Draw(Color.blue);
				}
			} else {
				// Outside overlap, the obstacle becomes a cone whose cap is a circle of radius
				// combinedRadius/τ centred at relativePosition/τ.
				relativePosition *= invTimeHorizon;
				relativePositionMagn *= invTimeHorizon;

				maxVelocityMagn = Math.Max(maxVelocityMagn, relativeVelocity.magnitude);

				if (debug) {
					DrawVO(relativePosition, combinedRadiusInvTimeHorizon, Vector2.zero);
				}

				if (debug) {
					DrawCross(relativeVelocity, Color.white, 0.5f);
				}

				// Outside the VO
				float ang = Mathf.Atan2(-relativePosition.y, -relativePosition.x);
				// ang1 is the half-angle from the centre-to-origin direction to a tangent point.
				// ang3 is the angle between that direction and the centre-to-relativeVelocity
				// direction; Clamp01 caps obtuse angles at 90°. When ang3 < ang1, the nearest
				// boundary point is on the circular cap; otherwise it is on a leg. For example,
				// r=1, relativePosition (2,0): ang1=60°.
				float ang1 = Mathf.Abs(Mathf.Acos(combinedRadiusInvTimeHorizon / relativePosition.magnitude));
				float ang2 = Vector2.Dot(-relativePosition.normalized, (relativeVelocity - relativePosition).normalized);
				float ang3 = Mathf.Abs(Mathf.Acos((Mathf.Clamp01(ang2))));

				bool inAngle = ang3 < ang1;

				if (debug) {
					Debug.Log (" <= 1 && " + ang3 +" < " + ang1 + " ( "+ang2+")");
				}

				if (inAngle) {
					//Redirect to VO border
					Vector2 boundingDir = (relativeVelocity - relativePosition);
					float magn = boundingDir.magnitude;
					boundingDir /= magn;

					// Nearest point on the cap along the ray from the circle centre through
					// relativeVelocity; the plane faces outward along that ray.
					Vector2 closestPoint = boundingDir * combinedRadiusInvTimeHorizon + relativePosition;
					if (debug) {
						DrawCross(closestPoint, 1.0f);
					}

					halfPlanes.Add(new HalfPlane((closestPoint-relativeVelocity)*0.5f + originalVelocity, boundingDir.normalized));
							
					if (debug) {
						halfPlanes[halfPlanes.Count-1].Draw (inAngle ? Color.blue : Color.red);
					}
							
				} else {
					// Polygon.Left picks which leg to use, by the side of relativeVelocity
					// relative to the line from zero to relativePosition.
					bool left = Polygon.Left(Vector2.zero, relativePosition, relativeVelocity);
					
					// Rotating ang by ±ang1 reaches a tangent point on the cap. normal runs along
					// the leg, so proj is the projection of relativeVelocity onto that leg line.
					float rad = ang + (left ? ang1 : -ang1);
						
					Vector2 dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad))*combinedRadiusInvTimeHorizon;
					Vector2 normal = new Vector2(dir.y, -dir.x).normalized;
						
					dir += relativePosition;
						
					Vector2 proj = dir + normal*Vector2.Dot(normal, relativeVelocity-dir);
					
					if (debug) {
						DrawCross (proj, Color.red, 1.0f);
						Debug.DrawRay(To3D (dir), To3D(normal*10), Color.red);
						Debug.Log (dir +" "+ normal +" "+ rad + " "+relativeVelocity);
					}
					
					if (!left) {
						normal = -normal;
					}
						
					// The plane direction is the radius at the tangent point, which points
					// outward, perpendicular to the leg.
					halfPlanes.Add(new HalfPlane((proj-relativeVelocity)*0.5f + originalVelocity, (dir-relativePosition).normalized));

					if (debug) {
						halfPlanes[halfPlanes.Count-1].Draw(Color.blue);
					}
				}
			}
		}

		Vector2 solution = Vector2.zero;

		if (ClosestOnHull(halfPlanes, desiredVelocity, out solution)) {
			if (debug) {
				DrawCross(solution, Color.cyan, 1.0f);
			}
		} else {
			//The domain of valid velocity vectors was empty.
			//Sample around desiredVelocity to try to find a vector
			DrawCross (position, Color.red, 1.0f);

			// Binary search over how far every plane is pushed toward its forbidden side, which
			// enlarges the allowed region. It runs until the interval is narrower than 0.01. For
			// maxVelocityMagn 10, the interval starts at 12 and takes 11 steps.
			float minimum = 0F;
			float maximum = maxVelocityMagn*1.2f;
			float lastScaling = 0;

			bool foundValidScaling = false;
			Vector2 bestSolution = Vector2.zero;

			int steps = 0;
			while (maximum - minimum > 0.01F)
			{
				steps++;

				float scaling = (maximum+minimum)*0.5F;

				// Planes keep earlier shifts, so moving by the difference leaves each one offset
				// by exactly scaling.
				float dif = scaling - lastScaling;

				for (int i = 0; i < halfPlanes.Count; i++) {
					HalfPlane hp = halfPlanes[i];

					// orthogonal equals the plane's direction, so shifting by -dif moves the
					// boundary toward the forbidden side.
					Vector2 orthogonal = new Vector2(hp.tangent.y, -hp.tangent.x);

					hp.point = halfPlanes[i].point + orthogonal*-dif;
					halfPlanes[i] = hp;
				}

				bool valid = ClosestOnHull(halfPlanes, desiredVelocity, out solution);
					
				if (valid) {
					foundValidScaling = true;
					bestSolution = solution;
					// A feasible shift is tried smaller next; an infeasible one is tried larger.
					maximum = scaling;
				} else {
					minimum = scaling;
				}
				lastScaling = scaling;
			}
			if (foundValidScaling) {
				solution = bestSolution;
				if (debug) {
					DrawCross (solution, Color.cyan, 1.0f);
				}
			} else {
				Debug.LogError ("Fail");
				solution = Vector2.zero;
			}
		}
		// Caps the chosen velocity at maxSpeed, keeping its direction.
		velocity = Vector2.ClampMagnitude(solution, maxSpeed);
	}

	/// <summary>
	/// Incremental 2D linear program. The result starts at query; when plane i rejects the current
	/// result, query is projected onto plane i's boundary line. The position on that line is then
	/// clamped to the interval left by the intersections with planes 0..i-1. An empty interval
	/// means no velocity satisfies all planes. Directions built in UpdateMovement are unit length,
	/// so t is a distance along the line.
	/// </summary>
	bool ClosestOnHull (List<HalfPlane> halfPlanes, Vector2 query, out Vector2 result)
	{
		result = query;

		for (int i = 0; i < halfPlanes.Count; i++) {
			HalfPlane hp1 = halfPlanes[i];
			Vector2 offset = result - hp1.point;
			float cross = offset.x * hp1.tangent.y - offset.y*hp1.tangent.x;

			if (cross < 0) {
				Vector2 relQ = query - hp1.point;
				float proj = Vector2.Dot(hp1.tangent, relQ);

				float minT = Mathf.NegativeInfinity;
				float maxT = Mathf.Infinity;

				for (int j = 0; j < i; j++) {
					float t;
					HalfPlane hp2 = halfPlanes[j];
					if (NRVOAgent.IntersectionFactor(hp1.point, hp1.tangent, hp2.point, hp2.tangent, out t))
					{
						float cross2 = hp1.tangent.x * hp2.tangent.y - hp1.tangent.y*hp2.tangent.x;

						if (debug) {
							DrawCross (hp1.point+hp1.tangent*t, Color.magenta, 0.4f);
						}

						// The sign of tangent i × tangent j tells whether plane j cuts off the low
						// or the high end of line i.
						if (cross2 > 0) {
							if(t > minT) minT = t;
						}
						else {
							if(t < maxT) maxT = t;
						}
					}
				}

				if (minT > maxT) return false;

				proj = proj < minT ? minT : proj > maxT ? maxT : proj;
				result = hp1.point + hp1.tangent*proj;
			}
		}

		return true;
	}

	/// <summary>
	/// Finds t so that start1 + dir1·t lies on the second line; div is the 2D cross product, and
	/// zero means parallel. Example: start1 (0,0), dir1 (1,0), start2 (3,-1), dir2 (0,1) gives div
	/// 1, numerator 3, t = 3.
	/// </summary>
	public static bool IntersectionFactor (Vector2 start1, Vector2 dir1, Vector2 start2, Vector2 dir2, out float factor)
	{
		float div = dir2.y*dir1.x-dir2.x*dir1.y;

		if (div == 0) {
			factor = 0;
			return false;
		}

		float factorNum = dir2.x*(start1.y-start2.y)-dir2.y*(start1.x-start2.x);

		factor = factorNum / div;

		return true;
	}
}

public class NRVOController : MonoBehaviour
{

	private NRVOAgent agent;

	public float radius = 5;
	public float maxSpeed = 5;

	public float agentTimeHorizon = 1.0f;
	public float neighbourDistance = 5;

	public bool debug;

	public Transform velocityTarget;
	public Transform desiredVelocityTarget;

	private Vector3 globalTarget;

	public void Start()
	{

		agent = new NRVOAgent();
		(UnityEngine.Object.FindObjectOfType(typeof( NRVOCoreSimulator )) as NRVOCoreSimulator).AddAgent (agent);

		// Lifts the object by a random amount in [0,1].
		transform.position = transform.position + Vector3.up*UnityEngine.Random.value*1;

		agent.position = new Vector2(transform.position.x, transform.position.z);
		// fwd is captured once, so the desired velocity stays twice this initial forward
		// direction.
		fwd = transform.forward;
		globalTarget = transform.position + transform.forward*50;
		agent.desiredVelocity = To2D(transform.forward*2);
	}

	Vector3 fwd;

	public void LateUpdate()
	{
		// Covers LateUpdate running before Start has created the agent.
		if (agent == null) {
			Start ();
		}

		agent.desiredVelocity = To2D (fwd*2);

		Vector3 prevPos = transform.position;

		// With an RVOController present, the transform drives the agent; otherwise the agent's XZ
		// position drives the transform, which keeps its own height.
		if (GetComponent<RVOController>() != null) {
			agent.position = new Vector2(transform.position.x, transform.position.z);
		} else {
			transform.position = new Vector3(agent.position.x, transform.position.y, agent.position.y);
		}

		Vector3 diff = transform.position - prevPos;
		if (diff != Vector3.zero) {
			// Turns toward the direction of movement, blending by 12 × deltaTime each frame.
			transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation(diff), Time.deltaTime*12);
		}

		// Settings are copied every frame, so changes made in the inspector reach the next
		// simulation step.
		agent.radius = radius;
		agent.maxSpeed = maxSpeed;
		agent.agentTimeHorizon = agentTimeHorizon;
		agent.debug = debug;
		agent.neighbourDistance = neighbourDistance;
	}

	private Vector2 To2D (Vector3 v) { return new Vector2(v.x, v.z); }
}

/** Keeps track of agents and simulates them */
public class NRVOCoreSimulator : MonoBehaviour
{
	/** Desired number of simulation steps per second.
	 * The simulation will never run at a higher fps than the normal update loop. */
	public float desiredFrameRate;
	/// <summary>
	/// Set to 1/desiredFrameRate each step, regardless of the real time elapsed.
	/// </summary>
	public float DeltaTime;
	public List<NRVOAgent> agents = new List<NRVOAgent>(); /**< Anyone who wants to use the RVO system should add their #NRVOAgent agents to this list. */

	/// <summary>
	/// Negative so that the first Update always steps.
	/// </summary>
	float lastUpdate = -9999;

	public void AddAgent (NRVOAgent agent)
	{
		agent.simulator = this;
		agents.Add (agent);
	}

	void Update ()
	{
		// At most one step per frame. When frames come slower than the desired rate, each step
		// still uses the fixed DeltaTime; at 20 steps per second, a step runs once more than 0.05
		// s have passed.
		if (Time.time - lastUpdate > 1 / desiredFrameRate) {
			ProcessAgents ();
		}
	}

	void ProcessAgents ()
	{
		if (lastUpdate < 0) {
			lastUpdate = -(1.0f/desiredFrameRate);
		}
		DeltaTime = 1.0f/desiredFrameRate;

		// The passes must stay separate. Neighbours are found before anyone moves, every velocity
		// is buffered before any is changed, and positions change only after all velocities are
		// chosen.
		for (int i = 0; i < agents.Count; i++) {
			agents[i].UpdateNeighbours();
		}

		for (int i = 0; i < agents.Count; i++) {
			agents[i].Buffer ();
		}

		for (int i = 0; i < agents.Count; i++) {
			agents[i].UpdateMovement ();
		}

		for (int i = 0; i < agents.Count; i++) {
			agents[i].UpdatePosition ();
		}

		lastUpdate = Time.time;
	}
}
