using UnityEngine;
using System.Collections.Generic;

// The damage types, the combos they make on a target and the status effects those combos bring.
public static class DamageTypeManager
{
    public enum DamageTypes
    {
        // Base types, dealt by the weapons (resistances, amplifiers and the part database bits follow this order)
        Perforation,
        Decay,
        Distortion,
        Ignition,
        Overload,
        Detonation,

        // Combos, made on a target out of base types dealt by different players (RequiredDTypes base types each)
        Breach,
        Radiation,
        Implosion,
        BlackHole,
        Nova,
        Outbreak,
        Fission,
        Collapse,
        Genesis,

        // Older types named after the status effect they bring
        BURN,
        CORROSION,
        FREEZE,
        PARALYSIS,
        SILENCE,
        POISON,

        // Collisions hit as the kinetic base type
        Kinetic = Perforation
    }

    // One component a status each, under the "StatusEffects" object, named after the value
    public enum StatusEffects
    {
        BURN,           // damage each second
        CORROSION,      // resistances lowered
        FREEZE,         // speed and handling lowered
        PARALYSIS,      // the ship can't be controlled
        SILENCE,        // abilities off
        POISON,         // part of the max health lost each second
        UNBALANCED,     // handling lowered
        FAULTY_CORE,    // speed lowered
        SHIELD_BURST,   // the shield blows up when it runs out
        JAMMED,         // radar jammed
        AMMO_LEAK,      // more ammo used
        BOOST_LOCK,     // boost off
        EXPOSED         // more damage taken
    }

    public const int BaseDTypesCount = (int)DamageTypes.Breach;

    private const float COMBO_TIER2_MODIFIER = 1f;
    private const float COMBO_TIER3_MODIFIER = 1.5f;
    private const float COMBO_TIER4_MODIFIER = 2f;
    private const float COMBO_TIER2_CAP = 300f;
    private const float COMBO_TIER3_CAP = 600f;
    private const float COMBO_TIER4_CAP = 1000f;

    public static readonly DType[] AllDamageTypes = BuildDamageTypes();

    public static DType GetDamageType(int _id)
    {
        return (_id >= 0 && _id < AllDamageTypes.Length) ? AllDamageTypes[_id] : null;
    }

    private static DType[] BuildDamageTypes()
    {
        DType[] types = new DType[(int)DamageTypes.POISON + 1];

        // Base types: priority 1, they combine
        for (int i = 0; i < BaseDTypesCount; i++)
        {
            types[i] = new DType((DamageTypes)i, 1, 1, 1f, 0f);
        }

        // Two base types: the six pairs of neighbours in the ring Perforation, Detonation, Distortion, Decay, Overload, Ignition
        AddCombo(types, DamageTypes.Breach, COMBO_TIER2_MODIFIER, COMBO_TIER2_CAP,
                 new[] { DamageTypes.Perforation, DamageTypes.Detonation },
                 new[] { StatusEffects.EXPOSED }, new[] { new Vector2(25f, 5f) });
        AddCombo(types, DamageTypes.Implosion, COMBO_TIER2_MODIFIER, COMBO_TIER2_CAP,
                 new[] { DamageTypes.Detonation, DamageTypes.Distortion },
                 new[] { StatusEffects.UNBALANCED }, new[] { new Vector2(40f, 4f) });
        AddCombo(types, DamageTypes.Collapse, COMBO_TIER2_MODIFIER, COMBO_TIER2_CAP,
                 new[] { DamageTypes.Distortion, DamageTypes.Decay },
                 new[] { StatusEffects.CORROSION }, new[] { new Vector2(30f, 6f) });
        AddCombo(types, DamageTypes.Radiation, COMBO_TIER2_MODIFIER, COMBO_TIER2_CAP,
                 new[] { DamageTypes.Decay, DamageTypes.Overload },
                 new[] { StatusEffects.POISON, StatusEffects.JAMMED }, new[] { new Vector2(15f, 6f), new Vector2(10f, 6f) });
        AddCombo(types, DamageTypes.Fission, COMBO_TIER2_MODIFIER, COMBO_TIER2_CAP,
                 new[] { DamageTypes.Overload, DamageTypes.Ignition },
                 new[] { StatusEffects.BURN, StatusEffects.AMMO_LEAK }, new[] { new Vector2(20f, 5f), new Vector2(10f, 5f) });
        AddCombo(types, DamageTypes.Outbreak, COMBO_TIER2_MODIFIER, COMBO_TIER2_CAP,
                 new[] { DamageTypes.Ignition, DamageTypes.Perforation },
                 new[] { StatusEffects.BURN, StatusEffects.FAULTY_CORE }, new[] { new Vector2(15f, 6f), new Vector2(30f, 5f) });

        // Three base types, two of them not neighbours (the third one picks the highest priority combo)
        AddCombo(types, DamageTypes.BlackHole, COMBO_TIER3_MODIFIER, COMBO_TIER3_CAP,
                 new[] { DamageTypes.Perforation, DamageTypes.Detonation, DamageTypes.Distortion },
                 new[] { StatusEffects.FREEZE, StatusEffects.PARALYSIS }, new[] { new Vector2(50f, 4f), new Vector2(10f, 2f) });
        AddCombo(types, DamageTypes.Nova, COMBO_TIER3_MODIFIER, COMBO_TIER3_CAP,
                 new[] { DamageTypes.Decay, DamageTypes.Overload, DamageTypes.Ignition },
                 new[] { StatusEffects.BURN, StatusEffects.SILENCE, StatusEffects.BOOST_LOCK },
                 new[] { new Vector2(40f, 4f), new Vector2(10f, 5f), new Vector2(10f, 5f) });

        // Four base types, made from three types that are no neighbours
        AddCombo(types, DamageTypes.Genesis, COMBO_TIER4_MODIFIER, COMBO_TIER4_CAP,
                 new[] { DamageTypes.Perforation, DamageTypes.Distortion, DamageTypes.Overload, DamageTypes.Ignition },
                 new[] { StatusEffects.SHIELD_BURST, StatusEffects.SILENCE }, new[] { new Vector2(300f, 4f), new Vector2(10f, 6f) });

        // Older types: each brings its status effect
        for (int i = (int)DamageTypes.BURN; i < types.Length; i++)
        {
            DamageTypes type = (DamageTypes)i;
            types[i] = new DType(type, 1, 1, 1f, 0f);
            types[i].StatusEffects = new[] { (StatusEffects)System.Enum.Parse(typeof(StatusEffects), type.ToString()) };
            types[i].StatusEffectValues = new[] { new Vector2(10f, 5f) };
        }

        return types;
    }

    // The combo type, and on each of its base types the combo made with the others
    private static void AddCombo(DType[] _types, DamageTypes _combo, float _damageModifier, float _damageCap,
                                 DamageTypes[] _baseTypes, StatusEffects[] _effects, Vector2[] _effectValues)
    {
        DType combo = new DType(_combo, _baseTypes.Length, _baseTypes.Length, _damageModifier, _damageCap);
        combo.StatusEffects = _effects;
        combo.StatusEffectValues = _effectValues;
        _types[(int)_combo] = combo;

        for (int i = 0; i < _baseTypes.Length; i++)
        {
            List<DamageTypes> others = new List<DamageTypes>(_baseTypes);
            others.RemoveAt(i);
            _types[(int)_baseTypes[i]].AddCombo(others.ToArray(), _combo);
        }
    }
}
