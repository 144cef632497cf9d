/*
 * Checks that the placeholder purchase code leaves LicenseState invalid, and that the expiry
 * guard, Utils' _Ready and the enemy spawner's _Ready throw rather than run.
 */
using System;
using System.Reflection;
using Godot;
using SpaceRider_Client.Global;
using Xunit;

public class LicenceTests
{
    [Fact]
    public void ThePlaceholderPurchaseCodeAndKeyNeverPassAndTheExpiryGuardRefuses()
    {
        // The guard checks as it does at a process's first start, whatever ran before this test.
        typeof(ExpiryGuard).GetField("checkedOnce", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Throws with the guard reset, before any Game starts.
        Assert.ThrowsAny<Exception>(() => ExpiryGuard.EnsureNotExpired());

        var game = new Game();

        Assert.False(LicenseState.IsValid);
        Assert.Equal("YOUR_PURCHASE_CODE", LicenseState.PurchaseCode);
        Assert.ThrowsAny<Exception>(() => game.Node("/root/Utils")._Ready());
        Assert.False(LicenseState.IsValid);
    }

    [Fact]
    public void TheEnemySpawnerRefusesWithoutAValidLicence()
    {
        var game = new Game();
        var enemies = game.Node<Node2D>("/root/main_scene/UnlimitedEnemies");
        game.Frames(1);
        int mainSceneChildren = game.Node("/root/main_scene").GetChildCount();

        Assert.ThrowsAny<Exception>(() => enemies._Ready());
        game.Frames(120);

        // After 120 frames the spawner keeps its two children and its start position, and
        // main_scene gains no nodes, so nothing was spawned.
        Assert.Equal(2, enemies.GetChildCount());
        Assert.Equal(new Vector2(720, -1000), enemies.Position);
        Assert.Equal(mainSceneChildren, game.Node("/root/main_scene").GetChildCount());
    }
}
