/*
 * Holds a position, a link to a parent node, and two distances that start at float.MaxValue.
 */
using UnityEngine;

public class PathNode 
{
	public Vector3 Position;
	public PathNode Parent;
	public float DistanceToGoal = float.MaxValue;
	public float DistanceTraveled = float.MaxValue;
	
	public PathNode(Vector3 position)
	{
		Position = position;
	}
}
