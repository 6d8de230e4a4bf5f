/*
 * One-shot timer started at construction; Update returns true exactly once, on the first call
 * after the duration has passed.
 */
using UnityEngine;

public class StateMachineBehaviourTimer {

	float startTime;
	float duration;
	bool hasTriggered = false;
	
	public StateMachineBehaviourTimer(float duration)
	{
		this.startTime = Time.time;
		this.duration = duration;
		this.hasTriggered = false;
	}
	
	public bool Update()
	{
		if(hasTriggered)
			return false;
		
		// Strictly greater: with duration 2 created at time 10, the first true comes at a time
		// past 12.
		if(Time.time - startTime > duration)
		{
			hasTriggered = true;
			return true;
		}
		
		return false;
	}
}
