/*
 * Declares the mod's config entries and copies their values into the static tuning fields of four
 * items. When the Risk of Options plugin is loaded, it also adds menu sliders for them. Init binds
 * each entry and attaches a SettingChanged handler that recomputes that item's whole group of
 * fields. OnLoadFinished runs the same four handlers once, so the values present at load reach the
 * items. Most values are stored as percentages and divided by 100.
 */
using BepInEx.Configuration;
using RoR2.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RiskOfOptions.Options;
using RiskOfOptions.OptionConfigs;


namespace LanteVik
{
    public class Options
    {

        /// <summary>
        /// This is null until the first read; after that it caches the result of the plugin lookup.
        /// </summary>
        private static bool? _rooEnabled;

        public static bool rooEnabled
        {
            get
            {
                if (_rooEnabled == null)
                {
                    // This looks the plugin up by GUID in BepInEx's table of loaded plugins. The
                    // result is cached, so a plugin that loads after the first read goes unseen.
                    _rooEnabled = Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions");
                }
                return _rooEnabled.Value;
            }
        }

        /// <summary>
        /// Each entry holds the value the user sees. The item fields hold the converted form, and
        /// only the On...OptionChanged methods write it.
        /// </summary>
        public static ConfigEntry<float> selfDestructBaseDamage { get; set; }
        public static ConfigEntry<float> selfDestructStackingDamage { get; set; }
        public static ConfigEntry<float> selfDestructStartingDetonationTime { get; set; }
        public static ConfigEntry<float> snowboardBaseMinSpeed { get; set; }
        public static ConfigEntry<float> snowboardBaseMaxSpeed { get; set; }
        public static ConfigEntry<float> snowboardSpeedScaling { get; set; }
        public static ConfigEntry<float> snowboardDecayDuration { get; set; }
        public static ConfigEntry<float> ticketEffectChance { get; set; }
        public static ConfigEntry<float> bloodVialHPThreshold { get; set; }
        public static ConfigEntry<float> bloodVialFirstPercentage { get; set; }
        public static ConfigEntry<float> bloodVialScalePercentage { get; set; }


        /// <summary>
        /// This rewrites all three fields even when only one entry changed, so one handler serves
        /// the whole group. Example: Base Damage 1000 becomes a coefficient of 10, while the
        /// detonation time passes unscaled.
        /// </summary>
        private static void OnSelfDestructOptionChanged()
        {
            Items.SelfDestructDevice.baseDamageCoefficient = selfDestructBaseDamage.Value / 100f;
            Items.SelfDestructDevice.stackingDamageCoefficient = selfDestructStackingDamage.Value / 100f;
            Items.SelfDestructDevice.startingDetonationTime = selfDestructStartingDetonationTime.Value;
        }

        private static void OnSnowboardOptionChanged()
        {
            // Speeds are percentages turned into fractions, so 100 becomes 1.0 and 500 becomes
            // 5.0. The decay duration passes unscaled.
            Items.Snowboard.baseMinSpeed = snowboardBaseMinSpeed.Value / 100f;
            Items.Snowboard.baseMaxSpeed = snowboardBaseMaxSpeed.Value / 100f;
            Items.Snowboard.scalingPerStack = snowboardSpeedScaling.Value / 100f;
            Items.Snowboard.decayDuration = snowboardDecayDuration.Value;
        }

        private static void OnTicketOptionChanged()
        {
            // The default of 30 becomes a chance of 0.3.
            Items.FreeSpinTicket.effectChance = ticketEffectChance.Value / 100f;
        }

        private static void OnBloodVialOptionChanged()
        {
            // 95 becomes 0.95 and 2 becomes 0.02, the units that HealOnHighVictimHealth compares
            // and heals with.
            Items.BloodVial.hpThreshold = bloodVialHPThreshold.Value / 100f;
            Items.BloodVial.firstPercentage = bloodVialFirstPercentage.Value / 100f;
            Items.BloodVial.scalePercentage = bloodVialScalePercentage.Value / 100f;
        }


