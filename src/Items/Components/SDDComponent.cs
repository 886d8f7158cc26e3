using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace LanteVik.Items.Components {
    /// <summary>
    /// Sits on a body that Self Destruct Device afflicted. On the server it counts down to the
    /// detonation; on clients it holds whether the body's red overlay shows.
    /// </summary>
    public class SDDComponent : MonoBehaviour {

        public bool redOverlay;

        private CharacterBody body;
        private CharacterBody attacker;
        private float detonationDamage;
        private float detonationTimer;

        public void Afflict(CharacterBody attacker, int stack) {
            body = GetComponent<CharacterBody>();
            this.attacker = attacker;
            // With the defaults and 3 stacks: 10 + 10 × 2 = 30 times the attacker's damage, after
            // 2 / 3 seconds.
            detonationDamage = attacker.damage * (SelfDestructDevice.baseDamageCoefficient + SelfDestructDevice.stackingDamageCoefficient * (stack - 1));
            detonationTimer = SelfDestructDevice.startingDetonationTime / stack;

            body.AddBuff(Buffs.selfDestructBuff);
            new SyncRedOverlay(body.netId, true).Send(NetworkDestination.Clients);
        }

        private void FixedUpdate() {
            // Only the server's copy has a body to count down on.
            if (!body) return;

            // A body that dies first doesn't detonate.
            if (body.healthComponent.alive) {
                detonationTimer -= Time.fixedDeltaTime;
                if (detonationTimer > 0) return;
                Detonate();
            }
            End();
        }

        private void Detonate() {
            body.healthComponent.TakeDamage(new DamageInfo {
                attacker = attacker ? attacker.gameObject : null,
                damage = detonationDamage
            });
            EffectManager.SpawnEffect(Assets.selfDestructExplosionPrefab, new EffectData { origin = body.corePosition }, true);
        }

        private void End() {
            body.RemoveBuff(Buffs.selfDestructBuff);
            new SyncRedOverlay(body.netId, false).Send(NetworkDestination.Clients);
            Destroy(this);
        }

        internal static void AddRedOverlay(CharacterModel self) {
            var component = self.body ? self.body.GetComponent<SDDComponent>() : null;
            if (component && component.redOverlay) self.currentOverlays.Add(Assets.matSelfDestructOverlay);
        }

        public class SyncRedOverlay : INetMessage {

            private NetworkInstanceId netId;
            private bool on;

            // The networking API makes a new instance on receipt and fills it through Deserialize.
            public SyncRedOverlay() { }

            public SyncRedOverlay(NetworkInstanceId netId, bool on) {
                this.netId = netId;
                this.on = on;
            }

            public void Serialize(NetworkWriter writer) {
                writer.Write(netId);
                writer.Write(on);
            }

            public void Deserialize(NetworkReader reader) {
                netId = reader.ReadNetworkId();
                on = reader.ReadBoolean();
            }

            public void OnReceived() {
                var bodyObject = Util.FindNetworkObject(netId);
                if (!bodyObject) return;
                // A client's copy of the body has no component until the first message.
                var component = bodyObject.GetComponent<SDDComponent>();
                if (!component) component = bodyObject.AddComponent<SDDComponent>();
                component.redOverlay = on;
            }
        }
    }
}
