/*
 * Has no fields; only its type sets it apart from other game actions.
 */
using UnityEngine;

public class DiscardAllCardsGA : GameAction
{
}