        /// <summary>
        /// Bind takes a section, a key, a default and a description, and the default applies when
        /// the config file lacks the key. No entry here is bound with an acceptable-value range, so
        /// the slider limits in RoOInit only constrain the menu.
        /// </summary>
        public static void Init()
        {
            // SELF DESTRUCT DEVICE

            selfDestructBaseDamage = LanteVik.config.Bind<float>(
                "Self Destruct Device",
                "Base Damage",
                1000f,
                "The damage percentage of the first stack of Self Destruct Device."
            );
            // The handler runs when the value changes later, including through the sliders, and
            // refreshes the whole Self Destruct Device group.
            selfDestructBaseDamage.SettingChanged += (obj, args) =>
            {
                OnSelfDestructOptionChanged();
            };

            selfDestructStackingDamage = LanteVik.config.Bind<float>(
                "Self Destruct Device",
                "Stacking Damage",
                1000f,
                "The damage percentage of additional stacks of Self Destruct Device."
            );
            selfDestructStackingDamage.SettingChanged += (obj, args) =>
            {
                OnSelfDestructOptionChanged();
            };

            // This value is a time, not a percentage, so its handler copies it unchanged.
            selfDestructStartingDetonationTime = LanteVik.config.Bind<float>(
                "Self Destruct Device",
                "Starting Detonation Time",
                2f,
                "The amount of time it takes for an afflicted entity to detonate with one stack of the item."
            );
            selfDestructStartingDetonationTime.SettingChanged += (obj, args) =>
            {
                OnSelfDestructOptionChanged();
            };


            // SNOWBOARD

            snowboardBaseMinSpeed = LanteVik.config.Bind<float>(
                "Snowboard",
                "Base Min Movespeed",
                100f,
                "The minimum base percentage of extra movespeed that Snowboard grants."
            );
            // Every Snowboard entry triggers the same group handler, so min, max, scaling and
            // decay are rewritten together.
            snowboardBaseMinSpeed.SettingChanged += (obj, args) =>
            {
                OnSnowboardOptionChanged();
            };

            snowboardBaseMaxSpeed = LanteVik.config.Bind<float>(
                "Snowboard",
                "Base Max Movespeed",
                500f,
                "The maximum base percentage of extra movespeed that Snowboard grants."
            );
            snowboardBaseMaxSpeed.SettingChanged += (obj, args) =>
            {
                OnSnowboardOptionChanged();
            };

            snowboardSpeedScaling = LanteVik.config.Bind<float>(
                "Snowboard",
                "Movespeed Scaling",
                100f,
                "The increase to the minimum and maximum movespeeds that additional item stacks provide."
            );
            snowboardSpeedScaling.SettingChanged += (obj, args) =>
            {
                OnSnowboardOptionChanged();
            };

            // Like the detonation time, the decay duration is not divided by 100.
            snowboardDecayDuration = LanteVik.config.Bind<float>(
                "Snowboard",
                "Decay Duration",
                1f,
                "The amount of time that the movement speed buffs decay over."
            );
            snowboardDecayDuration.SettingChanged += (obj, args) =>
            {
                OnSnowboardOptionChanged();
            };

            // FREE SPIN TICKET

            ticketEffectChance = LanteVik.config.Bind<float>(
                "Free Spin Ticket",
                "Effect Chance",
                30f,
                "The percentage chance that a skill or equipment cooldown is negated."
            );
            // This single entry feeds a single field, which OnTicketOptionChanged stores as a
            // fraction.
            ticketEffectChance.SettingChanged += (obj, args) =>
            {
                OnTicketOptionChanged();
            };

            // BLOOD VIAL

            bloodVialHPThreshold = LanteVik.config.Bind<float>(
                "Blood Vial",
                "Victim HP Threshold",
                95f,
                "The percentage of health an attacked enemy must be above for the item effect to activate."
            );
            // With the default of 95, a hit counts when the victim's combined health plus the
            // damage reaches 95% of its full combined health.
            bloodVialHPThreshold.SettingChanged += (obj, args) =>
            {
                OnBloodVialOptionChanged();
            };

            bloodVialFirstPercentage = LanteVik.config.Bind<float>(
                "Blood Vial",
                "First Stack Healing",
                2f,
                "The percentage of health healed from the first stack of the item."
            );
            // BloodVial combines the first-stack and scaling values per stack as first + scaling ×
            // (stack − 1).
            bloodVialFirstPercentage.SettingChanged += (obj, args) =>
            {
                OnBloodVialOptionChanged();
            };

            bloodVialScalePercentage = LanteVik.config.Bind<float>(
                "Blood Vial",
                "Healing Scaling",
                2f,
                "The additional percentage of health healed from extra stacks of the item."
            );
            bloodVialScalePercentage.SettingChanged += (obj, args) =>
            {
                OnBloodVialOptionChanged();
            };

            // This check is the only path to RoOInit, so the settings menu is used only when that
            // plugin is present.
            if (rooEnabled)
            {
                RoOInit();
            }
        }


