using RoR2;
using System;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;

namespace LanteVik.Items
{
    public class Snowboard : BaseItem<Snowboard>
    {

        public static float baseMinSpeed;
        public static float baseMaxSpeed;
        public static float scalingPerStack;
        public static float decayDuration;

        /// <summary>
        /// Every static field is set before BaseItem&lt;Snowboard&gt;.Init, because CreateItem
        /// reads them when it builds the item.
        /// </summary>
        public static void Init()
        {
            prefix = "LANTEVIK_SNOWBOARD";

            name = "Snowboard";
            desc = "Landing grants between <style=cIsUtility>100%</style> <style=cStack>(+100% per stack)</style> and <style=cIsUtility>500%</style> <style=cStack>(+100% per stack)</style> <style=cIsUtility>movement speed</style>, more the faster you fall. The bonus decays over <style=cIsUtility>1 second</style>.";
            pickup = "Gain a burst of movement speed when you land.";

            itemTierDef = () => Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier2Def.asset").WaitForCompletion();
            tags = new ItemTag[] { ItemTag.Utility };
            pickupIconSprite = () => Assets.assetBundle.LoadAsset<Sprite>("texSnowboardIcon");

            canRemove = true;
            hidden = false;

            Hooks.Handle_GlobalEventManagerOnCharacterHitGroundServer_Actions += SpeedUpOnLanding;

            // Called through the base type, since this class's own Init hides it.
            BaseItem<Snowboard>.Init();
        }

        private static void SpeedUpOnLanding(GlobalEventManager self, CharacterBody characterBody, CharacterMotor.HitGroundInfo hitGroundInfo)
        {
            var inventory = characterBody?.inventory;
            if (!inventory) return;
            var stack = inventory.GetItemCountEffective(itemDef.itemIndex);
            if (stack <= 0) return;

            // The falling speed as a multiple of the move speed, held within the stack's bounds:
            // with the defaults and 1 stack, between 1 and 5 (+100% to +500%).
            var minSpeed = baseMinSpeed + scalingPerStack * (stack - 1);
            var maxSpeed = baseMaxSpeed + scalingPerStack * (stack - 1);
            var bonus = Math.Min(maxSpeed, Math.Max(minSpeed, Math.Abs(hitGroundInfo.velocity.y) / characterBody.moveSpeed));

            // Each buff stack is worth 0.05 (see Buffs.SnowboardSpeedIncrease).
            var buffCount = (int)Math.Round(bonus / 0.05f);

            // A landing replaces what is left of the last one.
            characterBody.ClearTimedBuffs(Buffs.snowboardBuff);
            // The stacks run out one after another, so the bonus falls off evenly to nothing.
            for (int i = 1; i <= buffCount; i++)
                characterBody.AddTimedBuff(Buffs.snowboardBuff, decayDuration * i / buffCount);
        }
    }
}
