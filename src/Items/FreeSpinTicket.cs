using RoR2;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;
using MonoMod.Cil;

namespace LanteVik.Items
{
    public class FreeSpinTicket : BaseItem<FreeSpinTicket>
    {

        public static float effectChance;

        /// <summary>
        /// Every static field is set before BaseItem&lt;FreeSpinTicket&gt;.Init, because
        /// CreateItem reads them when it builds the item.
        /// </summary>
        public static void Init()
        {
            prefix = "LANTEVIK_FREESPINTICKET";

            name = "Free Spin Ticket";
            desc = "Using a skill or equipment has a <style=cIsUtility>30%</style> <style=cStack>(+30% per stack)</style> chance to <style=cIsUtility>negate its cooldown</style>.";
            pickup = "Chance to negate a skill or equipment cooldown.";

            itemTierDef = () => Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier2Def.asset").WaitForCompletion();
            tags = new ItemTag[] { ItemTag.Utility };
            pickupIconSprite = () => Assets.assetBundle.LoadAsset<Sprite>("texFreeSpinTicketIcon");

            canRemove = true;
            hidden = false;

            Hooks.Handle_CharacterBodyStart_Actions += RefundSkillsOnRoll;
            Hooks.IL_Handle_EquipmentSlotOnEquipmentExecuted_Actions += KeepEquipmentChargeOnRoll;

            // Called through the base type, since this class's own Init hides it.
            BaseItem<FreeSpinTicket>.Init();
        }

        private static bool Roll(Inventory inventory)
        {
            var stack = inventory ? inventory.GetItemCountEffective(itemDef.itemIndex) : 0;
            // CheckRoll takes a percentage: 0.3 with 2 stacks is a 60% chance.
            return stack > 0 && Util.CheckRoll(effectChance * stack * 100f);
        }

        private static void RefundSkillsOnRoll(CharacterBody self)
        {
            // Gives back the stock that the skill just spent.
            self.onSkillActivatedServer += skill =>
            {
                if (Roll(self.inventory)) skill.stock += 1;
            };
        }

        private static void KeepEquipmentChargeOnRoll(ILContext il)
        {
            // The game spends the charge through one call. It becomes a call to
            // DeductEquipmentChargesUnlessRolled, which takes the same arguments.
            var c = new ILCursor(il);
            c.GotoNext(x => x.MatchCallOrCallvirt<Inventory>(nameof(Inventory.DeductEquipmentCharges)));
            c.Next.OpCode = OpCodes.Call;
            c.Next.Operand = typeof(FreeSpinTicket).GetMethod(nameof(DeductEquipmentChargesUnlessRolled), BindingFlags.Static | BindingFlags.NonPublic);
        }

        private static void DeductEquipmentChargesUnlessRolled(Inventory inventory, int amount)
        {
            if (!Roll(inventory)) inventory.DeductEquipmentCharges(amount);
        }
    }
}
