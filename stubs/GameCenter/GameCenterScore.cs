// Stands in for the Game Center plug-in's score entry: one player's score on one leaderboard (category),
// with its rank there and when it was reported.
using System;

public class GameCenterScore
{
	public string category;
	public DateTime date;
	public int rank;
	public int value;

	public override string ToString()
	{
		return "GameCenterScore " + category + ": " + value + ", rank " + rank + ", " + date;
	}
}
