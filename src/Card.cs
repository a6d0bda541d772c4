/*
 * Plain serializable card record; Set fills id, rank, suit and value and builds index as rank then
 * suit, so "Q" and "H" give "QH". Set leaves the rule and score fields untouched.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Card {

	public int id;
	public string rank;
	public string suit;
	public string index;
	public int point;
	public float value;

	public string rule = string.Empty;
	public int ruleParameter;
	public bool anyNext;
	public bool wildcard;
	public int scoreIfLastCard;
	public string scoreRule = string.Empty;
	public int scoreRuleParameter;

	public void Set (int _id, string newRank, string newSuit, float _value) {
		id = _id;
		rank = newRank;
		suit = newSuit;
		index = rank + suit;
		value = _value;
	}

}
