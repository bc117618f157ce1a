/*
 * Moves a cube-shaped citizen tile by tile by tipping it over an edge. MoveTo checks the target,
 * asks Pathfinder for a path and walks it one roll per waypoint, each roll turning the body 90
 * degrees around a pivot set on the leading bottom edge. IsMoving guards a single roll, while
 * Finished marks a whole path done and is what StateMoving polls. Each roll drops a trail from the
 * citizen manager's pool. A separate cooldown flag, raised for four to six seconds, lets the idle
 * state space out random walks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Movement : MonoBehaviour
{
    /// <summary>
    /// Hinge of each roll; it returns to the body's centre after every roll.
    /// </summary>
    public Transform Pivot;
    public float MovementSpeed;
    public bool IsMoving;
    public bool RandomMovementCooldown { get { return _randomMovementCooldown; } }
    public bool Finished = true;

    private bool _randomMovementCooldown;
    /// <summary>
    /// Edge length of the body; half of it places the pivot one unit down and one unit toward the
    /// move.
    /// </summary>
    private float _cubeSize = 2f;

    private void Awake()
    {
        if (Pivot == null)
        {
            Pivot = transform.FindChild("pivot");
        }

        var pool = transform.GetComponent<PoolItem>();
        if (pool != null)
        {
            pool.OnSpawnDelegate += ResetComponent;
        }
    }

    public void EnterInRandomMovementCooldown()
    {
        StartCoroutine(StartCooldown());
    }

    private IEnumerator StartCooldown()
    {
        this._randomMovementCooldown = true;
        yield return new WaitForSeconds(UnityEngine.Random.Range(4f, 6f));
        this._randomMovementCooldown = false;
    }

    public void ResetComponent()
    {
        // Puts the pivot back on the body and faces world forward, so a reused citizen starts
        // upright with no roll set up.
        Pivot.position = this.transform.position;
        this.transform.forward = Vector3.forward;
        this.IsMoving = false;
        this.Finished = true;
    }

    #region Fast Movement

    public void MoveTo(Vector3 position)
    {
        // Ignored while a roll is under way, when the citizen is already at the target, or when
        // the target tile is blocked or outside the world.
        if (this.IsMoving || 
            position == this.transform.position ||
            !IsValidTile(position))
        {
            return;
        }
		
		var queue = Pathfinder.Shared.FindPath(this.transform.position, position);
        // A null path means no route; Finished is set so the waiting state can move on.
        if (queue != null)
        {
            StartCoroutine(ProcessMovementQueue(queue));
        }
        else
        {
            this.Finished = true;
        }
    }

    private IEnumerator ProcessMovementQueue(List<Vector3> queue)
    {
        // Finished stays false for the whole path, not just one roll.
        this.Finished = false;

        // The last waypoint is kept so the body can be snapped exactly onto it once the queue is
        // empty.
        var finalPosition = queue[queue.Count - 1];
        while (queue.Count > 0)
        {
            // One roll per waypoint: GetDirection picks the side and Move tips once toward it.
            Move(this.GetDirection(queue[0]));
            // Waits frame by frame until the roll, including its short settle pause, clears
            // IsMoving.
            while (IsMoving)
            {
                yield return null;
            }
            queue.RemoveAt(0);
        }

        this.transform.position = finalPosition;
        this.Finished = true;
    }

    public void Move(Direction direction)
    {
        if (IsMoving)
        {
            return;
        }

        switch (direction)
        {
            case Direction.Forward:
                // Each case drops the pivot to the bottom edge on the side of travel and turns
                // about the horizontal axis across that direction; Forward, for example, moves the
                // pivot down 1 and toward +z by 1, then turns about +x.
                Pivot.Translate(0f, -this._cubeSize / 2f, this._cubeSize / 2f);
                StartCoroutine(this.DoMovement(Vector3.right));
                break;

            case Direction.Backward:
                Pivot.Translate(0f, -this._cubeSize / 2f, -this._cubeSize / 2f);
                StartCoroutine(this.DoMovement(-Vector3.right));
                break;

            case Direction.Left:
                Pivot.Translate(-this._cubeSize / 2f, -this._cubeSize / 2f, 0f);
                StartCoroutine(this.DoMovement(Vector3.forward));
                break;

            case Direction.Right:
                Pivot.Translate(this._cubeSize / 2f, -this._cubeSize / 2f, 0f);
                StartCoroutine(this.DoMovement(-Vector3.forward));
                break;
        }
    }

    private IEnumerator DoMovement(Vector3 axis)
    {
        // Set before any yield, so Move and the path loop see the roll as busy at once.
        this.IsMoving = true;

        var trailPosition = this.transform.position;
        // The trail is left just above the ground under the spot the roll starts from.
        trailPosition.y = 0.1f;
		CitizenManager.Shared.TrailPool.Spawn(trailPosition);
        
        // Reset time between each step
        float tSteps = 0;
        float smoothStep = 0.0f;
        float lastStep = 0.0f;
        // Animation speed
        float rate = 1.0f / this.MovementSpeed;
        while (tSteps <= 1)
        {
            tSteps += Time.deltaTime * rate;
            smoothStep = Mathf.SmoothStep(0.0f, 1.0f, tSteps);

            // Rotate cube at 90 degree but each step use only difference between steps 
            // to achieve smooth animation
            this.transform.RotateAround(Pivot.position, axis, 90f * (smoothStep - lastStep));
            lastStep = smoothStep;

            yield return null;
        }

        if (tSteps > 1)
        {
            this.transform.RotateAround(Pivot.position, axis, 90f * (1f - lastStep));
        }
        
        var position = this.transform.position;
        // Snaps away float drift: x and z round to whole units and the height is forced to 0.5,
        // e.g. x 3.9997 becomes 4.
        position.x = Mathf.Round(position.x);
        position.y = 0.5f;
        position.z = Mathf.Round(position.z);
        this.transform.position = position;
        
        // Pivot and facing are reset so the next roll starts from the same setup.
        Pivot.position = this.transform.position;
        this.transform.forward = Vector3.forward;
        
        // IsMoving stays true for another 0.05 seconds, which spaces out consecutive rolls.
        yield return new WaitForSeconds(0.05f);
        this.IsMoving = false;
    }

    #endregion

    private Direction GetDirection(Vector3 target)
    {
        // z is checked before x, so a diagonal target first gets a Forward or Backward roll. An
        // equal position gives Center, which Move has no case for.
        if (this.transform.position.z < target.z)
        {
            return Direction.Forward;
        }
        if (this.transform.position.z > target.z)
        {
            return Direction.Backward;
        }
        if (this.transform.position.x < target.x)
        {
            return Direction.Right;
        }
        if (this.transform.position.x > target.x)
        {
            return Direction.Left;
        }

        return Direction.Center;
    }

    private bool IsValidTile(Vector3 current)
    {
        // The int casts cut toward zero, e.g. 3.7 reads tile 3.
        var data = WorldManager.Shared.GetWorldData((int)current.x, (int)current.z);
        if (data == null)
        {
            // With no tile data, the position only has to lie inside the world bounds.
            return current.x >= 0 && current.x < WorldManager.Shared.WorldWidth &&
                   current.z >= 0 && current.z < WorldManager.Shared.WorldHeight;
        }
        // The same tiles the Pathfinder refuses, so no search starts for a target it cannot reach.
        return data.Status != TileType.BlockMovement && data.Status != TileType.BlockBuilding;
    }
}
