/*
 * One world tile, holding grid coordinates and a TileType status; position places it at twice each
 * coordinate, so tile (3,4) sits at (6,0,8).
 */
using UnityEngine;

[System.Serializable]
public class WorldData
{
	public int X;
	public int Z;
	public TileType Status;
	
	public Vector3 position { get { return new Vector3 (X * 2, 0, Z * 2); } }
	
	public WorldData(int x, int z, TileType status)
	{
		X = x;
		Z = z;
		
		// With Nothing, Status keeps its field default.
		if (status != TileType.Nothing)
		{
			Status = status;
		}
	}
}
