using System.IO;
using System.Linq;
using Godot;
using Newtonsoft.Json.Linq;
using Xunit;

public class FirebaseTests
{
    const string Board = "/root/main_scene/GUI/ScoreBoard";
    const string Rows = Board + "/Background/ParentContainer";

    /// <summary>
    /// Locks Scores as SetScores does and returns a deep copy, so the test compares a snapshot; an
    /// unknown id gives null.
    /// </summary>
    static JToken Row(string id)
    {
        lock (Game.Server.Scores) return Game.Server.Scores[id]?.DeepClone();
    }

    /// <summary>
    /// Replaces every row on the server, the player's own included, with rows of Name and
    /// PlayerScore.
    /// </summary>
    static void SetScores(params (string Id, string Name, int Score)[] rows)
    {
        lock (Game.Server.Scores)
        {
            Game.Server.Scores.RemoveAll();
            foreach (var row in rows) Game.Server.Scores[row.Id] = new JObject { ["Name"] = row.Name, ["PlayerScore"] = row.Score };
        }
    }

    /// <summary>Signed in, and the first start's own score row is on the server, so later rows set by a test stay.</summary>
    static string Saved(Game game)
    {
        string id = game.SignedIn();
        game.Until(() => Row(id) != null);
        return id;
    }

    /// <summary>
    /// Reads the Rank, Name and Score labels of one row. Child 0 is not a score row, so ranks start
    /// at child 1.
    /// </summary>
    static string[] Shown(Game game, int row)
    {
        Node shown = game.Node(Rows).GetChild(row);
        return new[] { "Rank", "Name", "Score" }.Select(label => shown.GetNode<Label>(label).Text).ToArray();
    }

    static bool Bounced(Game game, int row) => game.Node(Rows).GetChild(row).GetNode<AnimationPlayer>("BounceAnimation").CurrentAnimation == "bounce";

    [Fact]
    public void TheFirstStartSignsInAnonymouslySavesTheUserAndWritesAScoreRow()
    {
        var game = new Game();
        Assert.True(game.Has("/root/main_scene/GUI"));
        Assert.Equal("hide", game.Animation("/root/main_scene/GUI/AnimationPlayer"));
        string id = Saved(game);

        Assert.NotEqual("", game.Global("player_token"));
        Assert.Contains("RefreshToken", (string)game.Node("/root/global_variables").Call("userdata_load"));
        // A new user's row starts with the name Player and a score of 0.
        Assert.Equal(new JObject { ["Name"] = "Player", ["PlayerScore"] = 0 }, Row(id));
    }

    [Fact]
    public void AReturningPlayerSignsInWithTheTokenAndAnUnknownOrExpiredTokenFallsBackToANewUser()
    {
        var first = new Game();
        string id = first.SignedIn();
        string token = (string)first.Global("player_token");

        var again = new Game(userData: first.UserData);
        // With the same user data folder, the saved token signs in the same user, and the token
        // held afterwards differs from the first one.
        Assert.Equal(id, again.SignedIn());
        Assert.NotEqual(token, again.Global("player_token"));

        // A refresh token that the server does not know falls back to a new user, whose id is then
        // saved in its place.
        File.WriteAllText(Path.Combine(first.UserData, "user_data.json"), "{\"RefreshToken\":\"unknown\"}");
        var lost = new Game(userData: first.UserData);
        string newId = lost.SignedIn();
        Assert.NotEqual(id, newId);
        Assert.Contains(newId, (string)lost.Node("/root/global_variables").Call("userdata_load"));

        Game.Server.RevokeTokens(newId);
        var expired = new Game(userData: first.UserData);
        Assert.NotEqual(newId, expired.SignedIn());
    }

    [Fact]
    public void TheLeaderboardShowsTheTopTenAndThePlayersOwnRank()
    {
        var game = new Game();
        string id = Saved(game);
        SetScores(Enumerable.Range(1, 11).Select(i => ($"other{i}", $"Rider{i}", 100 * i)).Append((id, "Player", 50)).ToArray());

        game.Run("emit /root/main_scene/GUI/ScoreBoardBtn released");
        game.Until(() => game.Node(Rows).GetChildCount() > 1);

        // Eleven others score 100 to 1100 and the player scores 50. That gives ten top rows from
        // Rider11 (rank 1) to Rider2 (rank 10), with Rider1 (rank 11) left out, then the player's
        // own row at rank 12; with child 0 that makes 12 children.
        Assert.Equal(12, game.Node(Rows).GetChildCount());
        Assert.Equal(new[] { "1", "Rider11", "1100" }, Shown(game, 1));
        Assert.Equal(new[] { "10", "Rider2", "200" }, Shown(game, 10));
        Assert.Equal(new[] { "12", "Player", "50" }, Shown(game, 11));
        Assert.True(Bounced(game, 11));
        Assert.False(game.Node<Label>(Board + "/Background/wait").Visible);
    }

