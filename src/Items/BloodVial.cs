/*
 * Defines an item that heals its holder when the holder damages a target whose health is near
 * full. Init fills the inherited static fields and subscribes the heal handler to a damage hook.
 * It then registers the item through BaseItem<BloodVial>.Init. Options writes the threshold and
 * the heal amounts, turning config percentages into fractions.
 */
using RiskOfOptions.OptionConfigs;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using System.Linq;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;
using RoR2.ExpansionManagement;
using RoR2.ContentManagement;
using RoR2BepInExPack;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;

namespace LanteVik.Items
{
    public class BloodVial : BaseItem<BloodVial>
    {

        /// <summary>
        /// These hold fractions, not percentages: a config value of 95 arrives as 0.95. They stay 0
        /// until Options writes them.
        /// </summary>
        public static float hpThreshold;
        public static float firstPercentage;
        public static float scalePercentage;

        public static void Init()
        {
            // These assignments set BaseItem<BloodVial>'s statics, and they must come before the
            // base Init, which reads them.
            prefix = "LANTEVIK_BLOODVIAL";

            name = "Blood Vial";
            desc = "After dealing damage to an enemy above <style=cIsDamage>95% health</style>, heal for <style=cIsHealing>2%</style> <style=cStack>(+2% per stack)</style> of your <style=cIsHealing>maximum health</style>.";
            pickup = "Heal when hitting enemies above 95% health.";
            lore = "Order: Human Blood Vials\n" +
                   "Tracking Number: 768******\n" +
                   "Estimated Delivery: 02/08/2056\n" +
                   "Shipping Method: Priority/Biological\n" +
                   "Shipping Address: Rage Valley, Fleet Hanger, Mars\n\n" +

                   "Whatever you do, do NOT use those animal samples for transfusion.\n\n" +

                   "I've packaged some O- blood. If you need the blood for patients, <i>please</i> use this instead. " +
                   "If you don't, at least heed my warning. Stay away from those infusions.\n\n" +

                   "The guy selling the stuff? Complete psycho. \"Genetically superior\" blood my ass. " +
                   "Nothing good comes from injecting the blood of beasts. Turns you into one, I swear it. Saw it first-hand. " +
                   "Maybe that's why he's trying to sell the garbage.\n\n" +

                   "And hey, if my word isn't enough to put you off, I encourage you to give it even a slight sniff. " +
                   "Oh, don't get me started on the smell. It's enough to make a man sick.";


            itemTierDef = () => Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier1Def.asset").WaitForCompletion();
            tags = new ItemTag[] { ItemTag.Healing, ItemTag.AIBlacklist };
            pickupIconSprite = () => Assets.assetBundle.LoadAsset<Sprite>("texInfusionIcon");
            pickupModelPrefab = () => Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_Base_Infusion.PickupInfusion_prefab).WaitForCompletion();

            canRemove = true;
            hidden = false;

            // The handler reads itemDef each time it runs, so the base Init below must create
            // itemDef before any damage reaches the handler.
            Hooks.Handle_HealthComponentTakeDamageProcess_Actions += HealOnHighVictimHealth;



            BaseItem<BloodVial>.Init();
        }

        private static void HealOnHighVictimHealth(HealthComponent self, DamageInfo damageInfo)
        {

            // Unity's bool conversion treats a destroyed attacker like a missing one. The handler
            // returns early when the attacker has no body, inventory or health component, and also
            // for zero or negative damage.
            var attackerComponent = damageInfo?.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            var inventory = attackerComponent?.master?.inventory;
            var healthComponent = attackerComponent?.healthComponent;
            if (damageInfo.damage <= 0 || !healthComponent || !inventory) return;

            // This adds the hit's damage to the victim's combined health and compares the sum with
            // full combined health times the threshold. Example: full health 1000 and threshold
            // 0.95 give 950, and 900 current plus 60 damage is 960, so the hit passes. If self is
            // null, both sides are null and the lifted comparison is false.
            if (
                (self?.combinedHealth + damageInfo.damage)
                >= self?.fullCombinedHealth * hpThreshold
                )
            {
                var stack = inventory.GetItemCountEffective(itemDef.itemIndex);

                // The stack check keeps attackers without the item from healing: with 0 stacks the
                // formula would still give firstPercentage minus scalePercentage. With 0.02, 0.02
                // and 3 stacks, 0.02 + 0.02 × 2 = 0.06, so the holder heals 6% of maximum health.
                if (stack > 0)
                    healthComponent.HealFraction(firstPercentage + scalePercentage * (stack - 1), new ProcChainMask());
            }
        }
    }
}