        /// <summary>
        /// The handlers attached in Init react to changes, so this call pushes the values present
        /// at load into the items. Until it runs, the item fields keep their own initial values,
        /// e.g. 0 for BloodVial's three fields.
        /// </summary>
        public static void OnLoadFinished()
        {
            OnSelfDestructOptionChanged();
            OnSnowboardOptionChanged();
            OnTicketOptionChanged();
            OnBloodVialOptionChanged();
        }


        /// <summary>
        /// Each StepSliderOption wraps an entry bound in Init, so Init's bindings must exist before
        /// this runs.
        /// </summary>
        private static void RoOInit()
        {
            // Min, max and increment use the entry's own units: 0 to 20000 in steps of 10 allows
            // coefficients up to 200 once OnSelfDestructOptionChanged divides by 100.
            ModSettingsManager.AddOption(new StepSliderOption(selfDestructBaseDamage, new StepSliderConfig
            {
                min = 0,
                max = 20000,
                increment = 10
            }));
            ModSettingsManager.AddOption(new StepSliderOption(selfDestructStackingDamage, new StepSliderConfig
            {
                min = 0,
                max = 20000,
                increment = 10
            }));
            // The time slider runs up to 50 in steps of 0.1.
            ModSettingsManager.AddOption(new StepSliderOption(selfDestructStartingDetonationTime, new StepSliderConfig
            {
                min = 0,
                max = 50,
                increment = 0.1F
            }));

            // The maximum of 5000 percent becomes a fraction of 50 after division.
            ModSettingsManager.AddOption(new StepSliderOption(snowboardBaseMinSpeed, new StepSliderConfig
            {
                min = 0,
                max = 5000,
                increment = 1
            }));
            ModSettingsManager.AddOption(new StepSliderOption(snowboardBaseMaxSpeed, new StepSliderConfig
            {
                min = 0,
                max = 5000,
                increment = 1
            }));
            ModSettingsManager.AddOption(new StepSliderOption(snowboardSpeedScaling, new StepSliderConfig
            {
                min = 0,
                max = 500,
                increment = 1
            }));
            ModSettingsManager.AddOption(new StepSliderOption(snowboardDecayDuration, new StepSliderConfig
            {
                min = 0,
                max = 100,
                increment = 1
            }));

            // The range 0 to 100 covers every probability once divided by 100.
            ModSettingsManager.AddOption(new StepSliderOption(ticketEffectChance, new StepSliderConfig
            {
                min = 0,
                max = 100,
                increment = 1
            }));

            // The threshold runs from 0 to 100 percent of the victim's full combined health.
            ModSettingsManager.AddOption(new StepSliderOption(bloodVialHPThreshold, new StepSliderConfig
            {
                min = 0,
                max = 100,
                increment = 1
            }));
            // Healing moves in whole percents, so the smallest non-zero step is 1% of maximum
            // health, a fraction of 0.01.
            ModSettingsManager.AddOption(new StepSliderOption(bloodVialFirstPercentage, new StepSliderConfig
            {
                min = 0,
                max = 100,
                increment = 1
            }));
            ModSettingsManager.AddOption(new StepSliderOption(bloodVialScalePercentage, new StepSliderConfig
            {
                min = 0,
                max = 100,
                increment = 1
            }));

            ModSettingsManager.SetModDescription("Config options for LanteVik.");

            // The icon comes from the same asset bundle as BloodVial's pickup icon.
            ModSettingsManager.SetModIcon(Assets.assetBundle.LoadAsset<Sprite>("icon"));
        }
    }
}
