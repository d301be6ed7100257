/*
 * Holds one character's five gear slots (armor, weapon, artifact for Accessory items, head and
 * offhand) and answers resist, immunity, vulnerability and sub-stat queries by walking the filled
 * slots. Init must run first, because the weapon fallback, events and save logic all read
 * Character. Equipping unequips the old slot item, and unequipping a weapon refills the slot with
 * a fresh copy of the character's default weapon when one exists. Durability damage and
 * broken-gear removal work on the same slots. Loading reads saved ids, then a coroutine waits for
 * the save to finish before looking the items up in the guild inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class EquippedGear
{
    /// <summary>
    /// Set by Init; read for the default weapon id and passed to every gear event.
    /// </summary>
    public BaseClass Character;
    public Equipment ArmorItem => mArmorItem;
    public Equipment WeaponItem => mWeaponItem;
    public Equipment ArtifactItem => mArtifactItem;
    public Equipment HeadItem => mHeadItem;
    public Equipment OffhandItem => mOffhandItem;

    //these are nullable parts
    private Equipment mArmorItem;
    private Equipment mWeaponItem;
    private Equipment mArtifactItem;
    private Equipment mHeadItem;
    private Equipment mOffhandItem;

    /// <summary>
    /// Clears a slot only when the passed item is the exact object in the slot for its type. A
    /// different item, a null, or a type with no slot leaves every slot as it was, but the removal
    /// event still fires in every case.
    /// </summary>
    public void UnequipItem(Item item)
    {
        if (item != null)
        {
            // Reference match against the slot, so unequipping a stale item of the same type
            // doesn't clear whatever is equipped now.
            bool inCorrectSlot = false;
            switch (item.itemType)
            {
                case ItemType.Armor:
                    inCorrectSlot = mArmorItem == item;
                    break;
                case ItemType.Weapon:
                    inCorrectSlot = mWeaponItem == item;
                    break;
                case ItemType.Accessory:
                    inCorrectSlot = mArtifactItem == item;
                    break;
                case ItemType.Head:
                    inCorrectSlot = mHeadItem == item;
                    break;
                case ItemType.OffHand:
                    inCorrectSlot = mOffhandItem == item;
                    break;
            }

            if (inCorrectSlot)
            {
                switch (item.itemType)
                {
                    case ItemType.Ring:
                        break;
                    case ItemType.Armor:
                        mArmorItem = null;
                        break;
                    case ItemType.Weapon:
                        // When the character has a default weapon, the slot is never left empty: a
                        // new copy from the loot manager replaces the removed weapon, and it is
                        // null if that copy is not a WeaponEquipment.
                        if (Character.DefaultWeapon != "")
                        {
                            mWeaponItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem(Character.DefaultWeapon) as WeaponEquipment;
                        }
                        else
                        {
                            mWeaponItem = null;
                        }
                        break;
                    case ItemType.Accessory:
                        mArtifactItem = null;
                        break;
                    case ItemType.Head:
                        mHeadItem = null;
                        break;
                    case ItemType.OffHand:
                        mOffhandItem = null;
                        break;
                } 
            }
        }

        // The event gets null when the item is null or not Equipment.
        var itemAsEquipment = (Equipment) null;
        if (item != null && item is Equipment)
        {
            itemAsEquipment = item as Equipment;
        }
        EventManager.Instance.TriggerOnGearEquipmentRemoved(Character, itemAsEquipment);
    }

    /// <summary> Put our items in the guild inventory as we join the guild.</summary>
    public void OnJoinGuild()
    {
        // The weapon is skipped when its uniqueID equals DefaultWeapon, so the built-in weapon
        // copy isn't handed to the guild. The other four slots are passed as they are, empty ones
        // included, and no slot is cleared here.
        if (mWeaponItem != null && mWeaponItem.uniqueID != Character.DefaultWeapon)
        {
            GuildManager.Instance.AddItemToGuildInventory(mWeaponItem, true);
        }

        GuildManager.Instance.AddItemToGuildInventory(mArmorItem, true);
        GuildManager.Instance.AddItemToGuildInventory(mArtifactItem, true);
        GuildManager.Instance.AddItemToGuildInventory(mHeadItem, true);
        GuildManager.Instance.AddItemToGuildInventory(mOffhandItem, true);
    }

    /// <summary>
    /// Returns true if any of our equipment has the resist
    /// </summary>
    public bool AreWeResistant(ResistType resist)
    {
        // Checks armor, head, artifact, weapon, then offhand and stops at the first item whose
        // Resists list has the type; with every slot empty the answer is false.
        if (mArmorItem != null && (mArmorItem as Equipment).HasResist(resist))
        {
            return true;
        }
        if (mHeadItem != null && (mHeadItem as Equipment).HasResist(resist))
        {
            return true;
        }
        if (mArtifactItem != null && (mArtifactItem as Equipment).HasResist(resist))
        {
            return true;
        }
        if (mWeaponItem != null && (mWeaponItem as Equipment).HasResist(resist))
        {
            return true;
        }
        if (mOffhandItem != null && (mOffhandItem as Equipment).HasResist(resist))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true if ANY of our equipment is a vulnerability
    /// </summary>
    public bool AreWeVulnerable(ResistType resist)
    {
        // Same slot walk against each item's Vulnerabilities list; one vulnerable item is enough,
        // even if another equipped item resists the same type.
        if (mArmorItem != null && (mArmorItem as Equipment).HasVulnerability(resist))
        {
            return true;
        }
        if (mHeadItem != null && (mHeadItem as Equipment).HasVulnerability(resist))
        {
            return true;
        }
        if (mArtifactItem != null && (mArtifactItem as Equipment).HasVulnerability(resist))
        {
            return true;
        }
        if (mWeaponItem != null && (mWeaponItem as Equipment).HasVulnerability(resist))
        {
            return true;
        }
        if (mOffhandItem != null && (mOffhandItem as Equipment).HasVulnerability(resist))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true if ANY of our equipment is immune
    /// NOTE: Only applies to damage related events, not stuns or other heavily vuln effects
    /// </summary>
    public bool AreWeImmune(ResistType resist)
    {
        // Same slot walk against each item's Immunities list.
        if (mArmorItem != null && (mArmorItem as Equipment).HasImmunity(resist))
        {
            return true;
        }
        if (mHeadItem != null && (mHeadItem as Equipment).HasImmunity(resist))
        {
            return true;
        }
        if (mArtifactItem != null && (mArtifactItem as Equipment).HasImmunity(resist))
        {
            return true;
        }
        if (mWeaponItem != null && (mWeaponItem as Equipment).HasImmunity(resist))
        {
            return true;
        }
        if (mOffhandItem != null && (mOffhandItem as Equipment).HasImmunity(resist))
        {
            return true;
        }

        return false;
    }

    public float GetSubStatModifier(CharacterEnums.CharacterSubStats subStat)
    {
        // Adds each slot's int modifier, with empty slots counting 0, e.g. armor MOV -1 plus
        // weapon MOV 2 gives 1; the sum is already whole and is returned as a float.
        return Utility.RoundToInt(
            (mArmorItem == null ? 0 : mArmorItem.GetSubStatModifier(subStat)) +
            (mWeaponItem == null ? 0 : mWeaponItem.GetSubStatModifier(subStat)) +
            (mArtifactItem == null ? 0 : mArtifactItem.GetSubStatModifier(subStat)) +
            (mHeadItem == null ? 0 : mHeadItem.GetSubStatModifier(subStat)) +
            (mOffhandItem == null ? 0 : mOffhandItem.GetSubStatModifier(subStat))
        );
    }

    /// <summary>
    /// grab the item and put it into our correct gear slot
    /// can cover null Items for "Empty" gear slots
    /// </summary>
    public bool EquipItem(Equipment item)
    {
        bool success = false;

        // Needs a non-null item that either has durability left or is being equipped on the world
        // map, so gear at 0 durability can be equipped only outside that check's combat states.
        // Types with no slot, such as Ring, fall through with success false.
        if (item != null && (item.Durability.CurrentDurability > 0 || GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP))
        {
            switch (item.itemType)
            {
                case ItemType.Armor:
                    // Unequipping first fires the removal event for the outgoing item; for a
                    // weapon it may put a default weapon copy in the slot, which the next
                    // assignment overwrites at once.
                    UnequipItem(mArmorItem);
                    mArmorItem = item;
                    success = true;
                    break;
                case ItemType.Weapon:
                    UnequipItem(mWeaponItem);
                    mWeaponItem = item;
                    success = true;
                    break;
                case ItemType.Accessory:
                    UnequipItem(mArtifactItem);
                    mArtifactItem = item;
                    success = true;
                    break;
                case ItemType.Head:
                    UnequipItem(mHeadItem);
                    mHeadItem = item;
                    success = true;
                    break;
                case ItemType.OffHand:
                    UnequipItem(mOffhandItem);
                    mOffhandItem = item;
                    success = true;
                    break;
            }
        }
        
        // Fires with the new item after every call, including failed or null ones.
        EventManager.Instance.TriggerOnGearEquipmentRemoved(Character, item);
        return success;
    }


    /// <summary>
    /// Breaks every piece of gear with 0 Durability
    /// </summary>
    public void RemoveBrokenGear(BaseClass bc)
    {
        // DestroyItem runs while the slot still holds the item, so UnequipItem's reference match
        // then succeeds and clears the slot, and the weapon slot gets a default copy if there is
        // one. The unequip happens in every world state, even where DestroyItem records nothing.
        if (mArmorItem != null && mArmorItem.Durability.CurrentDurability <= 0)
        {
            mArmorItem.DestroyItem(bc);
            UnequipItem(mArmorItem);
        }
        if (mWeaponItem != null && mWeaponItem.Durability.CurrentDurability <= 0)
        {
            mWeaponItem.DestroyItem(bc);
            UnequipItem(mWeaponItem);
        }
        if (mArtifactItem != null && mArtifactItem.Durability.CurrentDurability <= 0)
        {
            mArtifactItem.DestroyItem(bc);
            UnequipItem(mArtifactItem);
        }
        if (mHeadItem != null && mHeadItem.Durability.CurrentDurability <= 0)
        {
            mHeadItem.DestroyItem(bc);
            UnequipItem(mHeadItem);
        }
        if (mOffhandItem != null && mOffhandItem.Durability.CurrentDurability <= 0)
        {
            mOffhandItem.DestroyItem(bc);
            UnequipItem(mOffhandItem);
        }

    }

    /// <summary>
    /// does the damage on an item as well as the breaking down of an item
    /// Items are given to the Guild
    /// </summary>
    public void OnDamageGear(float dmg, bool damageArmor = true, bool damageWeapons = true)
    {
        // damageArmor gates armor, artifact and head; damageWeapons gates weapon and offhand. Each
        // allowed, filled slot takes the full dmg, not a share of it.
        if (mArmorItem != null
            && damageArmor
           )
        {
            if (mArmorItem.TakeDamage(dmg))
            {
                if (mArmorItem.TurnIntoThisWhenBroken == "")
                {
                    PartyManager.Instance.AddItemToInventory(mArmorItem);
                }

                mArmorItem = null;
            }

            // Fires on every hit that leaves the item at 0. For example, Durability 100 with 95
            // already taken plus dmg 10 gives max(0, -5) = 0 and a percent of 0. Unbreakable gear
            // always reports a percent of 1 and never fires.
            if (mArmorItem != null && mArmorItem.Durability.DurabilityPercent <= 0)
            {
                EventManager.Instance.TriggerOnGearHit0Durability(Character, mArmorItem);
            }
        }

        if (mWeaponItem != null
            && damageWeapons
           )
        {
            if (mWeaponItem.TakeDamage(dmg))
            {
                if (mWeaponItem.TurnIntoThisWhenBroken == "")
                {
                    PartyManager.Instance.AddItemToInventory(mWeaponItem);
                }

                // if our guy has a default weapon (so not Valk)
                if (Character.DefaultWeapon != "")
                {
                    // Same default-weapon fallback as UnequipItem.
                    mWeaponItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem(Character.DefaultWeapon) as WeaponEquipment;
                }
                else
                {
                    mWeaponItem = null;
                }
            }
            
            // Same zero-durability event as for armor, repeated for each later slot.
            if (mWeaponItem != null && mWeaponItem.Durability.DurabilityPercent <= 0)
            {
                EventManager.Instance.TriggerOnGearHit0Durability(Character, mWeaponItem);
            }
        }

        if (mArtifactItem != null
            && damageArmor
           )
        {
            if (mArtifactItem.TakeDamage(dmg))
            {
                if (mArtifactItem.TurnIntoThisWhenBroken == "")
                {
                    PartyManager.Instance.AddItemToInventory(mArtifactItem);
                }

                mArtifactItem = null;
            }
            
            if (mArtifactItem != null && mArtifactItem.Durability.DurabilityPercent <= 0)
            {
                EventManager.Instance.TriggerOnGearHit0Durability(Character, mArtifactItem);
            }
        }

        if (mHeadItem != null
            && damageArmor
           )
        {
            if (mHeadItem.TakeDamage(dmg))
            {
                if (mHeadItem.TurnIntoThisWhenBroken == "")
                {
                    PartyManager.Instance.AddItemToInventory(mHeadItem);
                }

                mHeadItem = null;
            }
            
            if (mHeadItem != null && mHeadItem.Durability.DurabilityPercent <= 0)
            {
                EventManager.Instance.TriggerOnGearHit0Durability(Character, mHeadItem);
            }
        }

        if (mOffhandItem != null
            && damageWeapons
           )
        {
            if (mOffhandItem.TakeDamage(dmg))
            {
                if (mOffhandItem.TurnIntoThisWhenBroken == "")
                {
                    PartyManager.Instance.AddItemToInventory(mOffhandItem);
                }

                mOffhandItem = null;
            }
            
            if (mOffhandItem != null && mOffhandItem.Durability.DurabilityPercent <= 0)
            {
                EventManager.Instance.TriggerOnGearHit0Durability(Character, mOffhandItem);
            }
        }
    }

    /// <summary>
    /// Returns null both for an empty slot and for a type with no slot, so callers can't tell the
    /// two apart.
    /// </summary>
    public Item GetEquippedItem(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.Armor:
                return mArmorItem;
            case ItemType.Weapon:
                return mWeaponItem;
            case ItemType.Accessory:
                return mArtifactItem;
            case ItemType.Head:
                return mHeadItem;
            case ItemType.OffHand:
                return mOffhandItem;
        }

        return null;
    }

    /// <summary>
    /// A new list on each call, in the order armor, weapon, artifact, head, offhand, with empty
    /// slots skipped. The default weapon copy is included, and editing the list doesn't change any
    /// slot.
    /// </summary>
    public List<Item> GetEquippedItems()
    {
        List<Item> itemList = new List<Item>();

        if (mArmorItem != null)
        {
            itemList.Add(mArmorItem);
        }

        if (mWeaponItem != null)
        {
            itemList.Add(mWeaponItem);
        }

        if (mArtifactItem != null)
        {
            itemList.Add(mArtifactItem);
        }

        if (mHeadItem != null)
        {
            itemList.Add(mHeadItem);
        }
        
        if (mOffhandItem != null)
        {
            itemList.Add(mOffhandItem);
        }

        return itemList;
    }

    /// <summary>
    /// Only good guys with a default weapon get a starting copy; any other character keeps its
    /// current weapon slot.
    /// </summary>
    public void Init(BaseClass bc)
    {
        Character = bc;

        if (bc.IsGoodGuy && bc.DefaultWeapon != "")
        {
            mWeaponItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem(bc.DefaultWeapon) as WeaponEquipment;
        }
    }

    /// <summary>
    /// Writes five strings in the order armor, weapon, artifact, offhand, head; LoadData reads them
    /// back in that same order. Empty slots are written as empty strings, and each item is saved by
    /// its per-instance generated id.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(ArmorItem == null ? string.Empty : ArmorItem.generatedUniqueId.ToString());
        // The default weapon copy is saved as empty, because loading rebuilds it from
        // DefaultWeapon instead of looking it up in the guild.
        writer.Write(WeaponItem == null || 
            WeaponItem.uniqueID == Character.DefaultWeapon ? string.Empty : WeaponItem.generatedUniqueId.ToString());
        writer.Write(ArtifactItem == null ? string.Empty : ArtifactItem.generatedUniqueId.ToString());
        writer.Write(OffhandItem == null ? string.Empty : OffhandItem.generatedUniqueId.ToString());
        writer.Write(HeadItem == null ? string.Empty : HeadItem.generatedUniqueId.ToString());
    }
    
    public void LoadData(ES2Reader reader)
    {
        string armorId = reader.Read<string>();
        string weaponId = reader.Read<string>();
        string artifactId = reader.Read<string>();
        string offhandId = reader.Read<string>();
        string headId = string.Empty;
        // Only saves at or above this version number hold a head id; older saves have four fields,
        // and the head slot loads empty.
        if (SaveLoadManager.Instance.CUR_SAVE_FILE_LOADING_FILE_VERSION_INT >= 50000561)
        {
            headId = reader.Read<string>();
        }

        // The lookups are deferred to a coroutine, so the slots keep their current contents until
        // it runs.
        SystemsManager.Instance.StartChildCoroutine(_afterLoad(armorId, weaponId, artifactId, offhandId, headId));
    }

    /// <summary>
    /// waits until the save file is done loading so the guild items exist, then puts them into our gear slots
    /// </summary>
    private IEnumerator _afterLoad(string armorId, string weaponId, string artifactId, string offhandId, string headId)
    {
        // Polls once per frame until the save finishes loading, then waits another 0.1 seconds
        // before looking up items.
        while (SaveLoadManager.Instance.IsCurrentlyLoadingFile)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        if (armorId != string.Empty)
        {
            // A found item that isn't Equipment leaves the slot null.
            mArmorItem = GuildManager.Instance.GetItemByID(new ShortGuid(armorId)) as Equipment;
        }
        else
        {
            mArmorItem = null;
        }

        // An id equal to DefaultWeapon is treated as empty, so the slot gets a fresh default copy
        // instead of a guild lookup.
        if (weaponId == Character.DefaultWeapon)
        {
            weaponId = string.Empty;
        }

        if (weaponId != string.Empty)
        {
            mWeaponItem = GuildManager.Instance.GetItemByID(new ShortGuid(weaponId)) as Equipment;
        }
        else if (Character.DefaultWeapon != "")
        {
            mWeaponItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem(Character.DefaultWeapon) as WeaponEquipment;
        }
        else
        {
            mWeaponItem = null;
        }

        if (artifactId != string.Empty)
        {
            mArtifactItem = GuildManager.Instance.GetItemByID(new ShortGuid(artifactId)) as Equipment;
        }
        else
        {
            mArtifactItem = null;
        }

        if (offhandId != string.Empty)
        {
            mOffhandItem = GuildManager.Instance.GetItemByID(new ShortGuid(offhandId)) as Equipment;
        }
        else
        {
            mOffhandItem = null;
        }

        if (headId != string.Empty)
        {
            mHeadItem = GuildManager.Instance.GetItemByID(new ShortGuid(headId)) as Equipment;
        }
        else
        {
            mHeadItem = null;
        }

        // The post-load check runs only on the world map, and only for characters in the current
        // party.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP && PartyManager.Instance.GetCurrentParty().Contains(Character))
        {
            PartyManager.Instance.PostCharacterLoadCheck(Character);
        }
    }
}
