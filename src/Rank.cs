/*
 * One rank's cumulative XP threshold and the XP step to the next rank.
 */
using System;
using UnityEngine;

[Serializable]
public class Rank
{
	public int xpRequired;

	public int relativeXpRequiredForNextRank;
}
