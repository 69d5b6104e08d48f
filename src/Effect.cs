using System;
using System.Collections.Generic;

/// <summary>
/// One effect of a card or potion, kept by reference in assets so each subclass keeps its own
/// fields. It builds the game action that carries it out; it may build none (null).
/// </summary>
[Serializable]
public abstract class Effect
{
    public abstract GameAction GetGameAction(List<CombatantView> targets, CombatantView caster);
}
