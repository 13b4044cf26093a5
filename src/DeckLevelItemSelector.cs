/*
 * Deck-level store list that reuses deck selection highlighting unchanged.
 */
using PlayFab.SLModels;
using UnityEngine;

public class DeckLevelItemSelector : DeckItemSelector {}
