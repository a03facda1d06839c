/*
 * Holds a single integer field, ISP, with no behaviour.
 */
using UnityEngine;

public class PlayerData{
	public int ISP;
}
