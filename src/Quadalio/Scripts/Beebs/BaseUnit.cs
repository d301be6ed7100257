/*
 * A Unit subclass whose marking overrides all return without doing anything, so attack, defence,
 * selection, destruction and other marking calls leave the unit unchanged. Initialize only defers
 * to the base class, and nothing here reads LeadingColor.
 */
using UnityEngine;

public class BaseUnit : Unit
{
    public Color LeadingColor;
    public override void Initialize()
    {
        base.Initialize();
    }

    public override void MarkAsAttacking(Unit other)
    {
        return;
    }

    public override void MarkAsDefending(Unit other)
    {
        return;
    }

    public override void MarkAsDestroyed()
    {
        return;
    }

    public override void MarkAsFinished()
    {
        return;
    }

    public override void MarkAsFriendly()
    {
        return;
    }

    public override void MarkAsReachableEnemy()
    {
        return;
    }

    public override void MarkAsSelected()
    {
        return;
    }

    public override void UnMark()
    {
        return;
    }
}
