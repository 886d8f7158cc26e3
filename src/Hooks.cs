/*
 * Lets features attach to a few game methods through public multicast delegates instead of hooking
 * those methods directly. Callers add handlers to the *_Actions fields, and then AddHooks
 * subscribes a wrapper for each field that is non-null at that moment. The On wrappers run the
 * game's original method first and then every attached handler with the same arguments. The IL
 * wrappers pass the ILContext on so the handlers can rewrite the method body. If a field was null
 * when AddHooks ran, handlers added to it later are never reached.
 */
using MonoMod.Cil;

namespace LanteVik {
    public static class Hooks {
        /// <summary>
        /// Each delegate type matches the hooked method's parameters without the orig argument, so
        /// a handler gets exactly what the game passed in.
        /// </summary>
        public delegate void Handle_HealthComponentTakeDamageProcess(RoR2.HealthComponent self, RoR2.DamageInfo damageInfo);

        public static Handle_HealthComponentTakeDamageProcess Handle_HealthComponentTakeDamageProcess_Actions;

        /// <summary>
        /// Handlers see the state after the original damage processing has finished, not before it.
        /// </summary>
        internal static void HealthComponent_TakeDamageProcess(On.RoR2.HealthComponent.orig_TakeDamageProcess orig, RoR2.HealthComponent self, RoR2.DamageInfo damageInfo) {
            orig.Invoke(self, damageInfo);

            Handle_HealthComponentTakeDamageProcess_Actions.Invoke(self, damageInfo);
        }

        public delegate void Handle_CharacterBodyStart(RoR2.CharacterBody self);

        public static Handle_CharacterBodyStart Handle_CharacterBodyStart_Actions;

        /// <summary>
        /// Runs after the body's own Start, so handlers receive a body that has completed its
        /// startup.
        /// </summary>
        internal static void CharacterBody_Start(On.RoR2.CharacterBody.orig_Start orig, RoR2.CharacterBody self) {
            orig.Invoke(self);

            Handle_CharacterBodyStart_Actions.Invoke(self);
        }

        public delegate void Handle_GlobalEventManagerOnCharacterHitGroundServer(RoR2.GlobalEventManager self, RoR2.CharacterBody characterBody, RoR2.CharacterMotor.HitGroundInfo hitGroundInfo);

        public static Handle_GlobalEventManagerOnCharacterHitGroundServer Handle_GlobalEventManagerOnCharacterHitGroundServer_Actions;

        internal static void GlobalEventManager_OnCharacterHitGroundServer(On.RoR2.GlobalEventManager.orig_OnCharacterHitGroundServer orig, RoR2.GlobalEventManager self, RoR2.CharacterBody characterBody, RoR2.CharacterMotor.HitGroundInfo hitGroundInfo) {
            orig.Invoke(self, characterBody, hitGroundInfo);

            Handle_GlobalEventManagerOnCharacterHitGroundServer_Actions.Invoke(self, characterBody, hitGroundInfo);
        }

        public delegate void Handle_CharacterModelUpdateOverlays(RoR2.CharacterModel self);

        public static Handle_CharacterModelUpdateOverlays Handle_CharacterModelUpdateOverlays_Actions;

        internal static void CharacterModel_UpdateOverlays(On.RoR2.CharacterModel.orig_UpdateOverlays orig, RoR2.CharacterModel self) {
            orig.Invoke(self);

            Handle_CharacterModelUpdateOverlays_Actions.Invoke(self);
        }

        public delegate void IL_Handle_EquipmentSlotOnEquipmentExecuted(ILContext il);

        public static IL_Handle_EquipmentSlotOnEquipmentExecuted IL_Handle_EquipmentSlotOnEquipmentExecuted_Actions;

        /// <summary>
        /// Every attached handler receives the same ILContext in turn, so each one edits the body
        /// left by the previous handler.
        /// </summary>
        internal static void IL_EquipmentSlot_OnEquipmentExecuted(ILContext il) {
            IL_Handle_EquipmentSlotOnEquipmentExecuted_Actions.Invoke(il);
        }

        public delegate void IL_Handle_GlobalEventManagerOnCharacterHitGroundServer(ILContext il);

        public static IL_Handle_GlobalEventManagerOnCharacterHitGroundServer IL_Handle_GlobalEventManagerOnCharacterHitGroundServer_Actions;

        internal static void IL_GlobalEventManager_OnCharacterHitGroundServer(ILContext il) {
            IL_Handle_GlobalEventManagerOnCharacterHitGroundServer_Actions.Invoke(il);
        }

        /// <summary>
        /// Must run after all handlers are attached; each hook is subscribed once, and only when
        /// its delegate has at least one handler.
        /// </summary>
        public static void AddHooks() {
            if (Handle_HealthComponentTakeDamageProcess_Actions != null) {
                On.RoR2.HealthComponent.TakeDamageProcess += HealthComponent_TakeDamageProcess;
            }

            if (Handle_CharacterBodyStart_Actions != null) {
                On.RoR2.CharacterBody.Start += CharacterBody_Start;
            }

            if (Handle_GlobalEventManagerOnCharacterHitGroundServer_Actions != null) {
                On.RoR2.GlobalEventManager.OnCharacterHitGroundServer += GlobalEventManager_OnCharacterHitGroundServer;
            }

            if(Handle_CharacterModelUpdateOverlays_Actions != null) {
                On.RoR2.CharacterModel.UpdateOverlays += CharacterModel_UpdateOverlays;
            }

            if(IL_Handle_EquipmentSlotOnEquipmentExecuted_Actions != null) {
                IL.RoR2.EquipmentSlot.OnEquipmentExecuted_refEquipmentLocation_EquipmentIndex += IL_EquipmentSlot_OnEquipmentExecuted;
            }

            if (IL_Handle_GlobalEventManagerOnCharacterHitGroundServer_Actions != null) {
                IL.RoR2.GlobalEventManager.OnCharacterHitGroundServer += IL_GlobalEventManager_OnCharacterHitGroundServer;
            }
        }
    }
}
