/*
 * Event data for an attack: the attacking and defending Unit and the damage as a float.
 */
using System;

public class AttackEventArgs : EventArgs
{
    public Unit Attacker;
    public Unit Defender;
    public float Damage;

    public AttackEventArgs(Unit attacker, Unit defender, float damage)
    {
        Attacker = attacker;
        Defender = defender;
        Damage = damage;
    }
}
