/*
 * Loads injury configuration from three JSON files in Awake and serves it to combat code through a
 * scene singleton. Awake fills two lookups: injury effects by ID, and per-location lists of injury
 * tiers. Generic entries and left/right entries in the tier file are expanded into one entry per
 * concrete location. The hit weights from injuryData.json drive the two-stage random location
 * picks. The tier lists drive how GetNewInjury starts or escalates an injury, and HandleLogic
 * checks a character's current injuries against the effect lookup and may worsen some of them.
 * Every other member needs Awake to have run first, because that is the only place InjuryHitPerc
 * is set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class InjuriesManager : MonoBehaviour {
    /// <summary>
    /// Every effect parsed from injuryEffects.json, in file order, including entries whose ID
    /// repeats.
    /// </summary>
    public IList<InjuryEffectJsonObject> InjuryEffects {
        get {
            return this._injuryEffects;
        }
    }

    /// <summary>
    /// Returns the DamageIntakeToCauseInjuryPerc value from the loaded hit data. Like the two
    /// properties below it, it throws NullReferenceException if Awake has not loaded InjuryHitPerc
    /// yet.
    /// </summary>
    public float CritChanceToCauseInjury {
        get {
            return this.InjuryHitPerc.DamageIntakeToCauseInjuryPerc;
        }
    }

    public float ChanceToGetInjuryFromStrongHit {
        get {
            return this.InjuryHitPerc.ChanceToGetInjuryFromStrongHit;
        }
    }

    public float LacerationChance {
        get {
            return this.InjuryHitPerc.LacerationChance;
        }
    }

    /// <summary>
    /// Found lazily with FindObjectOfType on first use and then cached. It stays null if no
    /// InjuriesManager exists in the scene, and Unity's overloaded null check makes a destroyed
    /// instance trigger a fresh search.
    /// </summary>
    public static InjuriesManager Instance {
        get {
            if (InjuriesManager._instance == null) {
                InjuriesManager._instance = (UnityEngine.Object.FindObjectOfType(typeof(InjuriesManager)) as InjuriesManager);
            }
            return InjuriesManager._instance;
        }
    }

    /// <summary>
    /// Unity calls Awake once when the component loads. Effects are loaded before tiers, but tier
    /// loading does not read the effects.
    /// </summary>
    public void Awake() {
        // injuryData.json is read as a single object with no try block, so a missing or malformed
        // file throws out of Awake before any effects or tiers load.
        this.InjuryHitPerc = JsonConvert.DeserializeObject<InjuryHitPercJson>(System.IO.File.ReadAllText(GlobalPrefabs.Instance.DATA_FOLDER + "Systems/injuryData.json"));
        // Each string from GetDataFromFiles is deserialized on its own. A bad entry is logged and
        // skipped without stopping the rest, and a null result is silently ignored.
        List<string> dataFromFiles = Utility.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Systems/injuryEffects.json");
        for (int i = 0; i < dataFromFiles.Count; i++) {
            try {
                InjuryEffectJsonObject injuryEffectJsonObject = JsonConvert.DeserializeObject<InjuryEffectJsonObject>(dataFromFiles[i]);
                if (injuryEffectJsonObject != null) {
                    // Fractional amounts become whole percentages for integer rolls, e.g. 0.25
                    // becomes 25.
                    injuryEffectJsonObject.AmountInt = Utility.RoundToInt(injuryEffectJsonObject.Amount * 100f);
                    injuryEffectJsonObject.SecondaryAmountInt = Utility.RoundToInt(injuryEffectJsonObject.SecondaryAmount * 100f);
                    injuryEffectJsonObject.TertiaryAmountInt = Utility.RoundToInt(injuryEffectJsonObject.TertiaryAmount * 100f);
                    injuryEffectJsonObject.TypeEnum = Utility.GetEnumFromString<InjuryEffectEnum>(injuryEffectJsonObject.Type);
                    this._injuryEffects.Add(injuryEffectJsonObject);
                    // The list keeps every entry, but for a repeated ID the dictionary ends up
                    // holding only the last one.
                    this.InjuryEffectsDictionary[injuryEffectJsonObject.ID] = injuryEffectJsonObject;
                }
            } catch (Exception) {
                Debug.LogError("Couldn't parse the injuryEffects.json file");
            }
        }
        // Names listed here appear once in injuries.json and are expanded below into a Left and a
        // Right copy.
        string[] pairedBodyParts = new string[] {
            "Elbow",
            "Hand",
            "Shoulder",
            "Forearm",
            "Ankle",
            "Knee",
            "Thigh",
            "Hamstring"
        };
        dataFromFiles = Utility.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Systems/injuries.json");
        for (int j = 0; j < dataFromFiles.Count; j++) {
            try {
                BodyPartInjuryTierJsonObject bodyPartInjuryTierJsonObject = JsonConvert.DeserializeObject<BodyPartInjuryTierJsonObject>(dataFromFiles[j]);
                if (bodyPartInjuryTierJsonObject != null) {
                    // Laceration and Complication are generic: one JSON entry becomes a separate
                    // copy for each body-part category.
                    if (bodyPartInjuryTierJsonObject.Name == "Laceration" || bodyPartInjuryTierJsonObject.Name == "Complication") {
                        BodyPartInjuryTierJsonObject generic = bodyPartInjuryTierJsonObject;
                        // k runs over the BodyPartCategoryEnum values 0 to 5. Each enum name is
                        // prefixed to the injury name and parsed as a location, e.g. LeftArm plus
                        // Laceration gives LeftArmLaceration.
                        for (int k = 0; k < 6; k++) {
                            bodyPartInjuryTierJsonObject = new BodyPartInjuryTierJsonObject(generic);   // one per body part
                            bodyPartInjuryTierJsonObject.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>(((BodyPartCategoryEnum)k).ToString() + bodyPartInjuryTierJsonObject.Name);
                            if (!this.Injuries.ContainsKey(bodyPartInjuryTierJsonObject.TypeEnum)) {
                                this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
                            }
                            // Arm and leg copies get a side-specific label such as "Left Arm
                            // Laceration", while head and midsection copies keep the label from
                            // the JSON. For these copies CategoryEnum comes from this switch, not
                            // from the entry's Category string.
                            switch (bodyPartInjuryTierJsonObject.TypeEnum) {
                            case BodyPartLocationEnum.HeadLaceration:
                            case BodyPartLocationEnum.HeadComplication:
                                bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.head;
                                break;
                            case BodyPartLocationEnum.MidSectionLaceration:
                            case BodyPartLocationEnum.MidSectionComplication:
                                bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.torso;
                                break;
                            case BodyPartLocationEnum.LeftArmLaceration:
                            case BodyPartLocationEnum.LeftArmComplication:
                                bodyPartInjuryTierJsonObject.InjuryLabel = "Left Arm " + bodyPartInjuryTierJsonObject.Name;
                                bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.arm;
                                break;
                            case BodyPartLocationEnum.RightArmLaceration:
                            case BodyPartLocationEnum.RightArmComplication:
                                bodyPartInjuryTierJsonObject.InjuryLabel = "Right Arm " + bodyPartInjuryTierJsonObject.Name;
                                bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.arm;
                                break;
                            case BodyPartLocationEnum.LeftLegLaceration:
                            case BodyPartLocationEnum.LeftLegComplication:
                                bodyPartInjuryTierJsonObject.InjuryLabel = "Left Leg " + bodyPartInjuryTierJsonObject.Name;
                                bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.leg;
                                break;
                            case BodyPartLocationEnum.RightLegLaceration:
                            case BodyPartLocationEnum.RightLegComplication:
                                bodyPartInjuryTierJsonObject.InjuryLabel = "Right Leg " + bodyPartInjuryTierJsonObject.Name;
                                bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.leg;
                                break;
                            }
                            this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum].Add(bodyPartInjuryTierJsonObject);
                        }
                    } else if (Enumerable.Contains<string>(pairedBodyParts, bodyPartInjuryTierJsonObject.Name)) {
                        // The base label is saved before the left copy changes it, so the right
                        // copy gets the base label plus " (Right)" rather than a doubled suffix.
                        string injuryLabel = bodyPartInjuryTierJsonObject.InjuryLabel;
                        bodyPartInjuryTierJsonObject.CategoryEnum = Utility.GetEnumFromString<InjuryLocationCategory>(bodyPartInjuryTierJsonObject.Category);
                        // TypeEnum is built from a side prefix plus the still-unprefixed name,
                        // e.g. Knee becomes LeftKnee here and RightKnee below.
                        bodyPartInjuryTierJsonObject.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>("Left" + bodyPartInjuryTierJsonObject.Name);
                        bodyPartInjuryTierJsonObject.InjuryLabel = injuryLabel + " (Left)";
                        if (!this.Injuries.ContainsKey(bodyPartInjuryTierJsonObject.TypeEnum)) {
                            this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
                        }
                        this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum].Add(bodyPartInjuryTierJsonObject);
                        // The right copy is cloned from the left object after its label and enums
                        // were set, so those fields are overwritten next. Its Name is still
                        // unprefixed at this point.
                        BodyPartInjuryTierJsonObject rightInjury = new BodyPartInjuryTierJsonObject(bodyPartInjuryTierJsonObject);
                        rightInjury.CategoryEnum = Utility.GetEnumFromString<InjuryLocationCategory>(rightInjury.Category);
                        rightInjury.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>("Right" + rightInjury.Name);
                        rightInjury.InjuryLabel = injuryLabel + " (Right)";
                        if (!this.Injuries.ContainsKey(rightInjury.TypeEnum)) {
                            this.Injuries[rightInjury.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
                        }
                        this.Injuries[rightInjury.TypeEnum].Add(rightInjury);
                        // Names are prefixed only after both TypeEnum lookups, because those
                        // lookups add the prefix themselves. Prefixing earlier would produce
                        // strings like LeftLeftKnee.
                        rightInjury.Name = "Right" + rightInjury.Name;
                        bodyPartInjuryTierJsonObject.Name = "Left" + bodyPartInjuryTierJsonObject.Name;
                    } else {
                        // An entry naming a single location maps directly through its Name and
                        // Category strings.
                        bodyPartInjuryTierJsonObject.CategoryEnum = Utility.GetEnumFromString<InjuryLocationCategory>(bodyPartInjuryTierJsonObject.Category);
                        bodyPartInjuryTierJsonObject.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>(bodyPartInjuryTierJsonObject.Name);
                        if (!this.Injuries.ContainsKey(bodyPartInjuryTierJsonObject.TypeEnum)) {
                            this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
                        }
                        // Tiers for one location are appended in file order. GetInjuryByTierOffset
                        // and the fresh-injury path of GetNewInjury index this list by position,
                        // so file order has to follow tier order.
                        this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum].Add(bodyPartInjuryTierJsonObject);
                    }
                }
            } catch (Exception) {
                Debug.LogError("Couldn't parse the injuries.json file");
            }
        }
    }

    /// <summary>
    /// Picks one of six body regions using weights from injuryData.json scaled to integers. The int
    /// form of Random.Range excludes its upper bound, so roll runs from 0 to total-1. Example with
    /// head 0.1 and left arm 0.15: the weights are 10 and 15, a roll of 0 to 10 gives Head, and 11
    /// to 25 gives LeftArm. RightLeg takes whatever remains.
    /// </summary>
    public BodyPartCategoryEnum GetRandomCategory(BaseClass character) {
        int headWeight = Utility.RoundToInt(this.InjuryHitPerc.Head * 100f);
        int leftArmWeight = Utility.RoundToInt(this.InjuryHitPerc.LeftArm * 100f);
        int rightArmWeight = Utility.RoundToInt(this.InjuryHitPerc.RightArm * 100f);
        int midSectionWeight = Utility.RoundToInt(this.InjuryHitPerc.MidSection * 100f);
        int leftLegWeight = Utility.RoundToInt(this.InjuryHitPerc.LeftLeg * 100f);
        int rightLegWeight = Utility.RoundToInt(this.InjuryHitPerc.RightLeg * 100f);
        int total = headWeight + leftArmWeight + rightArmWeight + midSectionWeight + leftLegWeight + rightLegWeight;
        int roll = UnityEngine.Random.Range(0, total);
        int cumulative = 0;
        if (roll <= headWeight) {
            return BodyPartCategoryEnum.Head;
        }
        cumulative += headWeight;
        if (roll <= leftArmWeight + cumulative) {
            return BodyPartCategoryEnum.LeftArm;
        }
        cumulative += leftArmWeight;
        if (roll <= rightArmWeight + cumulative) {
            return BodyPartCategoryEnum.RightArm;
        }
        cumulative += rightArmWeight;
        if (roll <= midSectionWeight + cumulative) {
            return BodyPartCategoryEnum.MidSection;
        }
        cumulative += midSectionWeight;
        if (roll <= leftLegWeight + cumulative) {
            return BodyPartCategoryEnum.LeftLeg;
        }
        return BodyPartCategoryEnum.RightLeg;
    }

    /// <summary>
    /// Makes a two-stage pick. First it chooses a region using the same weights as
    /// GetRandomCategory, then a sub-location inside that region using the region's own weights.
    /// Both arms share the Elbow, Hand, Shoulder and Forearm weights, and both legs share the leg
    /// weights.
    /// </summary>
    public BodyPartLocationEnum GetRandomLocation(BaseClass character) {
        List<int> weights = new List<int>();
        weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Head * 100f));
        weights.Add(Utility.RoundToInt(this.InjuryHitPerc.LeftArm * 100f));
        weights.Add(Utility.RoundToInt(this.InjuryHitPerc.RightArm * 100f));
        weights.Add(Utility.RoundToInt(this.InjuryHitPerc.MidSection * 100f));
        weights.Add(Utility.RoundToInt(this.InjuryHitPerc.LeftLeg * 100f));
        weights.Add(Utility.RoundToInt(this.InjuryHitPerc.RightLeg * 100f));
        int headIndex = 0;
        int leftArmIndex = 1;
        int rightArmIndex = 2;
        int midSectionIndex = 3;
        int leftLegIndex = 4;
        int count = weights.Count;
        int total = 0;
        for (int i = 0; i < count; i++) {
            total += weights[i];
        }
        int roll = UnityEngine.Random.Range(0, total);
        float cumulative = 0f;
        int selected = 0;
        // Cumulative scan: the first index whose running upper bound reaches roll wins. Because
        // roll is always below total, the last bound always reaches it and the loop always breaks.
        // If every weight is zero, roll is 0 and index 0 is chosen.
        for (int i = 0; i < weights.Count; i++) {
            float upperBound = cumulative + (float)weights[i];
            if ((float)roll <= upperBound) {
                selected = i;
                break;
            }
            cumulative += (float)weights[i];
        }
        // The index locals map the selected position back to an enum value. The last position in
        // each list has no local and is reached by falling through to the final return.
        if (selected == headIndex) {
            weights = new List<int>();
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Skull * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.LeftEye * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.RightEye * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.LeftEar * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.RightEar * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Nose * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Jaw * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Neck * 100f));
            // Concussion is the ninth weight and is returned when no earlier index matched.
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Concussion * 100f));
            int skullIndex = 0;
            int leftEyeIndex = 1;
            int rightEyeIndex = 2;
            int leftEarIndex = 3;
            int rightEarIndex = 4;
            int noseIndex = 5;
            int jawIndex = 6;
            int neckIndex = 7;
            count = weights.Count;
            total = 0;
            for (int i = 0; i < count; i++) {
                total += weights[i];
            }
            roll = UnityEngine.Random.Range(0, total);
            cumulative = 0f;
            selected = 0;
            for (int i = 0; i < weights.Count; i++) {
                float upperBound = cumulative + (float)weights[i];
                if ((float)roll <= upperBound) {
                    selected = i;
                    break;
                }
                cumulative += (float)weights[i];
            }
            if (selected == skullIndex) {
                return BodyPartLocationEnum.Skull;
            }
            if (selected == leftEyeIndex) {
                return BodyPartLocationEnum.LeftEye;
            }
            if (selected == rightEyeIndex) {
                return BodyPartLocationEnum.RightEye;
            }
            if (selected == leftEarIndex) {
                return BodyPartLocationEnum.LeftEar;
            }
            if (selected == rightEarIndex) {
                return BodyPartLocationEnum.RightEar;
            }
            if (selected == noseIndex) {
                return BodyPartLocationEnum.Nose;
            }
            if (selected == jawIndex) {
                return BodyPartLocationEnum.Jaw;
            }
            if (selected == neckIndex) {
                return BodyPartLocationEnum.Neck;
            }
            return BodyPartLocationEnum.Concussion;
        } else if (selected == leftArmIndex) {
            weights = new List<int>();
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Elbow * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Hand * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Shoulder * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Forearm * 100f));
            int elbowIndex = 0;
            int handIndex = 1;
            int shoulderIndex = 2;
            count = weights.Count;
            total = 0;
            for (int i = 0; i < count; i++) {
                total += weights[i];
            }
            roll = UnityEngine.Random.Range(0, total);
            cumulative = 0f;
            selected = 0;
            for (int i = 0; i < weights.Count; i++) {
                float upperBound = cumulative + (float)weights[i];
                if ((float)roll <= upperBound) {
                    selected = i;
                    break;
                }
                cumulative += (float)weights[i];
            }
            if (selected == elbowIndex) {
                return BodyPartLocationEnum.LeftElbow;
            }
            if (selected == handIndex) {
                return BodyPartLocationEnum.LeftHand;
            }
            if (selected == shoulderIndex) {
                return BodyPartLocationEnum.LeftShoulder;
            }
            return BodyPartLocationEnum.LeftForearm;
        } else if (selected == rightArmIndex) {
            weights = new List<int>();
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Elbow * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Hand * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Shoulder * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Forearm * 100f));
            int elbowIndex = 0;
            int handIndex = 1;
            int shoulderIndex = 2;
            count = weights.Count;
            total = 0;
            for (int i = 0; i < count; i++) {
                total += weights[i];
            }
            roll = UnityEngine.Random.Range(0, total);
            cumulative = 0f;
            selected = 0;
            for (int i = 0; i < weights.Count; i++) {
                float upperBound = cumulative + (float)weights[i];
                if ((float)roll <= upperBound) {
                    selected = i;
                    break;
                }
                cumulative += (float)weights[i];
            }
            if (selected == elbowIndex) {
                return BodyPartLocationEnum.RightElbow;
            }
            if (selected == handIndex) {
                return BodyPartLocationEnum.RightHand;
            }
            if (selected == shoulderIndex) {
                return BodyPartLocationEnum.RightShoulder;
            }
            return BodyPartLocationEnum.RightForearm;
        } else if (selected == midSectionIndex) {
            weights = new List<int>();
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.RibCage * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Spine * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.CollarBone * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Groin * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Sternum * 100f));
            // The heart weight is added only for characters aged 40 or over. With it there are six
            // weights and heartIndex 5 can be chosen. Without it, index 4 is the last one and
            // falls through to Sternum.
            if (character.CharacterInfo.GetAge() >= 40) {
                weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Heart * 100f));
            }
            int ribCageIndex = 0;
            int spineIndex = 1;
            int collarBoneIndex = 2;
            int groinIndex = 3;
            int heartIndex = 5;
            count = weights.Count;
            total = 0;
            for (int i = 0; i < count; i++) {
                total += weights[i];
            }
            roll = UnityEngine.Random.Range(0, total);
            cumulative = 0f;
            selected = 0;
            for (int i = 0; i < weights.Count; i++) {
                float upperBound = cumulative + (float)weights[i];
                if ((float)roll <= upperBound) {
                    selected = i;
                    break;
                }
                cumulative += (float)weights[i];
            }
            if (selected == ribCageIndex) {
                return BodyPartLocationEnum.RibCage;
            }
            if (selected == spineIndex) {
                return BodyPartLocationEnum.Spine;
            }
            if (selected == collarBoneIndex) {
                return BodyPartLocationEnum.CollarBone;
            }
            if (selected == heartIndex) {
                return BodyPartLocationEnum.Heart;
            }
            if (selected == groinIndex) {
                return BodyPartLocationEnum.Groin;
            }
            return BodyPartLocationEnum.Sternum;
        } else if (selected == leftLegIndex) {
            weights = new List<int>();
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Ankle * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Knee * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Thigh * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Hamstring * 100f));
            int ankleIndex = 0;
            int kneeIndex = 1;
            int thighIndex = 2;
            count = weights.Count;
            total = 0;
            for (int i = 0; i < count; i++) {
                total += weights[i];
            }
            roll = UnityEngine.Random.Range(0, total);
            cumulative = 0f;
            selected = 0;
            for (int i = 0; i < weights.Count; i++) {
                float upperBound = cumulative + (float)weights[i];
                if ((float)roll <= upperBound) {
                    selected = i;
                    break;
                }
                cumulative += (float)weights[i];
            }
            if (selected == ankleIndex) {
                return BodyPartLocationEnum.LeftAnkle;
            }
            if (selected == kneeIndex) {
                return BodyPartLocationEnum.LeftKnee;
            }
            if (selected == thighIndex) {
                return BodyPartLocationEnum.LeftThigh;
            }
            return BodyPartLocationEnum.LeftHamstring;
        } else {
            weights = new List<int>();
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Ankle * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Knee * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Thigh * 100f));
            weights.Add(Utility.RoundToInt(this.InjuryHitPerc.Hamstring * 100f));
            int ankleIndex = 0;
            int kneeIndex = 1;
            int thighIndex = 2;
            count = weights.Count;
            total = 0;
            for (int i = 0; i < count; i++) {
                total += weights[i];
            }
            roll = UnityEngine.Random.Range(0, total);
            cumulative = 0f;
            selected = 0;
            for (int i = 0; i < weights.Count; i++) {
                float upperBound = cumulative + (float)weights[i];
                if ((float)roll <= upperBound) {
                    selected = i;
                    break;
                }
                cumulative += (float)weights[i];
            }
            if (selected == ankleIndex) {
                return BodyPartLocationEnum.RightAnkle;
            }
            if (selected == kneeIndex) {
                return BodyPartLocationEnum.RightKnee;
            }
            if (selected == thighIndex) {
                return BodyPartLocationEnum.RightThigh;
            }
            return BodyPartLocationEnum.RightHamstring;
        }
    }

    /// <summary>
    /// A tier counts as max when it is at or past the last index of its location's list, e.g. with
    /// tiers 0, 1 and 2, tier 2 is max. Throws KeyNotFoundException if no tiers were loaded for
    /// that location.
    /// </summary>
    public bool IsThisAMaxTierInjury(BodyPartInjuryTier injury) {
        List<BodyPartInjuryTierJsonObject> list = this.Injuries[injury.TypeEnum];
        return injury.InjuryTier >= list.Count - 1;
    }

    public BodyPartInjuryTier GetNewInjury(BodyPartInjuryTier curInjury, BodyPartLocationEnum location) {
        return this.GetNewInjury(curInjury, location, false);
    }

    /// <summary>
    /// If the current injury names a follow-on location (anything other than TOTAL) that has loaded
    /// tiers, the result is that location's tier 0. Otherwise the injury escalates within location
    /// by a random step whose odds depend on how many tiers exist.
    /// </summary>
    public BodyPartInjuryTier GetNewInjury(BodyPartInjuryTier curInjury, BodyPartLocationEnum location, bool force1TierIncrease) {
        BodyPartInjuryTierJsonObject bodyPartInjuryTierJsonObject = null;
        if (curInjury != null && curInjury.NextInjuryEnum != BodyPartLocationEnum.TOTAL && this.Injuries[curInjury.NextInjuryEnum].Count > 0) {
            bodyPartInjuryTierJsonObject = this.Injuries[curInjury.NextInjuryEnum].Find((BodyPartInjuryTierJsonObject inj) => inj.InjuryTier == 0);
        } else {
            List<BodyPartInjuryTierJsonObject> list = this.Injuries[location];
            int count = list.Count;
            int tierIncrease = 0;
            // Step odds by tier count. One tier: always 1. Two: 95% 1, 5% 2. Three: 90% 1, 9% 2,
            // 1% 3. Four or more: 90% 1, 8.5% 2, about 1.45% 3, about 0.05% 4.
            if (count == 1) {
                tierIncrease = 1;
            } else if (count == 2) {
                if (UnityEngine.Random.Range(0f, 1f) <= 0.95f) {
                    tierIncrease = 1;
                } else {
                    tierIncrease = 2;
                }
            } else if (count == 3) {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll <= 0.9f) {
                    tierIncrease = 1;
                } else if (roll <= 0.99f) {
                    tierIncrease = 2;
                } else {
                    tierIncrease = 3;
                }
            } else {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll <= 0.9f) {
                    tierIncrease = 1;
                } else if (roll <= 0.985f) {
                    tierIncrease = 2;
                } else if (roll < 0.9995f) {
                    tierIncrease = 3;
                } else {
                    tierIncrease = 4;
                }
            }
            if (curInjury != null) {
                // The target is capped at the top tier. Example: current tier 1 plus step 2 with
                // three tiers gives min(3, 2) = 2.
                float targetTier = Mathf.Min((float)(curInjury.InjuryTier + tierIncrease), (float)(count - 1));
                for (int i = 0; i < list.Count; i++) {
                    if ((float)list[i].InjuryTier == targetTier) {
                        bodyPartInjuryTierJsonObject = list[i];
                        break;
                    }
                }
            } else {
                // A fresh injury starts at list position step - 1, so a step of 1 gives the first
                // stored tier.
                bodyPartInjuryTierJsonObject = list[tierIncrease - 1];
            }
            if (bodyPartInjuryTierJsonObject == null) {
                Debug.LogError("This should never happen but putting it here to check for errors");
                // When no entry matched the target, this fallback keeps the injury at its current
                // tier.
                bodyPartInjuryTierJsonObject = list.Find((BodyPartInjuryTierJsonObject f) => f.InjuryTier == curInjury.InjuryTier);
            }
        }
        // The chosen template is wrapped in a new BodyPartInjuryTier instance.
        return new BodyPartInjuryTier(bodyPartInjuryTierJsonObject);
    }

    /// <summary>
    /// Collects every effect on the character's injuries whose type is in effectTypes, each paired
    /// with the injury it came from. Effect IDs that are missing from InjuryEffectsDictionary are
    /// skipped.
    /// </summary>
    public List<InjuryEffectReasonObject> HandleLogic(InjuryEffectEnum[] effectTypes, BaseClass character) {
        List<InjuryEffectReasonObject> reasons = new List<InjuryEffectReasonObject>();
        IList<BodyPartInjuryTier> injuries = character.GetInjuries();
        foreach (BodyPartInjuryTier injury in injuries) {
            foreach (string effectId in injury.InjuryEffects) {
                InjuryEffectJsonObject injuryEffectJsonObject;
                if (this.InjuryEffectsDictionary.TryGetValue(effectId, out injuryEffectJsonObject) && effectTypes.Contains(injuryEffectJsonObject.TypeEnum)) {
                    InjuryEffectReasonObject injuryEffectReasonObject = new InjuryEffectReasonObject();
                    injuryEffectReasonObject.InjuryEffect = injuryEffectJsonObject;
                    injuryEffectReasonObject.Location = injury;
                    reasons.Add(injuryEffectReasonObject);
                }
            }
        }
        // The second pass considers only ChanceToWorsenInjuryInCombat, and only when that type is
        // in effectTypes. Range(0, 100) yields 0 to 99 and any roll at or below AmountInt
        // succeeds, so AmountInt 20 succeeds on 21 of the 100 values. An injury carrying two such
        // effects can be added, and so worsened, twice.
        List<BodyPartInjuryTier> worsenedInjuries = new List<BodyPartInjuryTier>();
        foreach (BodyPartInjuryTier injury in injuries) {
            foreach (string effectId in injury.InjuryEffects) {
                InjuryEffectJsonObject injuryEffectJsonObject;
                if (this.InjuryEffectsDictionary.TryGetValue(effectId, out injuryEffectJsonObject) && effectTypes.Contains(injuryEffectJsonObject.TypeEnum) && injuryEffectJsonObject.TypeEnum == InjuryEffectEnum.ChanceToWorsenInjuryInCombat && UnityEngine.Random.Range(0, 100) <= injuryEffectJsonObject.AmountInt) {
                    worsenedInjuries.Add(injury);
                }
            }
        }
        // Worsening runs only after both passes finish, so ApplyInjuryToBodyPart cannot alter the
        // injuries collection while it is being enumerated. The returned reasons describe the
        // injuries as they were before worsening.
        for (int i = 0; i < worsenedInjuries.Count; i++) {
            character.ApplyInjuryToBodyPart(worsenedInjuries[i].TypeEnum, true);
        }
        return reasons;
    }

    /// <summary>
    /// Returns the tier at position currentTier + offset, or null if that position is outside the
    /// list. Example: tier 2 with offset -3 gives -1, so the result is null. Throws
    /// KeyNotFoundException if loc has no tiers.
    /// </summary>
    public BodyPartInjuryTierJsonObject GetInjuryByTierOffset(BodyPartLocationEnum loc, int currentTier, int offset) {
        int tier = currentTier + offset;
        if (tier < 0 || tier >= this.Injuries[loc].Count) {
            return null;
        }
        return this.Injuries[loc][Mathf.Max(0, tier)];
    }

    private List<InjuryEffectJsonObject> _injuryEffects = new List<InjuryEffectJsonObject>();

    /// <summary>
    /// HandleLogic resolves each effect ID an injury carries through this lookup.
    /// </summary>
    public Dictionary<string, InjuryEffectJsonObject> InjuryEffectsDictionary = new Dictionary<string, InjuryEffectJsonObject>();

    /// <summary>
    /// Per-location tier lists. A location that never appeared in injuries.json has no key, so the
    /// indexer lookups in this class throw for it.
    /// </summary>
    private Dictionary<BodyPartLocationEnum, List<BodyPartInjuryTierJsonObject>> Injuries = new Dictionary<BodyPartLocationEnum, List<BodyPartInjuryTierJsonObject>>();

    public bool InjuriesEnabled = true;

    private static InjuriesManager _instance;

    /// <summary>
    /// Hit weights and injury chances loaded from injuryData.json; null until Awake runs.
    /// </summary>
    private InjuryHitPercJson InjuryHitPerc;
}
