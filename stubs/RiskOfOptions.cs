// Stand-in for RiskOfOptions: the plug-in itself, and a settings page that keeps the options, the
// description and the icon it is given.
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions {
    [BepInPlugin("com.rune580.riskofoptions", "RiskOfOptions", "1.0.0")]
    public class RiskOfOptionsPlugin : BaseUnityPlugin { }

    public static class ModSettingsManager {
        public static readonly List<StepSliderOption> options = new();
        public static string description;
        public static Sprite icon;

        /// <summary>
        /// Options are only kept in a list here, while RiskOfOptions builds an in-game slider from
        /// each one.
        /// </summary>
        public static void AddOption(StepSliderOption option) => options.Add(option);
        public static void SetModDescription(string modDescription) => description = modDescription;
        public static void SetModIcon(Sprite modIcon) => icon = modIcon;
    }
}

namespace RiskOfOptions.Options {
    public class StepSliderOption {
        public readonly ConfigEntry<float> entry;
        public readonly StepSliderConfig config;
        public StepSliderOption(ConfigEntry<float> configEntry, StepSliderConfig config) { entry = configEntry; this.config = config; }
    }
}

namespace RiskOfOptions.OptionConfigs {
    public class StepSliderConfig {
        public float min, max, increment;
    }
}