    [Fact]
    public void TheLeaderboardBouncesTheOwnRowAndMarksAnAbsentPlayer()
    {
        var game = new Game();
        string id = Saved(game);
        SetScores(("other", "Rider", 10), (id, "Player", 20));
        game.Run("emit /root/main_scene/GUI/ScoreBoardBtn released");
        // With 20 against 10 the player is first, so the own row is inside the top list and no
        // extra row follows: child 0 plus two rows.
        game.Until(() => game.Node(Rows).GetChildCount() == 3);
        Assert.Equal(new[] { "1", "Player", "20" }, Shown(game, 1));
        Assert.True(Bounced(game, 1));
        Assert.False(Bounced(game, 2));

        game.Run($"free {Board}");
        SetScores(("other", "Rider", 10));
        game.Run("set /root/global_variables player_highest_score 7", "emit /root/main_scene/GUI/ScoreBoardBtn released");
        game.Until(() => game.Node(Rows).GetChildCount() == 3);
        // With no server row, the player's own row is added after the list and shows the local
        // best score of 7 rather than a server score.
        Assert.Equal(new[] { "+20", "Player", "7" }, Shown(game, 2));
    }

    [Fact]
    public void ABadNameIsRefusedAndAGoodOneIsSentSavedAndShown()
    {
        var game = new Game();
        string id = Saved(game);
        SetScores((id, "Player", 5));
        game.Run("emit /root/main_scene/GUI/ScoreBoardBtn released");
        game.Until(() => game.Node(Rows).GetChildCount() == 2);

        game.Run($"set {Board}/Background/Name Text MrShit", $"emit {Board}/Background/SaveButton released");
        // A refused name plays WrongName, and 30 frames later neither the server row nor
        // player_name has changed.
        Assert.Equal("WrongName", game.Animation(Board + "/WrondTextAnimation"));
        game.Frames(30);
        Assert.Equal("Player", Row(id)["Name"]);
        Assert.Equal("Player", game.Global("player_name"));

        game.Run($"set {Board}/Background/Name Text Rider", $"emit {Board}/Background/SaveButton released");
        // An accepted name reaches the server, shows on the rebuilt list, and is loaded again at
        // the next start.
        game.Until(() => (string)Row(id)["Name"] == "Rider");
        game.Until(() => game.Node(Rows).GetChildCount() == 2 && Shown(game, 1)[1] == "Rider");
        Assert.Equal("Rider", new Game(userData: game.UserData).Global("player_name"));
    }

    [Fact]
    public void TheCloseButtonsCloseTheLeaderboardAndTheSettings()
    {
        var game = new Game();
        game.Run("emit /root/main_scene/GUI/ScoreBoardBtn released", "emit /root/main_scene/GUI/SettingsBtn released");
        game.Run($"emit {Board}/Background/CloseBtn released", "emit /root/main_scene/GUI/Settings/Background/CloseBtn released");
        game.Frames(1);
        Assert.False(game.Has(Board));
        Assert.False(game.Has("/root/main_scene/GUI/Settings"));
    }

    [Fact]
    public void TheSettingsSlidersChangeVolumesAtOnceAndAreLoadedAtTheNextStart()
    {
        var game = new Game();
        game.Run("set /root/global_variables music -3", "emit /root/main_scene/GUI/SettingsBtn released");
        Assert.Equal(-3, game.Node<HSlider>("/root/main_scene/GUI/Settings/Background/MusicSlider").Value);

        // Setting Value emits value_changed. The globals hold the new values as floats right after
        // this, with no frame run.
        game.Run("set /root/main_scene/GUI/Settings/Background/SoundSlider Value -5");
        game.Run("set /root/main_scene/GUI/Settings/Background/MusicSlider Value -20");
        Assert.Equal(-5f, game.Global("effect_sound"));
        Assert.Equal(-20f, game.Global("music"));
        game.Run("emit /root/main_scene/GUI/Settings/Background/CloseBtn released");

        // The next start reads both volumes back from the shared user data folder.
        var next = new Game(userData: game.UserData);
        Assert.Equal(-20f, next.Global("music"));
        Assert.Equal(-5f, next.Global("effect_sound"));
    }
}
