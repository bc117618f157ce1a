/*
 * Swaps the mesh on every found object whose name exactly matches the given name.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshChanger : MonoBehaviour
{
    public Mesh MeshToChange;

    public void Awake()
    {
        Destroy(this.gameObject);
    }

    public void ChangeMesh(string objectName)
    {
        if (MeshToChange == null)
        {
            return;
        }
        
        // Scans the active GameObjects in the scene; matches without a MeshFilter are skipped, and
        // a null MeshToChange leaves everything unchanged.
        var allObjects = FindObjectsOfType<GameObject>();
        List<MeshFilter> meshes = new List<MeshFilter>();
        for (int i = 0; i < allObjects.Length; i++)
        {
            if (allObjects[i].name == objectName)
            {
                var mesh = allObjects[i].GetComponent<MeshFilter>();
                if (mesh != null)
                {
                    meshes.Add(mesh);
                }
            }
        }

        for (int i = 0; i < meshes.Count; i++)
        {
            meshes[i].mesh = this.MeshToChange;
        }
    }
}
