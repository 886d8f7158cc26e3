/*
 * Defines the Self Destruct Device item. Init sets its text, tier, tags and icon and adds two
 * hooks before BaseItem.Init builds the item. When a hit lands, AfflictOnHit gives the victim an
 * SDDComponent if the attacker holds the item. That component counts down to a detonation and
 * drives the red overlay that the second hook draws.
 */
using RoR2;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;
using LanteVik.Items.Components;

namespace LanteVik.Items
{
    public class SelfDestructDevice : BaseItem<SelfDestructDevice>
    {

        /// <summary>
        /// Multiple of the attacker's damage for a one-stack detonation; each further stack adds
        /// stackingDamageCoefficient, as SDDComponent.Afflict computes.
        /// </summary>
        public static float baseDamageCoefficient;
        public static float stackingDamageCoefficient;
        /// <summary>
        /// Seconds to detonation with one stack, divided by the stack count: a value of 2 with 4
        /// stacks gives 0.5 seconds.
        /// </summary>
        public static float startingDetonationTime;

        /// <summary>
        /// Every static field is set before BaseItem&lt;SelfDestructDevice&gt;.Init, because
        /// CreateItem reads them when it builds the item.
        /// </summary>
        public static void Init()
        {
            prefix = "LANTEVIK_SELFDESTRUCTDEVICE";

            name = "Self Destruct Device";
            desc = "Dealing damage to an enemy <style=cIsDamage>afflicts</style> it. After <style=cIsUtility>2 seconds</style> <style=cStack>(divided by stacks)</style> it <style=cIsDamage>detonates</style> for <style=cIsDamage>1000%</style> <style=cStack>(+1000% per stack)</style> base damage.";
            pickup = "Enemies you hit detonate after a short delay.";

            itemTierDef = () => Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier3Def.asset").WaitForCompletion();
            tags = new ItemTag[] { ItemTag.Damage };
            pickupIconSprite = () => Assets.assetBundle.LoadAsset<Sprite>("texSelfDestructDeviceIcon");

            canRemove = true;
            hidden = false;

            Hooks.Handle_HealthComponentTakeDamageProcess_Actions += AfflictOnHit;
            // Each CharacterModel adds the overlay material while its body's component has
            // redOverlay set.
            Hooks.Handle_CharacterModelUpdateOverlays_Actions += SDDComponent.AddRedOverlay;

            BaseItem<SelfDestructDevice>.Init();
        }

        private static void AfflictOnHit(HealthComponent self, DamageInfo damageInfo)
        {
            var attackerBody = damageInfo?.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            var inventory = attackerBody?.inventory;
            var victimBody = self?.body;
            // Hits with no damage, from an attacker with no body or inventory, or from a body on
            // itself afflict nothing.
            if (damageInfo.damage <= 0 || !inventory || !victimBody || victimBody == attackerBody) return;

            // An afflicted body keeps its countdown. The detonation lands while the body is still
            // afflicted, so it afflicts nothing either.
            if (victimBody.GetComponent<SDDComponent>()) return;

            // A count of 0 means the attacker lacks the item, so only holders afflict.
            var stack = inventory.GetItemCountEffective(itemDef.itemIndex);
            if (stack > 0)
                victimBody.gameObject.AddComponent<SDDComponent>().Afflict(attackerBody, stack);
        }
    }
}
