/*
 * Builds and manages a deck of AcreCard objects spawned from a prefab as children of this object.
 * Populate must run before any draw, since each draw method scans acreCards from the front. A draw
 * records the chosen card in usedAcreCards, calls MoveElementToEnd on it, and sets its active
 * state. When nothing matches, a draw logs an error and returns false. TryRecycleCard removes a
 * drawn card from usedAcreCards so the unused draw can pick it again.
 */
using BraleDor;
using System.Collections.Generic;
using UnityEngine;
using XtraOps;

public class CardDeck : MonoBehaviour
{
    [SerializeField][Header("Card Spawning")]
    private GameObject acreCardPrefab;
    public GameObject AcreCardPrefab => acreCardPrefab;

    [SerializeField]
    private int blankCards = 13;
    public int BlankCards => blankCards;
    [SerializeField]
    private int redrawCards = 13;
    public int RedrawCards => redrawCards;
    [SerializeField]
    private int foundUtilityCards = 26;
    public int FoundUtilityCards => foundUtilityCards;

    /// <summary>
    /// Each card is parented under the deck and deactivated, so it stays hidden until a draw passes
    /// setActive as true.
    /// </summary>
    private AcreCard SpawnAcreCard(AcreCard.AcreEvents acreEvent)
    {
        GameObject newCardGO = acreCardPrefab.Instantiate();
        AcreCard newAcreCard = newCardGO.GetComponent<AcreCard>();
        newCardGO.transform.SetParent(transform);
        newCardGO.SetActive(false);
        newAcreCard.SetAcreEvent(acreEvent);
        return newAcreCard;
    }

    [Header("Deck")]
    [SerializeField]
    private List<AcreCard> acreCards = new List<AcreCard>();
    /// <summary>
    /// Each read builds a new array, so callers cannot change the deck's list through it.
    /// </summary>
    public AcreCard[] AcreCards => acreCards.ToArray();
    [SerializeField]
    private List<AcreCard> usedAcreCards = new List<AcreCard>();
    public void Populate()
    {
        // Repeating Populate without DestroyAllCards first would only log and return, leaving the
        // deck unchanged.
        if (acreCards.Count > 0)
        {
            Debug.Log("Error: The deck is already populated!", gameObject);
            return;
        }
        acreCards = new List<AcreCard>();
        for (int i = 0; i < blankCards; i++)
        {
            acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.Nothing));
        }
        for (int i = 0; i < redrawCards; i++)
        {
            acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.Redraw));
        }
        for (int i = 0; i < foundUtilityCards; i++)
        {
            acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.FoundUtility));
        }
        // The single GameOver and Victory cards are added last, so they sit at the end until
        // Shuffle.
        acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.GameOver));
        acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.Victory));
    }

    private void RepopulateDeck()
    {
        // DestroyAllCards empties both lists first, so the count guard in Populate lets the
        // rebuild run.
        DestroyAllCards();
        Populate();
    }

    private void DestroyAllCards()
    {
        foreach (AcreCard card in acreCards)
        {
            Destroy(card);
        }
        acreCards = new List<AcreCard>();
        usedAcreCards = new List<AcreCard>();
    }


    public void Shuffle()
    {
        // Only acreCards is reordered; usedAcreCards is untouched, so cards already drawn stay
        // marked as used.
        acreCards.Randomize();
    }
    public bool TryDrawNextUnusedCard(out AcreCard acreCard, bool setActive)
    {
        acreCard = null;
        foreach (AcreCard cardToDraw in acreCards)
        {
            // Tower cards are never returned by this draw, even when unused.
            if (!usedAcreCards.Contains(cardToDraw) && !cardToDraw.IsTowerCard)
            {
                acreCard = cardToDraw;
                break;
            }
        }
        if (acreCard == null)
        {
            Debug.LogError("ERROR: No unused cards found!", gameObject);

            return false;
        }
        // The list is changed only after the foreach has ended, since changing a List while
        // enumerating it throws.
        usedAcreCards.Add(acreCard);
        acreCards.MoveElementToEnd(acreCard);
        acreCard.gameObject.SetActive(setActive);
        // We found a card.
        return true;
    }
    public bool TryDrawVictoryCard(out AcreCard acreCard, bool setActive)
    {
        acreCard = null;
        foreach (AcreCard cardToDraw in acreCards)
        {
            // This scan checks only IsVictoryCard and not usedAcreCards, so a card already drawn
            // can match again.
            if (cardToDraw.IsVictoryCard())
            {
                acreCard = cardToDraw;
                break;
            }
        }
        if (acreCard == null)
        {
            Debug.LogError("ERROR: No unused cards found!", gameObject);

            return false;
        }
        usedAcreCards.Add(acreCard);
        acreCards.MoveElementToEnd(acreCard);
        acreCard.gameObject.SetActive(setActive);
        // We found a card.
        return true;
    }
    public bool TryDrawGameOverCard(out AcreCard acreCard, bool setActive)
    {
        acreCard = null;
        foreach (AcreCard cardToDraw in acreCards)
        {
            if (cardToDraw.IsGameOverCard())
            {
                acreCard = cardToDraw;
                break;
            }
        }
        if (acreCard == null)
        {
            Debug.LogError("ERROR: No gameover card found!", gameObject);

            return false;
        }
        usedAcreCards.Add(acreCard);
        acreCards.MoveElementToEnd(acreCard);
        acreCard.gameObject.SetActive(setActive);
        // We found a card.
        return true;
    }
    [Unused]
    public bool TryRecycleCard(AcreCard acreCard, bool setActive)
    {
        if (!usedAcreCards.Contains(acreCard))
        {
            Debug.LogError("ERROR: This card hasn't been used yet!");
            return false;
        }
        usedAcreCards.Remove(acreCard);
        // The unused draw scans from the front, so a recycled non-tower card is the next one it
        // returns.
        acreCards.MoveElementToFront(acreCard);
        acreCard.gameObject.SetActive(setActive);
        return true;
    }

    /// <summary>
    /// Blank, Redraw and FoundUtility return the configured counts without scanning; any other type
    /// is counted by comparing the byte values of each card's AcreEvent and _type.
    /// </summary>
    public int MaxCountCardOfType(AcreEvent _type)
    {
        int ManualCount()
        {
            int count = 0;
            for (int i = 0; i < AcreCards.Length; i++)
            {
                if ((byte)AcreCards[i].AcreEvent == (byte)_type)
                {
                    count++;
                }
            }
            return count;
        }
        switch (_type)
        {
            case AcreEvent.Blank:
                return BlankCards;
            case AcreEvent.Redraw:
                return RedrawCards;
            case AcreEvent.FoundUtility:
                return FoundUtilityCards;
            default:
                return ManualCount();
        }
    }
}
