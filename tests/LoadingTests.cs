/*
 * Checks what loading the plug-in registers: item definitions with names, tiers and icons, the two
 * buffs, the explosion effect and the settings page. It also checks that config entries feed the
 * item fields as fractions and are written back to the config file. The effect is compared with
 * the addressable prefab it is built from, to show the changes landed on the copy.
 */
using System.IO;
using System.Linq;
using RiskOfOptions;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace LanteVik.Tests {
    public class LoadingTests : HostedTest {
        [Fact]
        public void ItemsBuffsAndEffectAreInTheGamesContent() {
            Assert.Equal(new[] { "Blood Vial Tier1 texInfusionIcon", "Free Spin Ticket Tier2 texFreeSpinTicketIcon",
                    "Self Destruct Device Tier3 texSelfDestructDeviceIcon", "Snowboard Tier2 texSnowboardIcon" },
                ContentManager.itemDefs.Select(d => $"{Language.GetString(d.nameToken)} {d.tier} {d.pickupIconSprite.name}"));
            Assert.Contains(Buffs.snowboardBuff, ContentManager.buffDefs);
            Assert.Contains(Buffs.selfDestructBuff, ContentManager.buffDefs);
            Assert.True(Buffs.snowboardBuff.canStack && !Buffs.selfDestructBuff.canStack && Buffs.selfDestructBuff.isDebuff);

            var effect = ContentManager.effectDefs.Single().prefab;
            Assert.Same(Assets.selfDestructExplosionPrefab, effect);
            // The copy's "Slashes" child is scaled to 42 and stops looping, while the addressable
            // original keeps scale 1 and looping. So the changes did not touch the shared asset.
            Assert.Equal(42f, effect.transform.Find("Slashes").localScale.x, 3);
            Assert.False(effect.transform.Find("Slashes").GetComponent<ParticleSystem>().main.loop);
            var original = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LaserTurbine/LaserTurbineBombExplosion.prefab").WaitForCompletion();
            Assert.Equal(1f, original.transform.Find("Slashes").localScale.x);
            Assert.True(original.transform.Find("Slashes").GetComponent<ParticleSystem>().main.loop);
            Assert.NotNull(original.transform.Find("EvisOverlapProjectileGhost").GetComponent<DetachParticleOnDestroyAndEndEmission>());
        }

        [Fact]
        public void ItemFieldsHoldTheConfigDefaultsAsFractions() {
            // Percent defaults such as 95 and 2 arrive as 0.95 and 0.02.
            Assert.Equal(0.95f, Items.BloodVial.hpThreshold, 4);
            Assert.Equal(0.02f, Items.BloodVial.firstPercentage, 4);
            Assert.Equal(0.3f, Items.FreeSpinTicket.effectChance, 4);
            Assert.Equal(10f, Items.SelfDestructDevice.baseDamageCoefficient, 4);
            Assert.Equal(2f, Items.SelfDestructDevice.startingDetonationTime, 4);
            Assert.Equal(5f, Items.Snowboard.baseMaxSpeed, 4);
        }

        [Fact]
        public void SettingAnEntryUpdatesTheItemAndTheConfigFile() {
            try {
                // Setting 55 percent shows up as 0.55 on the item and as the line "Effect Chance =
                // 55" in the config file.
                Options.ticketEffectChance.Value = 55;
                Assert.Equal(0.55f, Items.FreeSpinTicket.effectChance, 4);
                Assert.Contains("Effect Chance = 55", File.ReadAllLines(LanteVik.config.ConfigFilePath));
            } finally {
                // Restored so that other tests see the default of 30 percent.
                Options.ticketEffectChance.Value = 30;
            }
        }

        [Fact]
        public void SettingsPageHasElevenSlidersTheDescriptionAndTheIcon() {
            var options = ModSettingsManager.options;
            // Each tuple is a slider's min, max and increment, in registration order. The first
            // slider is the self-destruct base damage and the eleventh is the blood vial scale
            // percentage.
            Assert.Equal(new[] { (0f, 20000f, 10f), (0f, 20000f, 10f), (0f, 50f, 0.1f), (0f, 5000f, 1f), (0f, 5000f, 1f), (0f, 500f, 1f),
                    (0f, 100f, 1f), (0f, 100f, 1f), (0f, 100f, 1f), (0f, 100f, 1f), (0f, 100f, 1f) },
                options.Select(o => (o.config.min, o.config.max, o.config.increment)));
            Assert.Same(Options.selfDestructBaseDamage, options[0].entry);
            Assert.Same(Options.bloodVialScalePercentage, options[10].entry);
            Assert.Equal("Config options for LanteVik.", ModSettingsManager.description);
            Assert.Equal("icon", ModSettingsManager.icon.name);
        }
    }
}
