/*
 * Creates the two buff definitions and hooks stat recalculation so that stacks of the snowboard
 * buff raise movement speed.
 */
using UnityEngine;
using RoR2;
using UnityEngine.AddressableAssets;
using R2API;
using static R2API.RecalculateStatsAPI;
using RoR2BepInExPack.GameAssetPathsBetter;

namespace LanteVik {
    public static class Buffs {

        public static BuffDef snowboardBuff;
        public static BuffDef selfDestructBuff;

        public static void Init() {
            // This buff can stack, is not a debuff, and reuses the icon of the game's WhipBoost
            // buff.
            snowboardBuff = Content.CreateAndAddBuff(
                "SnowboardBuff",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/WhipBoost").iconSprite,
                Color.white,
                true,
                false
            );

            // This is a non-stacking debuff with a red colour and the Grandparent overheat icon.
            selfDestructBuff = Content.CreateAndAddBuff(
               "SelfDestructBuff",
               Addressables.LoadAssetAsync<BuffDef>(RoR2_Base_Grandparent.bdOverheat_asset).WaitForCompletion().iconSprite,
               new Color(1, 0, 0),
               false,
               true
           );

            SetupBehaviours();
        }

        private static void SetupBehaviours() {
            GetStatCoefficients += SnowboardSpeedIncrease;
        }

        private static void SnowboardSpeedIncrease(CharacterBody self, StatHookEventArgs args) {
            if (self.HasBuff(snowboardBuff)) {
                var buffCount = self.GetBuffCount(snowboardBuff);
                // Each stack adds 0.05 to the additive speed multiplier, so four stacks add 0.20.
                args.moveSpeedMultAdd += buffCount * 0.05f;
            }
        }

    }
}
