/*
 * Exposes the shared UnlimitedEnemies behaviour under this namespace without adding members.
 */
using Godot;

namespace SpaceRider.scenes.AI
{
    public class UnlimitedEnemies : SpaceRider_Client.Global.UnlimitedEnemies
    {

    }
}
