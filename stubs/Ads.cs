// Stand-in for the ad service node /root/ads (compiled into the host): it shows no ads, so no rewarded ad ever
// asks the main scene to continue a run.
using Godot;

public class Ads : Node
{
    bool continue_playing = false;
}
