using UnityEngine;

// One damage type: its priority, the combos it makes with other active types and what it brings when a combo makes it.
public class DType
{
    public class Combo
    {
        public DamageTypeManager.DamageTypes[] CombinesWith;
        public DamageTypeManager.DamageTypes ToCreate;
    }

    public DamageTypeManager.DamageTypes Type;
    public int Priority;
    public int RequiredDTypes;
    public float DamageModifier;
    public float ComboDamageCap;
    public Combo[] Combos = new Combo[0];
    public DamageTypeManager.StatusEffects[] StatusEffects;
    public Vector2[] StatusEffectValues;    // x: intensity, y: time

    private Texture2D m_texture;

    public DType(DamageTypeManager.DamageTypes _type, int _priority, int _requiredDTypes, float _damageModifier, float _comboDamageCap)
    {
        Type = _type;
        Priority = _priority;
        RequiredDTypes = _requiredDTypes;
        DamageModifier = _damageModifier;
        ComboDamageCap = _comboDamageCap;
    }

    public void AddCombo(DamageTypeManager.DamageTypes[] _combinesWith, DamageTypeManager.DamageTypes _toCreate)
    {
        System.Array.Resize(ref Combos, Combos.Length + 1);
        Combos[Combos.Length - 1] = new Combo { CombinesWith = _combinesWith, ToCreate = _toCreate };
    }

    // The icon art is not in the project: a blank texture named after the type (HUD sprites go by that name)
    public Texture2D GetTexture()
    {
        if (m_texture == null)
        {
            m_texture = new Texture2D(1, 1);
            m_texture.name = Type.ToString();
        }
        return m_texture;
    }
}
