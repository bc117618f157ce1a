/*
 * Moves a marker over the tile grid, colors it by what the tile under it holds, and switches a
 * build mode that is stored in the animator's "Grow" flag. CheckTileStatus reads the world tile at
 * the truncated x,z position and sets both the blocked flag and the target color. Update copies
 * that color onto the material only when the two differ. EnterInBuildMode and ExitBuildMode resize
 * the collider, swap colors and show or hide the build panel, while the collision callbacks track
 * the resource currently touched.
 */
using UnityEngine;

public class Builder : MonoBehaviour
{
    public StructuresSelectionMenu BuildPanel;
    public Animator Animator;

    public Color BlockedColor;
    public Color ResourcedColor;
    public Color BuildModeColor;

    public Renderer Renderer;

    /// <summary>
    /// Singleton: the first instance to wake claims it, and any later instance destroys its own
    /// game object.
    /// </summary>
    public static Builder Shared;

    private Color _initialColor;
    private Color _currentColor;
    private Color _lastColor;
    private Resource _currentResource;

    private bool _blocked;

    private BoxCollider _collider;

    public bool CanBuild
    {
        get { return !_blocked; }
    }

    /// <summary>
    /// The animator parameter is the only record of build mode, so this turns true as soon as
    /// EnterInBuildMode sets it.
    /// </summary>
    public bool InBuildMode
    {
        get
        {
            return Animator.GetBool("Grow");
        }
    }

    public Resource CurrentResource
    {
        get { return _currentResource; }
    }

    public Color CurrentColor { get { return _currentColor; } }

    void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
        _collider = transform.GetComponent<BoxCollider>();
        _initialColor = Renderer.material.GetColor("_Color");
        _currentColor = _initialColor;
    }

    void Update()
    {
        if (Renderer.material.GetColor("_Color") != _currentColor)
        {
            Renderer.material.SetColor("_Color", _currentColor);
        }
    }

    public void CheckTileStatus()
    {
        var data = WorldManager.Shared.GetWorldData((int)transform.position.x, (int)transform.position.z);

        if (data != null)
        {
            // Building tiles block only outside build mode, while movement blocks, building blocks
            // and special tiles block in both modes.
            if ((!InBuildMode && data.Status == TileType.Building) || data.Status == TileType.BlockMovement || data.Status == TileType.BlockBuilding || data.Status == TileType.Special)
            {
                _blocked = true;
                _currentColor = BlockedColor;
            }
            else if (data.Status == TileType.Stone || data.Status == TileType.Wood)
            {
                // A Stone or Wood tile blocks only when the touched resource is known and
                // depleted; with no touched resource the tile is allowed and shown in the resource
                // color.
                if (_currentResource != null)
                {
                    if (_currentResource.Depleted)
                    {
                        _blocked = true;
                        _currentColor = BlockedColor;
                    }
                    else
                    {
                        _blocked = false;
                        _currentColor = ResourcedColor;
                    }
                }
                else
                {
                    _blocked = false;
                    _currentColor = ResourcedColor;
                }
            }
            else
            {
                _blocked = false;
                _currentColor = _initialColor;
            }
        }
        else
        {
            // A position with no tile data counts as open ground.
            _blocked = false;
            _currentColor = _initialColor;
        }
    }

    public void EnterInBuildMode()
    {
        // A blocked tile shows the warning and the next check skips entering; an already active
        // build mode is left as it is.
        if (_blocked)
        {
            WarningPanel.ShowMessage("WARNING_INVALID_BUILDAREA");
        }

        if (!_blocked)
        {
            if (!InBuildMode)
            {
                Player.Shared.LockMovement(true);
                // While building, the collider grows to 3x3x3 centred one unit up, and the color
                // in use is kept in _lastColor for ExitBuildMode.
                _collider.center = new Vector3(0, 1f, 0);
                _collider.size = new Vector3(3.0f, 3.0f, 3.0f);
                _lastColor = Renderer.material.GetColor("_Color");
                _currentColor = BuildModeColor;
                Animator.SetBool("Grow", true);
                BuildPanel.ShowBuildPanel();
                SoundEffectsManager.Shared.PlaySound(AudioClipName.ResidenceUpgrade);
            }
        }
    }

    public void ExitBuildMode()
    {
        if (InBuildMode)
        {
            _collider.center = new Vector3(0, 0, 0);
            _collider.size = new Vector3(1.0f, 1.0f, 1.0f);
            // The restored color is provisional: CheckTileStatus runs after Grow is cleared and
            // reassigns the color for the tile, now treating Building tiles as blocked.
            _currentColor = _lastColor;
            Animator.SetBool("Grow", false);
            CheckTileStatus();
            BuildPanel.HideBuildPanel();
            SoundEffectsManager.Shared.PlaySound(AudioClipName.ResidenceUpgrade);
        }
    }

    public void ResetResource()
    {
        if (_currentResource != null)
        {
            _currentResource = null;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.transform.tag == "Resource")
        {
            _currentResource = col.transform.GetComponent<Resource>();
        }
    }

    /// <summary>
    /// Any collision that ends clears the resource, even when it is not the one recorded.
    /// </summary>
    void OnCollisionExit(Collision col)
    {
        ResetResource();
    }
}
