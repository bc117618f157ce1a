// The grid's edges and the tiles that block: resources stamp the grid up to the last tile, and a
// citizen's path search stays inside the map, starts only for tiles it can reach and ends on the
// target's tile.
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapEdgeTests : GameTest
{
    [Fact]
    public void EveryTreeAndStoneBlocksItsOwnTileEvenAtTheMapsEdge()
    {
        Title();
        var placed = Object.FindObjectsOfType<Resource>();
        Assert.Contains(placed, r => r.transform.position.x == 198 || r.transform.position.z == 198);
        foreach (var r in placed)
        {
            var tile = WorldManager.Shared.GetWorldData((int)r.transform.position.x, (int)r.transform.position.z);
            Assert.Equal(r.ResourceType == ResourceType.Green ? TileType.BlockBuilding : TileType.BlockMovement, tile.Status);
        }
    }

    [Fact]
    public void ACitizenWalksOntoAnEdgeTileAndDoesNotSearchForATreesTile()
    {
        NewGame();
        Build(110, 100, "Residences");
        var citizen = CitizenManager.Shared.ActiveCitizens[0];
        citizen.GetComponent<Brain>().enabled = false;
        var movement = citizen.MovementComponent;

        citizen.transform.position = new Vector3(24f, 0.5f, 2f);
        movement.ResetComponent();
        movement.MoveTo(new Vector3(24f, 0.5f, 0f));
        Run("wait 2");
        Assert.Equal(new Vector3(24f, 0.5f, 0f), citizen.transform.position);

        var tree = Object.FindObjectsOfType<Resource>().First(r => r.ResourceType == ResourceType.Green).transform.position;
        citizen.transform.position = new Vector3(tree.x + 2f, 0.5f, tree.z);
        movement.ResetComponent();
        var clock = Stopwatch.StartNew();
        movement.MoveTo(new Vector3(tree.x, 0.5f, tree.z));
        Assert.True(clock.ElapsedMilliseconds < 2000, "a search over the whole map took " + clock.ElapsedMilliseconds + " ms");
        Run("wait 2");
        Assert.Equal(new Vector3(tree.x + 2f, 0.5f, tree.z), citizen.transform.position);

        // A target off the tiles' whole coordinates or height is reached tile by tile, on its tile.
        var path = Pathfinder.Shared.FindPath(new Vector3(24f, 0.5f, 2f), new Vector3(24.4f, 0f, 6.3f));
        Assert.Equal(Enumerable.Range(2, 5).Select(z => new Vector3(24f, 0.5f, z)), path);
    }
}
