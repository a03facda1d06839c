/*
 * Pairs a score with a car number, as in Globals.scoreOrder.
 */
using UnityEngine;

public class ScoreOrder
{
	public int score;
	public int carNumber;

	public ScoreOrder (int S, int C)	{this.score = S; this.carNumber = C;}
}
