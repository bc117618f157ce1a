/*
 * Component that holds an editor status and a WorldManager reference, with no behaviour of its
 * own.
 */
using UnityEngine;

public class Grid : MonoBehaviour
{
	public GridEditorStatus Status;
	public WorldManager		WorldManager;
}
