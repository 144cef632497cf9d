/*
 * Fills a row of three child labels, Rank, Name and Score, from stored strings once the node is
 * ready; strings set after that are not shown.
 */
using Godot;

public class OneUserData : HBoxContainer
{
    string Rank = "";
    string UserName = "";
    string Score = "";
    Label RankLabel;
    Label UserNameLabel;
    Label ScoreLabel;

  
    public override void _Ready()
    {
        RankLabel = GetNode<Label>("Rank");
        UserNameLabel = GetNode<Label>("Name");
        ScoreLabel = GetNode<Label>("Score");
        RankLabel.Text = Rank;
        UserNameLabel.Text = UserName;
        ScoreLabel.Text = Score;
      
    }
}
