/*
 * Exercises the four items end to end on hosted bodies. Each test builds bodies holding a given
 * number of item stacks, drives game events such as damage, landing or skill use, and checks the
 * resulting health, buffs, effects or spent resources. Timed effects advance through Engine.Step
 * in fixed 0.02 s steps, so durations are matched within a step. Scene objects and option values
 * are static and outlive a single test, so tests count against a baseline taken first or restore
 * what they change.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace LanteVik.Tests {
    public class BloodVialTests : HostedTest {
        static float HealAfterHit(float victimHealth, float damage) {
            // The attacker holds 3 stacks. Its health is pinned at 50 so that the return value is
            // exactly the amount healed by the hit.
            var attacker = Host.Body("LANTEVIK_BLOODVIAL", 3);
            attacker.healthComponent.health = 50;
            var victim = Host.Body();
            victim.healthComponent.health = victimHealth;
            victim.healthComponent.TakeDamage(new DamageInfo { attacker = attacker.gameObject, damage = damage });
            return attacker.healthComponent.health - 50;
        }

        [Fact]
        public void HittingAnEnemyAboveTheThresholdHealsTheAttacker() => Assert.Equal(6f, HealAfterHit(100, 10), 3);

        [Fact]
        public void HittingAnEnemyBelowTheThresholdOrWithoutDamageHealsNothing() {
            // The same 10 damage gives no heal on an 80-health victim, and a 0-damage hit gives
            // none on a 100-health victim.
            Assert.Equal(0f, HealAfterHit(80, 10));
            Assert.Equal(0f, HealAfterHit(100, 0));
        }
    }

    public class SelfDestructDeviceTests : HostedTest {
        /// <summary>
        /// Only instantiated effects count. Instantiate appends "(Clone)" to the name, and
        /// FindObjectsOfType scans scene objects, not the prefab.
        /// </summary>
        static int Explosions() => Object.FindObjectsOfType<Transform>().Count(t => t.name == "SelfDestructExplosion(Clone)");

        [Fact]
        public void AHitAfflictsThenTheBodyDetonates() {
            var attacker = Host.Body("LANTEVIK_SELFDESTRUCTDEVICE", 2);
            var victim = Host.Body();
            victim.healthComponent.fullHealth = victim.healthComponent.health = 1000;
            var model = victim.GetComponent<CharacterModel>();
            // Explosions from earlier tests stay in the shared scene, so the later checks compare
            // against this starting count.
            var explosions = Explosions();

            victim.healthComponent.TakeDamage(new DamageInfo { attacker = attacker.gameObject, damage = 1 });
            // Half a second is 25 fixed steps, which is short of detonation. The victim is
            // afflicted and its model shows the overlay.
            Engine.Step(0.5f);
            Assert.True(victim.HasBuff(Buffs.selfDestructBuff));
            Assert.Contains(Assets.matSelfDestructOverlay, model.currentOverlays);

            // A hit mid-countdown doesn't restart it: 2 stacks detonate 1 s after the first hit.
            victim.healthComponent.TakeDamage(new DamageInfo { attacker = attacker.gameObject, damage = 1 });
            // One fixed step past the 1 s countdown, which summed steps may reach a hair late.
            Engine.Step(0.52f);
            // 12 damage × (10 + 10 × 1) = 240, after the two hits of 1.
            Assert.Equal(1000f - 2 - 240, victim.healthComponent.health, 3);
            Assert.Equal(explosions + 1, Explosions());
            Assert.False(victim.HasBuff(Buffs.selfDestructBuff));
            Assert.DoesNotContain(Assets.matSelfDestructOverlay, model.currentOverlays);

            // Neither the second hit nor the detonation itself set off another countdown.
            Engine.Step(1.1f);
            Assert.Equal(explosions + 1, Explosions());
        }

        [Fact]
        public void NoItemOrNoDamageAfflictsNothingAndAVictimThatDiesFirstDoesNotDetonate() {
            var victim = Host.Body();
            var holder = Host.Body("LANTEVIK_SELFDESTRUCTDEVICE", 1);
            // The attacker here holds no item, and the next hit deals 0 damage, so neither one
            // afflicts the victim.
            victim.healthComponent.TakeDamage(new DamageInfo { attacker = Host.Body().gameObject, damage = 1 });
            victim.healthComponent.TakeDamage(new DamageInfo { attacker = holder.gameObject, damage = 0 });
            Assert.False(victim.HasBuff(Buffs.selfDestructBuff));

            var explosions = Explosions();
            victim.healthComponent.TakeDamage(new DamageInfo { attacker = holder.gameObject, damage = 1 });
            Assert.True(victim.HasBuff(Buffs.selfDestructBuff));
            // Killing the victim while the debuff runs, then stepping 100 fixed steps, must clear
            // the debuff without spawning an explosion.
            victim.healthComponent.health = 0;
            Engine.Step(2);
            Assert.Equal(explosions, Explosions());
            Assert.False(victim.HasBuff(Buffs.selfDestructBuff));
        }
    }

    public class SnowboardTests : HostedTest {
        /// <summary>
        /// Landing reports a downward velocity equal to the fall speed passed in.
        /// </summary>
        static void Land(CharacterBody body, float fallSpeed) =>
            GlobalEventManager.instance.OnCharacterHitGroundServer(body, new CharacterMotor.HitGroundInfo { velocity = new Vector3(0, -fallSpeed, 0) });

        [Fact]
        public void LandingGivesSpeedThatDecays() {
            var body = Host.Body("LANTEVIK_SNOWBOARD", 1);
            // Move speed 7: falling at 1 is under the minimum of 1 (20 stacks), at 100 over the maximum of 5 (100 stacks).
            Land(body, 1);
            Assert.Equal(20, body.GetBuffCount(Buffs.snowboardBuff));
            Land(body, 100);
            Assert.Equal(100, body.GetBuffCount(Buffs.snowboardBuff));
            body.RecalculateStats();
            // Recalculating stats with 100 stacks gives six times the base move speed of 7.
            Assert.Equal(7f * 6, body.moveSpeed, 3);

            Engine.Step(0.5f);
            // After half a second about half the stacks remain; the range allows for step
            // rounding.
            Assert.InRange(body.GetBuffCount(Buffs.snowboardBuff), 49, 51);
            Engine.Step(0.52f);
            // Another 26 steps decay the stacks to none.
            Assert.Equal(0, body.GetBuffCount(Buffs.snowboardBuff));
        }

        [Fact]
        public void MoreStacksRaiseTheBoundsAndABodyWithoutTheItemGetsNothing() {
            var body = Host.Body("LANTEVIK_SNOWBOARD", 3);
            Land(body, 1);
            // With 3 stacks the minimum rises threefold, from 20 to 60 stacks.
            Assert.Equal(60, body.GetBuffCount(Buffs.snowboardBuff));

            var plain = Host.Body();
            Land(plain, 100);
            Assert.Equal(0, plain.GetBuffCount(Buffs.snowboardBuff));
        }
    }

    public class FreeSpinTicketTests : HostedTest {
        static (int stock, int charges) UseSkillAndEquipment(CharacterBody body) {
            var skill = body.GetComponent<GenericSkill>();
            var inventory = body.inventory;
            // One charge lets the equipment fire. A result of (1, 1) means neither the skill stock
            // nor the charge was spent, and (0, 0) means both were.
            inventory.equipmentCharges = 1;
            Assert.True(skill.ExecuteIfReady());
            Assert.True(body.GetComponent<EquipmentSlot>().ExecuteIfReady());
            return (skill.stock, inventory.equipmentCharges);
        }

        [Fact]
        public void TheChanceKeepsOrSpendsTheSkillStockAndEquipmentCharge() {
            // The option is static and shared with other tests, which expect the default chance of
            // 30. The finally block restores it even when an assertion fails.
            try {
                Options.ticketEffectChance.Value = 100;
                Assert.Equal((1, 1), UseSkillAndEquipment(Host.Body("LANTEVIK_FREESPINTICKET", 1)));
                Assert.Equal((0, 0), UseSkillAndEquipment(Host.Body()));
                Options.ticketEffectChance.Value = 0;
                Assert.Equal((0, 0), UseSkillAndEquipment(Host.Body("LANTEVIK_FREESPINTICKET", 1)));
            } finally {
                Options.ticketEffectChance.Value = 30;
            }
        }
    }
}
