/*
 * Overwrites every UV of the target's shared mesh with one point, u = tUnit·(x+1) and v = tUnit·y;
 * tUnit 0.25, x 1 and y 2 give (0.5, 0.5). Every object sharing that mesh changes too.
 */
using UnityEngine;

public class UvOffset : MonoBehaviour
{
    public MeshFilter Target;
    public Vector2 UVOffset;

    public void SetUV(float x, float y, float tUnit)
    {
        var tmpUVs = new Vector2[Target.sharedMesh.uv.Length];
        for (int i = 0; i < tmpUVs.Length; i++)
        {
            tmpUVs[i] = new Vector2(tUnit * x + tUnit, tUnit * y);
        }
        Target.sharedMesh.uv = tmpUVs;
    }
}
