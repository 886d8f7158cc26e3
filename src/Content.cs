/*
 * Builds buff and effect definitions and appends them to the static lists in ContentPacks, from
 * which they reach the game only when the content pack is loaded. Each Create method returns the
 * new def so callers can keep a reference.
 */
using RoR2;
using UnityEngine;

namespace LanteVik {

    class Content {
        internal static void AddBuffDef(BuffDef buffDef) {
            ContentPacks.buffDefs.Add(buffDef);
        }
        /// <summary>
        /// The def is added to the list before it is returned, so a caller that adds it again would
        /// list it twice.
        /// </summary>
        internal static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff) {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.eliteDef = null;
            buffDef.iconSprite = buffIcon;

            AddBuffDef(buffDef);

            return buffDef;
        }

        internal static void AddEffectDef(EffectDef effectDef) {
            ContentPacks.effectDefs.Add(effectDef);
        }

        internal static EffectDef CreateAndAddEffectDef(GameObject effectPrefab) {
            EffectDef effectDef = new EffectDef(effectPrefab);

            AddEffectDef(effectDef);

            return effectDef;
        }
    }

}
