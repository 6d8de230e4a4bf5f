/*
 * Patrol behaviour that walks the agent through its level waypoint list, looked up by AgentId. It
 * loops back to the start or reverses at the ends, depending on the agent's PathMode, and rests at
 * waypoints that have a rest time. Initialize also builds, once per instance, a flat mesh of
 * waypoint markers joined by strips. The mesh stays hidden until the agent first reaches a
 * waypoint while ShowAIPaths is on, and Exit hides it again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TELRINIA.Towerfall.Steering;

public class FollowPath : AIBehaviour  {

	public FollowPath() {
	}
	
	FollowPathState state;
	/// <summary>
	/// Overwritten from each waypoint's restTime before use.
	/// </summary>
	float restTimeDuration = 3.8f;
	float restTimeStart;
	
	List<AIWaypoint> pathNodes;
	/// <summary>
	/// Index of the next waypoint to walk to, advanced by GetNewPathTarget.
	/// </summary>
	int pathNodeIndex = 0;
	AIWaypoint currentTarget;
	bool backwards = false;
	
	
	GameObject pathMesh;
		
	public override void Initialize(AIController controller) {
		pathNodes = GamePlayer.Instance.Level.ChunkDB.GetAIAgentPath(controller.agent.AgentId);
		state = FollowPathState.Idle;
		
		pathNodeIndex = 0;
		backwards = false;
		
		// The mesh is built only once per instance; later Initialize calls reuse it.
		if (pathMesh == null) {
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> triangles = new List<int>();
			
			for (int i = 0; i < pathNodes.Count; i++) {
				// Raised 0.05 above the node position.
				Vector3 nodePos = LevelHelper.NodeToVector3(pathNodes[i].levelNode) + Vector3.up * 0.05f;
				int start = vertices.Count;
				// End waypoints get larger squares (half-size 0.25) than middle ones (0.175).
				float size = (i == 0 || i == pathNodes.Count-1) ? 0.25f : 0.175f; 
					
				vertices.Add(nodePos + new Vector3(-size, 0, -size));
				vertices.Add(nodePos + new Vector3(-size, 0, size));
				vertices.Add(nodePos + new Vector3(size, 0, size));
				vertices.Add(nodePos + new Vector3(size, 0, -size));
				
				uv.Add(new Vector2(0, 0));
				uv.Add(new Vector2(0, 1));
				uv.Add(new Vector2(1, 1));
				uv.Add(new Vector2(1, 0));
				
				// Two triangles per square, indexed from start since each square adds 4 vertices.
				triangles.Add(start); triangles.Add(start+1); triangles.Add(start+2);
				triangles.Add(start+2); triangles.Add(start+3); triangles.Add(start);
				
				// Strips join each waypoint to the next; in Cycle mode the last one also joins
				// back to the first.
				if (i < pathNodes.Count-1 || controller.agent.PathMode == AIPathMode.Cycle) {
					Vector3 nextNodePos;
					if (i == pathNodes.Count-1) {
						nextNodePos = LevelHelper.NodeToVector3(pathNodes[0].levelNode) + Vector3.up * 0.05f;	
					} else {
						nextNodePos = LevelHelper.NodeToVector3(pathNodes[i+1].levelNode) + Vector3.up * 0.05f;
					}
					
					Vector3 dir = Vector3.Normalize(nextNodePos - nodePos);
					// Gap left after trimming 0.7·size off each end, e.g. waypoints 1 apart with
					// end squares of 0.25 give 1 − 0.35 = 0.65.
					float distToNext = Vector3.Distance(nextNodePos, nodePos) - 1.4f * size;
					// Strips shorter than 0.2 are skipped.
					if (distToNext > 0.2f) {
						
						// Half-width of 0.1, giving a strip 0.2 wide.
						Vector3 arrowRight = Vector3.Cross(Vector3.up, dir) * 0.1f;
						
						vertices.Add(nodePos - arrowRight + dir * 0.7f * size);
						vertices.Add(nodePos - arrowRight + dir * (0.7f * size + distToNext));
						vertices.Add(nodePos + arrowRight + dir * (0.7f * size + distToNext));
						vertices.Add(nodePos + arrowRight + dir * 0.7f * size);
						
						
						// UVs sample a narrow middle band of the texture.
						uv.Add(new Vector2(0, 0.46875f));
						uv.Add(new Vector2(0, 0.53125f));
						uv.Add(new Vector2(1, 0.53125f));
						uv.Add(new Vector2(1, 0.46875f));
						
						// The strip's 4 vertices follow the square's, hence start+4.
						triangles.Add(start+4); triangles.Add(start+4+1); triangles.Add(start+4+2);
						triangles.Add(start+4+2); triangles.Add(start+4+3); triangles.Add(start+4);
					}
				}
			}
			
			pathMesh = new GameObject("AIPath");
			pathMesh.tag = "AIPath";
			pathMesh.transform.parent = GameObject.Find("LevelRoot").transform;
			Mesh mesh = new Mesh();
			mesh.vertices = vertices.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.uv = uv.ToArray();
			mesh.RecalculateNormals();

			MeshFilter meshFilter = pathMesh.AddComponent<MeshFilter>();
			meshFilter.mesh = mesh;

			MeshRenderer meshRenderer = pathMesh.AddComponent<MeshRenderer>();
			
			meshRenderer.material = new Material (Shader.Find("Mobile/Particles/Alpha Blended"));
			meshRenderer.material.mainTexture = GamePlayer.Instance.Level.LevelStyle.pathEndpointTexture;
			
			pathMesh.SetActive(false);
		}
	}
	
	public override void Update(AIController controller) {
		
		// With no waypoints the agent turns toward x = 0 at its own height and depth each tick,
		// and does nothing else.
		if (pathNodes.Count == 0) {
			controller.Character.transform.LookAt(new Vector3(0, controller.Character.transform.position.y, controller.Character.transform.position.z));
			return;
		}
		
		// Idle is the hand-off state: it immediately picks the next waypoint and starts seeking
		// it.
		if (this.state == FollowPathState.Idle) {
			state = FollowPathState.SeekingTarget;
			if (pathNodes != null && pathNodes.Count > 0) {
				GetNewPathTarget(controller);
			} else {
				Debug.LogError("PathNodes is null or empty - can't find a waypoint");
			}
		} else if (state == FollowPathState.SeekingTarget) {

			float dist = Vector3.Distance(LevelHelper.NodeToVector3(currentTarget.levelNode),
					controller.agent.Character.transform.position);
			
			// Arrival is within 0.1 world units of the waypoint's node position.
			if (dist < 0.1f) {
				// With a single waypoint the agent turns toward x = 0 and stays in a state that
				// does nothing further.
				if (pathNodes.Count <= 1) {
					controller.Character.transform.LookAt(new Vector3(0, controller.Character.transform.position.y, controller.Character.transform.position.z));
					state = FollowPathState.StandingAtTheOnlyWaypoint;
				} else {
					// resting here
					restTimeStart = Time.time;
					restTimeDuration = currentTarget.restTime;
					if (restTimeDuration > 0) {
						state = FollowPathState.Resting;
					} else {
						// A zero rest time moves straight on to the next waypoint without passing
						// through Idle.
						GetNewPathTarget(controller);
					}
				}
				
				if (pathMesh && !pathMesh.activeSelf && GamePlayer.Instance.ShowAIPaths) {
					pathMesh.SetActive(true);
				}
				
			}
		} else if (state == FollowPathState.Resting) {
			if (Time.time >= restTimeStart + restTimeDuration) {
				// Returning to Idle makes the next Update pick the following waypoint.
				state = FollowPathState.Idle;
			}
		} else if (state == FollowPathState.StandingAtTheOnlyWaypoint) {
		}
	}
	
	public override void Exit(AIController controller) {
		if (pathMesh != null) {
			pathMesh.SetActive(false);
		}
	}
	
	/// <summary>
	/// Walks to the waypoint at pathNodeIndex, then advances the index. With 3 waypoints,
	/// BackAndForth visits 0,1,2,1,0,1,… and Cycle visits 0,1,2,0,1,…
	/// </summary>
	private void GetNewPathTarget(AIController controller) {
	
		if (pathNodes != null && pathNodes.Count > 0) {
			
			currentTarget = pathNodes[pathNodeIndex];
			
			controller.WalkTo(currentTarget.levelNode);
			
			if (!backwards) {
				if (pathNodeIndex == pathNodes.Count-1) {
					if (controller.agent.PathMode == AIPathMode.BackAndForth) {
						backwards = true;
						pathNodeIndex -= 1;
						// Clamp for a single-waypoint list, where stepping back would reach −1.
						if (pathNodeIndex < 0) {
							pathNodeIndex = 0;	
						}
					} else if (controller.agent.PathMode == AIPathMode.Cycle) {
						pathNodeIndex = 0;
					} else {
						Debug.LogError("Unhandled PathMode type in FollowPath");
					}
				} else {
					pathNodeIndex += 1;
				}
			} else {
				if (pathNodeIndex <= 0) {
					backwards = false;
					pathNodeIndex += 1;
					// Same clamp going forward when the list holds one waypoint.
					if (pathNodeIndex >= pathNodes.Count) {
						pathNodeIndex = pathNodes.Count-1;
					}
				} else  {
					pathNodeIndex -= 1;
				}
			}
		}
	}
}
