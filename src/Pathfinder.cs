/*
 * Finds a four-direction grid path between two world points with an A*-style search over Manhattan
 * distance and a step cost of one. FindPath clears the shared open list, closed list and parent
 * map on every call, so only one search runs at a time. It repeatedly takes the best open node
 * from SelectNodeToVisit, expands it through GetNeighborNodes, which checks each tile with
 * IsValidTile against WorldManager, and records a parent for each new position. When the expanded
 * node's truncated x,z match the goal, FinalPath walks the parent map back to the start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder : MonoBehaviour
{
    public float TimeStep = 0.5f;
    public static Pathfinder Shared;

    private float timeSinceLastSearchStep;
    private List<Node> openList;
    private List<Node> closedList;
    /// <summary>
    /// Maps each discovered position to the position it was reached from; the start never gets an
    /// entry, and that ends FinalPath's walk.
    /// </summary>
    private Dictionary<Vector3, Vector3> paths;

    void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
        openList = new List<Node>();
        closedList = new List<Node>();
        paths = new Dictionary<Vector3, Vector3>();
    }

    public List<Vector3> FindPath(Vector3 initialPoint, Vector3 endPoint)
    {
        openList.Clear();
        closedList.Clear();
        paths.Clear();
        Node startPoint = new Node(initialPoint, GetDistance(initialPoint, endPoint), 0);
        openList.Add(startPoint);

        Node currentTile;
        while (openList.Count > 0)
        {
            bool foundNode = SelectNodeToVisit(out currentTile);
            if (foundNode)
            {
                //find all valid points around the tile
                Vector3 pos = currentTile.Position;
                foreach (Vector3 neighbor in GetNeighborNodes(pos))
                {
                    Node neighborNode = new Node(neighbor, GetDistance(neighbor, endPoint), currentTile.DistanceTraveled + 1);
                    // A position that is already open or closed keeps its first parent and cost; a
                    // later, shorter route to it does not re-parent it.
                    if (!InList(openList, neighbor) && !InList(closedList, neighbor))
                    {
                        openList.Add(neighborNode);
                        paths[neighbor] = currentTile.Position;
                    }
                }

                // The goal test runs after the neighbors are queued and compares truncated
                // coordinates, so a visited (4.7, y, 2.2) matches a goal of (4, y, 2), and the
                // returned path ends at the visited position rather than at endPoint.
                if ((int)pos.x == (int)endPoint.x && (int)pos.z == (int)endPoint.z)
                {
                    return FinalPath(pos);
                }
                openList.Remove(currentTile);
                closedList.Add(currentTile);
            }
        }
        // The open list ran out before the goal was reached, so there is no path and the result is
        // null rather than an empty list.
        return null;
    }

    private struct Node
    {
        public Vector3 Position;
        public int DistanceToGoal;
        public int DistanceTraveled;

        public Node(Vector3 mapPosition, int distanceToGoal, int distanceTraveled)
        {
            Position = mapPosition;
            DistanceToGoal = distanceToGoal;
            DistanceTraveled = distanceTraveled;
        }
    }

    /// <summary>
    /// Picks the open node with the lowest f = traveled + distance to goal; on equal f the node
    /// that has traveled further wins, so f=5 with g=3 beats f=5 with g=2. Every heuristic is below
    /// infinity, so this returns false only for an empty open list.
    /// </summary>
    private bool SelectNodeToVisit(out Node result)
    {
        result = new Node();
        bool foundNode = false;

        if (openList.Count > 0)
        {
            float shortestHeuristic = Mathf.Infinity;
            float nextHeuristic = 0;

            foreach (Node n in openList)
            {
                nextHeuristic = Heuristic(n);
                if (nextHeuristic <= shortestHeuristic)
                {
                    if (nextHeuristic < shortestHeuristic)
                    {
                        foundNode = true;
                        result = n;
                        shortestHeuristic = nextHeuristic;
                    }
                    else if (nextHeuristic == shortestHeuristic)
                    {
                        if (n.DistanceTraveled > result.DistanceTraveled)
                        {
                            foundNode = true;
                            result = n;
                            shortestHeuristic = nextHeuristic;
                        }
                    }
                }
            }
        }
        return foundNode;
    }

    /// <summary>
    /// Builds the path start-first by inserting each parent at index 0.
    /// </summary>
    private List<Vector3> FinalPath(Vector3 endPoint)
    {
        List<Vector3> finalPath = new List<Vector3>();
        Vector3 current = endPoint;
        finalPath.Insert(0, current);

        while (paths.ContainsKey(current))
        {
            current = paths[current];
            finalPath.Insert(0, current);
        }
        return finalPath;
    }

    private static float Heuristic(Node location)
    {
        return location.DistanceTraveled + location.DistanceToGoal;
    }

    /// <summary>
    /// Neighbors are checked in the order +z, -z, +x, -x. Among nodes with equal f and equal
    /// traveled distance, the earliest one in the open list is kept, so this order settles ties.
    /// </summary>
    private IEnumerable<Vector3> GetNeighborNodes(Vector3 node)
    {
        List<Vector3> validNodes = new List<Vector3>();
        Vector3 neighborPos = new Vector3(node.x, node.y, node.z + 1);
        if (IsValidTile(neighborPos)) validNodes.Add(neighborPos);

        neighborPos = new Vector3(node.x, node.y, node.z - 1);
        if (IsValidTile(neighborPos)) validNodes.Add(neighborPos);

        neighborPos = new Vector3(node.x + 1, node.y, node.z);
        if (IsValidTile(neighborPos)) validNodes.Add(neighborPos);

        neighborPos = new Vector3(node.x - 1, node.y, node.z);
        if (IsValidTile(neighborPos)) validNodes.Add(neighborPos);

        return validNodes;
    }

    private bool IsValidTile(Vector3 current)
    {
        // Bounds first: the grid has no tile outside the world to read.
        if (current.x < 0 || current.x >= WorldManager.Shared.WorldWidth || current.z < 0 || current.z >= WorldManager.Shared.WorldHeight) return false;
        WorldData data = WorldManager.Shared.GetWorldData((int) current.x, (int) current.z);
        // An in-bounds tile with no world data is walkable.
        if (data == null)
        {
            return current.x >= 0 && current.x < WorldManager.Shared.WorldWidth && current.z >= 0 && current.z < WorldManager.Shared.WorldHeight;
        }

        // Only movement and building blocks stop the search; Building, Special, Stone and Wood
        // tiles are passable here.
        if (data.Status == TileType.BlockMovement || data.Status == TileType.BlockBuilding) return false;

        return true;
    }

    /// <summary>
    /// Manhattan distance on x and z, with each axis truncated after the absolute difference and y
    /// ignored: (0,0,0) to (3,0,-2.5) gives 3 + 2 = 5.
    /// </summary>
    public int GetDistance(Vector3 pointA, Vector3 pointB)
    {
        int x = (int) Mathf.Abs(pointA.x - pointB.x);
        int z = (int) Mathf.Abs(pointA.z - pointB.z);
        return x + z;
    }

    /// <summary>
    /// Linear scan that compares only truncated x and z, so each neighbor check costs time in
    /// proportion to the list size.
    /// </summary>
    private bool InList(List<Node> list, Vector3 point)
    {
        foreach (Node node in list)
        {
            if ((int)node.Position.x == (int)point.x && (int)node.Position.z == (int)point.z) return true;
        }
        return false;
    }
}
