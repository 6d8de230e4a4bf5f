/*
 * Base class for per-state AI behaviours, with three empty virtual hooks (Initialize, Update,
 * Exit), each passed the AIController so a behaviour can act on its agent.
 */
using UnityEngine;
using System;
using TELRINIA.Towerfall.Steering;

using Random = UnityEngine.Random;

[AddComponentMenu("Towerfall/AI/AI Behaviour")]
public class AIBehaviour {
	#region constants
	#endregion

	#region attributes
	#endregion
	
	#region properties
	#endregion

	#region methods
	/// <summary>
	/// Defaults do nothing, so subclasses override only the hooks they need.
	/// </summary>
	public virtual void Initialize(AIController controller) { }

	public virtual void Update(AIController controller) { }
	
	public virtual void Exit(AIController controller) { }
	#endregion
}
