/*
 * Holds one endpoint of a segment: its position, the owning segment, a begin flag and an angle.
 */
using UnityEngine;

public class EndPoint
{
    public Vector3 position;	
	public Segment segment;
    public bool begin;		
	public float angle;
}
